// Stand-in for the Plugin.Settings package (Xam.Plugins.Settings): the app's settings, kept as
// JSON in "settings.json" in the stand-in device's files dir (Android.StandIn.Device.FilesDir).
// The file is read on every call, so a device started on another data folder sees its own.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    /// <summary>Settings in a JSON file of the device's files dir ("settings.json", or "&lt;fileName&gt;.json").</summary>
    public class FileSettings : ISettings
    {
        private static readonly object Gate = new object();

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null)
        {
            lock (Gate)
                return Read(fileName).TryGetValue(key, out var text) && bool.TryParse(text, out var value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, bool value, string fileName = null)
        {
            lock (Gate)
            {
                var values = Read(fileName);
                var changed = !values.TryGetValue(key, out var old) || old != value.ToString();
                values[key] = value.ToString();
                File.WriteAllText(PathOf(fileName), JsonSerializer.Serialize(values));
                return changed;
            }
        }

        public static string PathOf(string fileName) =>
            Path.Combine(Android.StandIn.Device.FilesDir, (string.IsNullOrEmpty(fileName) ? "settings" : fileName) + ".json");

        private static Dictionary<string, string> Read(string fileName)
        {
            var path = PathOf(fileName);
            return File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }
    }
}
