// Replaces the maker's Common library (Common.Statistics senders): a sender delivers one
// statistics record; HttpStatisticsSender posts it as an HTML form to the statistics address.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Common.Statistics
{
    public interface IStatisticsSender
    {
        void Send(IDictionary<string, object> fields);
    }

    public class HttpStatisticsSender : IStatisticsSender
    {
        private readonly string _address;

        public HttpStatisticsSender(string address)
        {
            _address = address;
        }

        /// <summary>
        /// Posts the fields as application/x-www-form-urlencoded; a list value is sent joined with
        /// commas. Does nothing when no address is set.
        /// </summary>
        public void Send(IDictionary<string, object> fields)
        {
            if (string.IsNullOrEmpty(_address))
            {
                return;
            }
            string body = string.Join("&", fields.Select(field =>
                Uri.EscapeDataString(field.Key) + "=" + Uri.EscapeDataString(Format(field.Value))));
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                client.UploadString(_address, body);
            }
        }

        private static string Format(object value)
        {
            var list = value as IEnumerable;
            if (list != null && !(value is string))
            {
                return string.Join(",", list.Cast<object>().Select(Format));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
