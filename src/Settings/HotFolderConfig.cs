/*
 * Holds one hot folder's settings and moves them to and from a taldario Data store under a key
 * prefix the caller supplies. ReadValues and StoreValues use the same seven key suffixes. Strings
 * are escaped on store and unescaped on read, while booleans go through ToString and
 * Boolean.Parse. Copy gives an independent instance, and Equals compares all seven fields value by
 * value.
 */
using System;
using System.Text;
using taldario.DataStorage;

namespace HotFolder.Settings
{
    public class HotFolderConfig
    {
        public string CustomPrinter { get; set; }
        public string DestinationPath { get; set; }
        public string HotFolderPath { get; set; }
        public string Name { get; set; }
        public string UnprintableFilesPath { get; set; }
        public bool UseCustomPrinter { get; set; }
        public bool UseUnprintableFolder { get; set; }

        /// <summary>
        /// Every string starts empty rather than null, which matters because Equals and the
        /// settings view model call Equals on these strings.
        /// </summary>
        private void Init()
        {
            CustomPrinter = "";
            DestinationPath = "";
            HotFolderPath = "";
            Name = "";
            UnprintableFilesPath = "";
            UseCustomPrinter = false;
            UseUnprintableFolder = false;
        }

        public HotFolderConfig()
        {
            Init();
        }

        /// <summary>
        /// The path is prepended verbatim to each key, so any separator must already be in it; for
        /// example, a path of "Folder0." reads the key "Folder0.Name".
        /// </summary>
        public void ReadValues(Data data, string path)
        {
            // Each field has its own try block, so a missing or unreadable key resets only that
            // field to its default and the other fields still load.
            try
            {
                CustomPrinter = Data.UnescapeString(data.GetValue(path + "CustomPrinter"));
            }
            catch
            {
                CustomPrinter = "";
            }

            try
            {
                DestinationPath = Data.UnescapeString(data.GetValue(path + "DestinationPath"));
            }
            catch
            {
                DestinationPath = "";
            }

            try
            {
                HotFolderPath = Data.UnescapeString(data.GetValue(path + "HotFolderPath"));
            }
            catch
            {
                HotFolderPath = "";
            }

            try
            {
                Name = Data.UnescapeString(data.GetValue(path + "Name"));
            }
            catch
            {
                Name = "";
            }

            try
            {
                UnprintableFilesPath = Data.UnescapeString(data.GetValue(path + "UnprintableFilesPath"));
            }
            catch
            {
                UnprintableFilesPath = "";
            }

            try
            {
                // Boolean.Parse accepts "True" or "False" in any case, matching the bool.ToString
                // output written by StoreValues; anything else, including null, throws and falls
                // back to false.
                UseCustomPrinter = Boolean.Parse(data.GetValue(path + "UseCustomPrinter"));
            }
            catch
            {
                UseCustomPrinter = false;
            }

            try
            {
                UseUnprintableFolder = Boolean.Parse(data.GetValue(path + "UseUnprintableFolder"));
            }
            catch
            {
                UseUnprintableFolder = false;
            }
        }

        /// <summary>
        /// Writes all seven keys unconditionally, overwriting any earlier values under the same
        /// prefix; booleans are written as "True" or "False".
        /// </summary>
        public void StoreValues(Data data, string path)
        {
            data.SetValue(path + "CustomPrinter", Data.EscapeString(CustomPrinter));
            data.SetValue(path + "DestinationPath", Data.EscapeString(DestinationPath));
            data.SetValue(path + "HotFolderPath", Data.EscapeString(HotFolderPath));
            data.SetValue(path + "Name", Data.EscapeString(Name));
            data.SetValue(path + "UnprintableFilesPath", Data.EscapeString(UnprintableFilesPath));
            data.SetValue(path + "UseCustomPrinter", UseCustomPrinter.ToString());
            data.SetValue(path + "UseUnprintableFolder", UseUnprintableFolder.ToString());
        }

        /// <summary>
        /// Strings are immutable and the flags are value types, so edits to the copy never change
        /// this instance.
        /// </summary>
        public HotFolderConfig Copy()
        {
            return new HotFolderConfig()
            {
                CustomPrinter = CustomPrinter,
                DestinationPath = DestinationPath,
                HotFolderPath = HotFolderPath,
                Name = Name,
                UnprintableFilesPath = UnprintableFilesPath,
                UseCustomPrinter = UseCustomPrinter,
                UseUnprintableFolder = UseUnprintableFolder,
            };
        }

        public override bool Equals(object o)
        {
            // Rejects null and any object that is not a HotFolderConfig; subclasses pass this
            // check.
            if (!(o is HotFolderConfig))
                return false;

            var config = o as HotFolderConfig;

            // string.Equals is ordinal and case-sensitive, so "C:\In" and "c:\in" count as
            // different paths.
            if (!CustomPrinter.Equals(config.CustomPrinter))
                return false;
            if (!DestinationPath.Equals(config.DestinationPath))
                return false;
            if (!HotFolderPath.Equals(config.HotFolderPath))
                return false;
            if (!Name.Equals(config.Name))
                return false;
            if (!UnprintableFilesPath.Equals(config.UnprintableFilesPath))
                return false;
            if (!UseCustomPrinter.Equals(config.UseCustomPrinter))
                return false;
            if (!UseUnprintableFolder.Equals(config.UseUnprintableFolder))
                return false;

            return true;
        }

        /// <summary>
        /// Produces one "Key=value" line per field, in the same order as the stored keys, each
        /// ending in a newline.
        /// </summary>
        public override string ToString()
        {
            var s = new StringBuilder();
            s.AppendLine("CustomPrinter=" + CustomPrinter);
            s.AppendLine("DestinationPath=" + DestinationPath);
            s.AppendLine("HotFolderPath=" + HotFolderPath);
            s.AppendLine("Name=" + Name);
            s.AppendLine("UnprintableFilesPath=" + UnprintableFilesPath);
            s.AppendLine("UseCustomPrinter=" + UseCustomPrinter);
            s.AppendLine("UseUnprintableFolder=" + UseUnprintableFolder);

            return s.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
