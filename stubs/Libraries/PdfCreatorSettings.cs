// Stand-in for taldario.PDFCreator.Core.Settings: the PDF printer program's own settings (profiles
// and printer mappings), read through a storage with numbered lists as HotFolder's settings are.
using System.Collections.Generic;
using taldario.DataStorage;
using taldario.DataStorage.Storage;

namespace taldario.PDFCreator.Core.Settings
{
    public class PdfCreatorSettings
    {
        private readonly IStorage _storage;

        public PdfCreatorSettings(IStorage storage)
        {
            _storage = storage;
            ConversionProfiles = new List<ConversionProfile>();
            ApplicationSettings = new ApplicationSettings();
        }

        public IList<ConversionProfile> ConversionProfiles { get; private set; }
        public ApplicationSettings ApplicationSettings { get; private set; }

        public bool LoadData(string path)
        {
            var data = Data.CreateDataStorage();
            _storage.SetData(data);
            var read = _storage.ReadData(path);

            ConversionProfiles.Clear();
            for (int i = 0; i < Count(data, "ConversionProfiles\\"); i++)
            {
                var profilePath = "ConversionProfiles\\" + i + "\\";
                ConversionProfiles.Add(new ConversionProfile
                {
                    Guid = Value(data, profilePath + "Guid", ""),
                    AutoSave = new AutoSave
                    {
                        Enabled = bool.Parse(Value(data, profilePath + "AutoSave\\Enabled", "False")),
                        TargetDirectory = Value(data, profilePath + "AutoSave\\TargetDirectory", "")
                    }
                });
            }

            ApplicationSettings.PrinterMappings.Clear();
            for (int i = 0; i < Count(data, "ApplicationSettings\\PrinterMappings\\"); i++)
            {
                var mappingPath = "ApplicationSettings\\PrinterMappings\\" + i + "\\";
                ApplicationSettings.PrinterMappings.Add(new PrinterMapping
                {
                    PrinterName = Value(data, mappingPath + "PrinterName", ""),
                    ProfileGuid = Value(data, mappingPath + "ProfileGuid", "")
                });
            }
            return read;
        }

        private static int Count(Data data, string listPath)
        {
            return int.Parse(Value(data, listPath + "numClasses", "0"));
        }

        private static string Value(Data data, string key, string defaultValue)
        {
            try
            {
                return data.GetValue(key);
            }
            catch (KeyNotFoundException)
            {
                return defaultValue;
            }
        }
    }

    public class ApplicationSettings
    {
        public ApplicationSettings()
        {
            PrinterMappings = new List<PrinterMapping>();
        }

        public IList<PrinterMapping> PrinterMappings { get; private set; }
    }

    public class PrinterMapping
    {
        public string PrinterName { get; set; }
        public string ProfileGuid { get; set; }
    }

    public class ConversionProfile
    {
        public string Guid { get; set; }
        public AutoSave AutoSave { get; set; }
    }

    public class AutoSave
    {
        public bool Enabled { get; set; }
        public string TargetDirectory { get; set; }
    }
}
