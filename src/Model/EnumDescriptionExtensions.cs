using System;
using System.ComponentModel;
using System.Reflection;

namespace VideoDownloader.Model
{
    public static class EnumDescriptionExtensions
    {
        /// <summary>
        /// The text of the field's (Localizable)Description attribute, else the member name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
                return value.ToString();
            var attribute = field.GetCustomAttribute<DescriptionAttribute>();
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
