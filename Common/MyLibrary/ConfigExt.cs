/*
 * Looks up a web.config connection string by the enum member's name, e.g. OldAccType reads the
 * entry named OldAccType. A missing entry makes the indexer return null, and the call throws
 * NullReferenceException.
 */
using System.Configuration;

namespace MyLibrary
{
    public static class EnumExt
    {
        /// <summary>web.config 的連線字串名稱</summary>
        public enum ConfigEnum
        {
            LocalhostType,
            OldAccType
        }
    }

    public static class ConfigExt
    {
        public static string GetConnectionString(EnumExt.ConfigEnum pConfig)
        {
            return ConfigurationManager.ConnectionStrings[pConfig.ToString()].ConnectionString;
        }
    }
}
