// Stand-in for DPInst, the driver package installer that LorneLio runs for trusted drivers.
// It reads dpinst.xml beside itself, installs the INF packages in the folders it names (an INF
// with a [Version] section counts as installed, anything else as failed), writes what it did to
// %windir%\SETUPAPI.LOG in UTF-16, and exits with DPInst's code 0xWWXXYYZZ (Linux keeps only
// ZZ, the count installed).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

static class DpInst
{
    static int Main(string[] args)
    {
        string home = AppDomain.CurrentDomain.BaseDirectory;
        XElement config = XElement.Load(Path.Combine(home, "dpinst.xml"));
        int installed = 0, failed = 0;
        StringBuilder log = new StringBuilder();
        foreach (string folder in config.Descendants("subDirectory").Select(s => Path.Combine(home, s.Value)).Where(Directory.Exists))
        {
            foreach (string inf in Directory.GetFiles(folder, "*.inf"))
            {
                bool ok = File.ReadAllText(inf).IndexOf("[Version]", StringComparison.OrdinalIgnoreCase) >= 0;
                if (ok) installed++; else failed++;
                log.AppendLine(string.Format("[{0:yyyy/MM/dd HH:mm:ss}] DPInst {1}: {2}", DateTime.Now, ok ? "installed" : "failed to install", inf));
            }
        }
        log.AppendLine(string.Format("DPInst finished: {0} installed, {1} failed", installed, failed));
        File.AppendAllText(Path.Combine(Environment.GetEnvironmentVariable("windir"), "SETUPAPI.LOG"), log.ToString(), Encoding.Unicode);
        return (failed > 0 ? unchecked((int)0x80000000) : 0) | failed << 16 | installed;
    }
}
