/*
 * Holds the plugin's identifier, display name and version as constants.
 */
namespace CalveTo
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "brararo.zalsalia.beyond150";
        public const string PLUGIN_NAME = "Beyond 150";
        public const string PLUGIN_VERSION = "2.1.0";
    }
}
