/*
 * Stand-in for BepInEx's config entry: one bound setting and its current value.
 */
namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }

        public ConfigEntry(T value) => Value = value;
    }
}
