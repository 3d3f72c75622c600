/*
 * Checks that TranslationUtil gives the text from the selected language file, formats
 * placeholders, and falls back to the caller's default for missing keys or an unknown language.
 */
using System.Linq;
using Xunit;

namespace HotFolder.Tests
{
    public class TranslationUtilTests
    {
        [Fact]
        public void GivesTheLanguageFilesTextAndTheDefaultOtherwise()
        {
            var translationUtil = TranslationUtil.Instance;
            Assert.Contains("English", translationUtil.GetAvailableLanguages().Select(l => l.CommonName));

            try
            {
                translationUtil.SwitchLanguage("English");
                Assert.Equal("Open HotFolder", translationUtil.GetTranslation("MinimizeToTray", "Open", "default"));
                Assert.Equal("default", translationUtil.GetTranslation("MinimizeToTray", "Missing", "default"));
                // The returned text fills {0} with Scans.
                Assert.Equal("The HotFolderPath for Scans is not valid.", translationUtil.GetFormattedTranslation("SettingsWindowViewModel", "HotFolderPathNotValid", "{0}", "Scans"));

                translationUtil.SwitchLanguage("Unknown");
                // With an unknown language the default text is returned even for a key that
                // English has.
                Assert.Equal("default", translationUtil.GetTranslation("MinimizeToTray", "Open", "default"));
            }
            finally
            {
                // Resets the shared singleton so that no other test runs with English selected.
                translationUtil.SwitchLanguage("");
            }
        }
    }
}
