using System.Collections.Generic;
using System.IO;
using System.Linq;
using HotFolder.Wrapper;
using taldario.DynamicTranslator;

namespace HotFolder
{
    /// <summary>
    /// Looks texts up in the language files in Languages beside HotFolder.exe. Until a language is
    /// chosen with SwitchLanguage, every text is its default.
    /// </summary>
    public class TranslationUtil : ITranslationUtil
    {
        private static readonly TranslationUtil _instance = new TranslationUtil();

        private readonly string _languagesFolder = Path.Combine(new AssemblyWrapper().GetExecutingAssemblyLocation(), "Languages");

        private TranslationUtil()
        {
            TranslatorInstance = new Translator();
        }

        public static TranslationUtil Instance
        {
            get { return _instance; }
        }

        public Translator TranslatorInstance { get; private set; }

        /// <summary>
        /// Switches to the language of that CommonName; an unknown one leaves only the defaults.
        /// </summary>
        public void SwitchLanguage(string commonName)
        {
            var language = GetAvailableLanguages().FirstOrDefault(x => x.CommonName.Equals(commonName));
            TranslatorInstance = language == null ? new Translator() : new Translator(language.FileName);
        }

        public string GetTranslation(string section, string item, string defaultText)
        {
            return TranslatorInstance.GetTranslation(section, item) ?? defaultText;
        }

        public string GetFormattedTranslation(string section, string item, string defaultText, params object[] args)
        {
            return string.Format(GetTranslation(section, item, defaultText), args);
        }

        public IEnumerable<Language> GetAvailableLanguages()
        {
            if (!Directory.Exists(_languagesFolder))
                return new Language[0];

            return Directory.GetFiles(_languagesFolder, "*.ini").OrderBy(f => f).Select(f => new Language(f)).ToList();
        }
    }
}
