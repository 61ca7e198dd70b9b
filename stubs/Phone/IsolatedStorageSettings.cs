// Stand-in for the phone's settings store (System.IO.IsolatedStorage.IsolatedStorageSettings).
// Values stay in memory as the same objects; Save writes them all to one file that a new run
// reads back. The file's folder is the setting DOODLEDASH_SETTINGS_DIR (default: the user's local
// application data).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        private static IsolatedStorageSettings applicationSettings;
        private Dictionary<string, object> values;

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return applicationSettings ??= new IsolatedStorageSettings(); }
        }

        private static string FilePath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("DOODLEDASH_SETTINGS_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DoodleDash");
                }
                return Path.Combine(dir, "settings.xml");
            }
        }

        private IsolatedStorageSettings()
        {
            Reload();
        }

        /// <summary>Reads the file again in place of the values in memory, as a new run does.</summary>
        internal void Reload()
        {
            // Unlike the phone's class, which has no such method, this stub can drop every value
            // not yet saved and read the file the last Save wrote, so a test can see what a new
            // run would; when there is no file, the store is empty.
            values = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return;
            using (var reader = new StreamReader(FilePath))
            {
                Type[] types = reader.ReadLine().Split('|', StringSplitOptions.RemoveEmptyEntries).Select(Type.GetType).Where(t => t != null).ToArray();
                using (var xml = XmlReader.Create(reader))
                {
                    values = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>), types).ReadObject(xml);
                }
            }
        }

        public ICollection<string> Keys { get { return values.Keys; } }

        public object this[string key]
        {
            get { return values[key]; }
            set { values[key] = value; }
        }

        public bool Contains(string key) { return values.ContainsKey(key); }

        public bool Remove(string key) { return values.Remove(key); }

        public bool TryGetValue<T>(string key, out T value)
        {
            if (values.TryGetValue(key, out object stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            value = default(T);
            return false;
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                Type[] types = values.Values.Where(v => v != null).Select(v => v.GetType()).Distinct().ToArray();
                using (var writer = new StreamWriter(FilePath))
                {
                    writer.WriteLine(string.Join("|", types.Select(t => t.AssemblyQualifiedName)));
                    using (var xml = XmlWriter.Create(writer))
                    {
                        new DataContractSerializer(typeof(Dictionary<string, object>), types).WriteObject(xml, values);
                    }
                }
            }
            catch (IOException e)
            {
                throw new IsolatedStorageException(e.Message, e);
            }
            catch (UnauthorizedAccessException e)
            {
                throw new IsolatedStorageException(e.Message, e);
            }
        }
    }
}
