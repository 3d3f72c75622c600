// Stand-in for the taldario.DynamicTranslator library: languages as INI files ("[Section]",
// "Key=Text") and a translator that looks texts up and sets them on a window's named elements.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace taldario.DynamicTranslator
{
    public class Language
    {
        public Language(string fileName)
        {
            FileName = fileName;
            CommonName = Path.GetFileNameWithoutExtension(fileName);
        }

        public string CommonName { get; private set; }
        public string FileName { get; private set; }
    }

    public class Translator
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// A translator without a language file knows no texts.
        /// </summary>
        public Translator()
        {
        }

        public Translator(string languageFile)
        {
            var section = "";
            foreach (var line in File.ReadAllLines(languageFile))
            {
                var text = line.Trim();
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    section = text.Substring(1, text.Length - 2);
                }
                else if (text.Contains("=") && !text.StartsWith(";"))
                {
                    var index = text.IndexOf('=');
                    _texts[section + "\\" + text.Substring(0, index).Trim()] = text.Substring(index + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Null when the language file has no such text.
        /// </summary>
        public string GetTranslation(string section, string item)
        {
            string text;
            return _texts.TryGetValue(section + "\\" + item, out text) ? text : null;
        }

        /// <summary>
        /// The section is the window's class name: its key "Title" sets the title, and each other
        /// key sets the Text or Content of the named element (the field) of that name.
        /// </summary>
        public void Translate(object window)
        {
            var type = window.GetType();
            SetText(window, GetTranslation(type.Name, "Title"), "Title");

            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var element = field.GetValue(window);
                if (element != null)
                    SetText(element, GetTranslation(type.Name, field.Name), "Text", "Content");
            }
        }

        private static void SetText(object element, string text, params string[] propertyNames)
        {
            if (text == null)
                return;

            foreach (var propertyName in propertyNames)
            {
                var property = element.GetType().GetProperty(propertyName);
                if (property != null && property.CanWrite && property.PropertyType.IsAssignableFrom(typeof(string)))
                {
                    property.SetValue(element, text, null);
                    return;
                }
            }
        }
    }
}
