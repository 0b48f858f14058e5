using System;

namespace LorneLio.Base
{
    /// <summary>
    /// The last scan and update: when drivers were last updated and how many still need one.
    /// </summary>
    public class ScanStatus
    {
        public DateTime UpdateDate;

        public int OutdatedDriversCount;
    }
}
