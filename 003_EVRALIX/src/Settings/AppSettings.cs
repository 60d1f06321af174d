using System.Text.Json;

namespace EVRALIX.Settings
{
    /// <summary>
    /// Per-user settings by area ("eXpress Design Viewer", "Workbench"), subkey and value name, as
    /// RegistryHelper keeps them in the Windows registry. Here they are kept in a settings file,
    /// "EVRALIX International/settings.json" under the user's configuration folder
    /// (Environment.SpecialFolder.ApplicationData); every read goes to the file. Values are text.
    /// </summary>
    public static class AppSettings
    {
        private const string EDVArea = "eXpress Design Viewer";
        private const string WorkbenchArea = "Workbench";
        private static readonly object _lock = new object();

        /// <summary>
        /// The settings file; the folder comes from the environment at each call.
        /// </summary>
        public static string SettingsFilename =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), "EVRALIX International", "settings.json");

        public static string ReadEDVKey(string Subkey, string ValueName)
        {
            return Read(EDVArea, Subkey, ValueName, "", false);
        }

        public static string ReadEDVKey(string Subkey, string ValueName, string DefaultValue, bool CreateDefault)
        {
            return Read(EDVArea, Subkey, ValueName, DefaultValue, CreateDefault);
        }

        public static void WriteEDVKey(string Subkey, string ValueName, string Value)
        {
            Write(EDVArea, Subkey, ValueName, Value ?? string.Empty);
        }

        /// <summary>
        /// When the value is missing this stores DefaultValue and returns it.
        /// </summary>
        public static string ReadWorkbenchKey(string Subkey, string ValueName, string DefaultValue)
        {
            return Read(WorkbenchArea, Subkey, ValueName, DefaultValue, true);
        }

        public static string ReadWorkbenchKey(string Subkey, string ValueName, string DefaultValue, bool CreateDefault)
        {
            return Read(WorkbenchArea, Subkey, ValueName, DefaultValue, CreateDefault);
        }

        /// <summary>
        /// A null Value removes the value instead of writing it.
        /// </summary>
        public static void WriteWorkbenchKey(string Subkey, string ValueName, string Value)
        {
            Write(WorkbenchArea, Subkey, ValueName, Value);
        }

        /// <summary>
        /// A missing value is stored as the default; text that bool.TryParse rejects is overwritten
        /// with the default.
        /// </summary>
        public static bool ReadWorkbenchKeyBoolean(string Subkey, string ValueName, bool DefaultValue)
        {
            string s = ReadWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
            if (!bool.TryParse(s, out bool rt))
            {
                rt = DefaultValue;
                WriteWorkbenchKey(Subkey, ValueName, DefaultValue.ToString());
            }
            return rt;
        }

        /// <summary>
        /// Never returns null: a missing value with a null default comes back as "".
        /// </summary>
        private static string Read(string area, string subkey, string valueName, string defaultValue, bool createDefault)
        {
            lock (_lock)
            {
                var all = Load();
                if (all.TryGetValue(area, out var keys) && keys.TryGetValue(subkey, out var values)
                    && values.TryGetValue(valueName, out string value))
                {
                    return value ?? string.Empty;
                }
                if (createDefault && defaultValue != null)
                {
                    Set(all, area, subkey, valueName, defaultValue);
                    Save(all);
                }
                return defaultValue ?? string.Empty;
            }
        }

        private static void Write(string area, string subkey, string valueName, string value)
        {
            lock (_lock)
            {
                var all = Load();
                if (value == null)
                {
                    if (all.TryGetValue(area, out var keys) && keys.TryGetValue(subkey, out var values) && values.Remove(valueName))
                    {
                        Save(all);
                    }
                    return;
                }
                Set(all, area, subkey, valueName, value);
                Save(all);
            }
        }

        private static void Set(Dictionary<string, Dictionary<string, Dictionary<string, string>>> all, string area, string subkey, string valueName, string value)
        {
            if (!all.TryGetValue(area, out var keys))
            {
                all[area] = keys = new Dictionary<string, Dictionary<string, string>>();
            }
            if (!keys.TryGetValue(subkey, out var values))
            {
                keys[subkey] = values = new Dictionary<string, string>();
            }
            values[valueName] = value;
        }

        /// <summary>
        /// A missing or unreadable file counts as no settings.
        /// </summary>
        private static Dictionary<string, Dictionary<string, Dictionary<string, string>>> Load()
        {
            string filename = SettingsFilename;
            try
            {
                if (File.Exists(filename))
                {
                    return JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, Dictionary<string, string>>>>(File.ReadAllText(filename))
                        ?? new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
            }
            return new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        }

        private static void Save(Dictionary<string, Dictionary<string, Dictionary<string, string>>> all)
        {
            string filename = SettingsFilename;
            Directory.CreateDirectory(Path.GetDirectoryName(filename));
            File.WriteAllText(filename, JsonSerializer.Serialize(all, new JsonSerializerOptions { WriteIndented = true }));
        }
    }
}
