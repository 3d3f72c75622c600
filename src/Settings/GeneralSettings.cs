using System;
using System.Text;
using taldario.DataStorage;

namespace HotFolder.Settings
{
    /// <summary>
    /// The settings that apply to all hot folders. The string fields are never null after
    /// construction or ReadValues, which Equals relies on.
    /// </summary>
    public class GeneralSettings
    {
        public string DefaultPrinter { get; set; }
        /// <summary>
        /// The CommonName of the language.
        /// </summary>
        public string Language { get; set; }
        public LoggingLevel LoggingLevel { get; set; }
        public bool StartWithWindows { get; set; }

        /// <summary>
        /// These defaults are repeated in the catch blocks of ReadValues, so a change here must be
        /// made there too.
        /// </summary>
        private void Init()
        {
            DefaultPrinter = "";
            Language = "English";
            LoggingLevel = LoggingLevel.Debug;
            StartWithWindows = false;
        }

        public GeneralSettings()
        {
            Init();
        }

        /// <summary>
        /// Each key is read on its own, and a missing or unreadable key falls back to its default,
        /// as in HotFolderConfig.
        /// </summary>
        public void ReadValues(Data data, string path)
        {
            try
            {
                DefaultPrinter = Data.UnescapeString(data.GetValue(path + "DefaultPrinter"));
            }
            catch
            {
                DefaultPrinter = "";
            }

            try
            {
                Language = Data.UnescapeString(data.GetValue(path + "Language"));
            }
            catch
            {
                Language = "English";
            }

            try
            {
                // This Enum.Parse overload is case-sensitive. It also accepts a number, even one
                // that names no member, and then no fallback happens.
                LoggingLevel = (LoggingLevel)Enum.Parse(typeof(LoggingLevel), data.GetValue(path + "LoggingLevel"));
            }
            catch
            {
                LoggingLevel = LoggingLevel.Debug;
            }

            try
            {
                // Boolean.Parse accepts "True" or "False" in any case, with surrounding spaces.
                // Any other text throws and falls back to false.
                StartWithWindows = Boolean.Parse(data.GetValue(path + "StartWithWindows"));
            }
            catch
            {
                StartWithWindows = false;
            }
        }

        public void StoreValues(Data data, string path)
        {
            data.SetValue(path + "DefaultPrinter", Data.EscapeString(DefaultPrinter));
            data.SetValue(path + "Language", Data.EscapeString(Language));
            // The member name is written, and ReadValues parses it back by name.
            data.SetValue(path + "LoggingLevel", LoggingLevel.ToString());
            data.SetValue(path + "StartWithWindows", StartWithWindows.ToString());
        }

        /// <summary>
        /// All fields are strings or value types, so a member-wise copy shares nothing that can
        /// change.
        /// </summary>
        public GeneralSettings Copy()
        {
            return new GeneralSettings()
            {
                DefaultPrinter = DefaultPrinter,
                Language = Language,
                LoggingLevel = LoggingLevel,
                StartWithWindows = StartWithWindows,
            };
        }

        /// <summary>
        /// A null argument fails the type test and gives false.
        /// </summary>
        public override bool Equals(object o)
        {
            if (!(o is GeneralSettings))
                return false;

            var settings = o as GeneralSettings;

            // String comparison is ordinal and case-sensitive, so "english" differs from
            // "English".
            if (!DefaultPrinter.Equals(settings.DefaultPrinter))
                return false;
            if (!Language.Equals(settings.Language))
                return false;
            if (!LoggingLevel.Equals(settings.LoggingLevel))
                return false;
            if (!StartWithWindows.Equals(settings.StartWithWindows))
                return false;

            return true;
        }

        /// <summary>
        /// One line per setting, under the same key names that StoreValues uses.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            s.AppendLine("DefaultPrinter=" + DefaultPrinter);
            s.AppendLine("Language=" + Language);
            s.AppendLine("LoggingLevel=" + LoggingLevel);
            s.AppendLine("StartWithWindows=" + StartWithWindows);

            return s.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
