// Stand-in for the Xam.Plugins.Settings package (Plugin.Settings, not served here): settings are kept
// in memory for the life of the process.
using System.Collections.Generic;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        T GetValueOrDefault<T>(string key, T defaultValue);

        bool AddOrUpdateValue<T>(string key, T value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new InMemorySettings();

        sealed class InMemorySettings : ISettings
        {
            readonly Dictionary<string, object> values = new Dictionary<string, object>();

            // A value stored under another type counts as missing.
            public T GetValueOrDefault<T>(string key, T defaultValue)
            {
                lock (values)
                    return values.TryGetValue(key, out var value) && value is T typed ? typed : defaultValue;
            }

            public bool AddOrUpdateValue<T>(string key, T value)
            {
                lock (values)
                    values[key] = value;
                return true;
            }
        }
    }
}
