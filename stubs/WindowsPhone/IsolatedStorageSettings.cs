// Stands in for the Windows Phone platform: IsolatedStorageSettings.ApplicationSettings, kept in a file
// in the app's isolated store (.NET's own IsolatedStorageFile) and read back on the next start.
using System;
using System.Collections.Generic;
using System.IO;

namespace System.IO.IsolatedStorage
{
    public class IsolatedStorageSettings
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings applicationSettings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ?? (applicationSettings = Load()); }
        }

        internal static void Reset()
        {
            applicationSettings = null;
        }

        public bool Contains(string key)
        {
            return values.ContainsKey(key);
        }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public void Add(string key, object value)
        {
            values.Add(key, value);
        }

        // One line a value: key, type (String, Boolean or Int32) and value, tab-separated.
        public void Save()
        {
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new StreamWriter(store.OpenFile(FileName, FileMode.Create, FileAccess.Write)))
                foreach (KeyValuePair<string, object> pair in values)
                    writer.WriteLine(pair.Key + "\t" + pair.Value.GetType().Name + "\t" + pair.Value);
        }

        static IsolatedStorageSettings Load()
        {
            var settings = new IsolatedStorageSettings();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(FileName))
                    return settings;
                using (var reader = new StreamReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                    {
                        string[] parts = line.Split('\t');
                        // Only Boolean and Int32 values are parsed back; any other value comes
                        // back as its text, unlike the platform's settings, which keep each
                        // value's serializable type.
                        settings.values[parts[0]] = parts[1] == "Boolean" ? bool.Parse(parts[2]) : parts[1] == "Int32" ? int.Parse(parts[2]) : (object)parts[2];
                    }
            }
            return settings;
        }
    }
}
