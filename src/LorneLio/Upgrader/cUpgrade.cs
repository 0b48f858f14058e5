namespace LorneLio.Upgrader
{
    /// <summary>
    /// One file to download: where from, where to, and the MD5 it must have (none when empty).
    /// </summary>
    public class cUpgrade
    {
        public string LocalSavePath;

        public string UpgradeUrl;

        public string Md5Hash;
    }
}
