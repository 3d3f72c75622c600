using System.Collections.Generic;
using taldario.DynamicTranslator;

namespace HotFolder
{
    public interface ITranslationUtil
    {
        /// <summary>
        /// The text of the current language, or defaultText where the language has none.
        /// </summary>
        string GetTranslation(string section, string item, string defaultText);

        /// <summary>
        /// As GetTranslation, with the args filled into the text's {0}, {1}, ...
        /// </summary>
        string GetFormattedTranslation(string section, string item, string defaultText, params object[] args);

        IEnumerable<Language> GetAvailableLanguages();
    }
}
