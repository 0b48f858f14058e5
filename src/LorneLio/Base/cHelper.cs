using System.IO;

namespace LorneLio.Base
{
    public class cHelper
    {
        /// <summary>
        /// Moves a file over any file at the destination; a missing source is left alone.
        /// </summary>
        public void MoveFile(string from, string to)
        {
            if (!File.Exists(from))
            {
                return;
            }
            if (File.Exists(to))
            {
                File.Delete(to);
            }
            File.Move(from, to);
        }
    }
}
