// Replaces the maker's Common library (Common.HowToDeserializer and DravotoAboutProgram): builds
// the "How to" menu entries from HowTo.xml in the given resources folder, in the form
// <HowTo><Item culture="en" title="..." url="..."/></HowTo>. Only items of the UI language are
// shown; a click opens the item's url (a relative one is taken from that folder).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Common
{
    public enum DravotoAboutProgram
    {
        FYC
    }

    public static class HowToDeserializer
    {
        public static List<MenuItem> HowToShow(string cultureName, DravotoAboutProgram program, string oldResourcesFolder)
        {
            var items = new List<MenuItem>();
            string file = Path.Combine(oldResourcesFolder, "HowTo.xml");
            if (!File.Exists(file))
            {
                return items;
            }

            string language = new CultureInfo(cultureName).TwoLetterISOLanguageName;
            foreach (XElement element in XDocument.Load(file).Root.Elements("Item"))
            {
                if ((string)element.Attribute("culture") != language)
                {
                    continue;
                }
                string url = (string)element.Attribute("url");
                Uri absolute;
                string target = Uri.TryCreate(url, UriKind.Absolute, out absolute) ? url : Path.Combine(oldResourcesFolder, url);
                var item = new MenuItem { Header = (string)element.Attribute("title") };
                item.Click += (sender, args) => Process.Start(target);
                items.Add(item);
            }
            return items;
        }
    }
}
