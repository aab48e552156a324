// Stands in for the iOS keychain plugin (namespace TORBENIA.iOSKeychain): string values by key.
// Values are kept in GAME_DATA_DIR/keychain.json (default ./gamedata), so they outlive a run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace TORBENIA.iOSKeychain
{
    public static class KeychainWrapper
    {
        static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("GAME_DATA_DIR") is string d && d.Length > 0 ? d : "gamedata", "keychain.json");

        static Dictionary<string, string> Load()
        {
            try
            {
                return File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
            }
            catch (Exception)
            {
                return new Dictionary<string, string>();
            }
        }

        static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
        }

        public static void SetValue(string key, string value)
        {
            Dictionary<string, string> values = Load();
            values[key] = value ?? "";
            Save(values);
        }

        public static string GetValue(string index)
        {
            return Load().TryGetValue(index, out string v) ? v : "";
        }

        public static void DeleteKey(string key)
        {
            Dictionary<string, string> values = Load();
            if (values.Remove(key))
            {
                Save(values);
            }
        }
    }
}
