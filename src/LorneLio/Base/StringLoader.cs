using System.Resources;

namespace LorneLio.Base
{
    public static class StringLoader
    {
        private static readonly ResourceManager oResources = new ResourceManager("LorneLio.Base.ResourceHandler.Strings.StringTable", typeof(StringLoader).Assembly);

        /// <summary>
        /// The text for a key from the string table, or the key itself when it has none.
        /// </summary>
        public static string GetString(string key)
        {
            return oResources.GetString(key) ?? key;
        }
    }
}
