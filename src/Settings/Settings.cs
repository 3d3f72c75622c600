/*
 * Holds general settings and an ordered list of hot folder configs, and moves them to and from a
 * flat key/value Data store through an IStorage. Keys are backslash-separated paths: general
 * settings sit under "GeneralSettings\", each config under "HotFolderConfigs\<index>\", and the
 * count under "HotFolderConfigs\numClasses". Loading clears the shared Data, lets the storage fill
 * it and then reads values. Saving clears it, writes values into it and then lets the storage
 * persist it. Both report any exception as false instead of throwing.
 */
using System.Collections.Generic;
using System.Text;
using taldario.DataStorage;
using taldario.DataStorage.Storage;
using NLog;

namespace HotFolder.Settings
{
    public class Settings
    {
        private IStorage storage;

        public GeneralSettings GeneralSettings { get; set; }
        public IList<HotFolderConfig> HotFolderConfigs { get; set; }

        private void Init()
        {
            GeneralSettings = new GeneralSettings();
            HotFolderConfigs = new List<HotFolderConfig>();
        }

        /// <summary>
        /// This is the scratch store reused by every load and save. The constructor replaces this
        /// first instance.
        /// </summary>
        Data data = Data.CreateDataStorage();

        public Settings(IStorage storage)
        {
            Init();
            this.storage = storage;
            data = Data.CreateDataStorage();

        }

        /// <summary>
        /// The storage passed here is used for this call only; the storage field is left unchanged.
        /// </summary>
        public bool LoadData(IStorage storage, string path)
        {
            try
            {
                this.data.Clear();

                storage.SetData(this.data);
                storage.ReadData(path);

                ReadValues(this.data, "");

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool LoadData(string path)
        {
            return LoadData(this.storage, path);
        }

        public bool SaveData(IStorage storage, string path)
        {
            try
            {
                this.data.Clear();

                StoreValues(this.data, "");

                storage.SetData(this.data);
                storage.WriteData(path);

                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool SaveData(string path)
        {
            return SaveData(this.storage, path);
        }

        #region "Read/Store/Equals/ToString"

        public void ReadValues(Data data, string path)
        {
            GeneralSettings.ReadValues(data, path + "GeneralSettings\\");

            try
            {
                // If the count cannot be parsed, or reading any config throws, the catch below
                // ends reading silently and keeps the configs added so far. General settings are
                // read before the try and are not covered by it.
                int numClasses = int.Parse(data.GetValue(path + "HotFolderConfigs\\" + "numClasses"));

                for (int i = 0; i < numClasses; i++)
                {
                    HotFolderConfig hotFolderConfig = new HotFolderConfig();
                    hotFolderConfig.ReadValues(data, path + "HotFolderConfigs\\" + i + "\\");
                    HotFolderConfigs.Add(hotFolderConfig);
                }

            }
            catch
            {
                //do nothing
            }
        }

        public void StoreValues(Data data, string path)
        {
            GeneralSettings.StoreValues(data, path + "GeneralSettings\\");

            for (int i = 0; i < HotFolderConfigs.Count; i++)
            {
                HotFolderConfigs[i].StoreValues(data, path + "HotFolderConfigs\\" + i + "\\");
            }

            // The count tells ReadValues how many indexed entries to read. For example, two
            // configs give keys under "HotFolderConfigs\0\" and "HotFolderConfigs\1\", and
            // numClasses is "2".
            data.SetValue(path + "HotFolderConfigs\\" + "numClasses", HotFolderConfigs.Count.ToString());
        }

        public Settings Copy()
        {
            // Each part is copied through its own Copy, but the storage reference is shared with
            // the new instance.
            var settings = new Settings(storage) { GeneralSettings = GeneralSettings.Copy() };

            settings.HotFolderConfigs = new List<HotFolderConfig>();

            for (int i = 0; i < HotFolderConfigs.Count; i++)
            {
                settings.HotFolderConfigs.Add(HotFolderConfigs[i].Copy());
            }

            return settings;
        }

        public override bool Equals(object o)
        {
            if (!(o is Settings))
                return false;
            var s = o as Settings;

            if (!GeneralSettings.Equals(s.GeneralSettings))
                return false;

            if (HotFolderConfigs.Count != s.HotFolderConfigs.Count)
                return false;

            // Order matters: the same configs in a different order do not compare equal.
            for (int i = 0; i < HotFolderConfigs.Count; i++)
            {
                if (!HotFolderConfigs[i].Equals(s.HotFolderConfigs[i]))
                    return false;
            }

            return true;
        }

        public override string ToString()
        {
            var o = new StringBuilder(1024);

            o.AppendLine("[GeneralSettings]");
            o.AppendLine(GeneralSettings.ToString());

            for (int i = 0; i < HotFolderConfigs.Count; i++)
            {
                o.AppendLine(HotFolderConfigs[i].ToString());
            }

            return o.ToString();
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
        #endregion
    }
}
