/*
 * Reads a driver list from an XML file, runs the library's UpdateDrivers for the given ids on a
 * BackgroundWorker, and pumps the worker's callbacks on the main thread. The custom
 * SynchronizationContext is installed before RunWorkerAsync, so the worker captures it. Its
 * ProgressChanged and RunWorkerCompleted handlers are then queued into Posted and run in order by
 * the loop in Main. The completion handler ends that loop. The exit code is 2 for bad usage, 0
 * when UpdateDrivers returned true, and 1 otherwise.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using LorneLio.Base;
using LorneLio.DriverLib;

/// <summary>
/// Updates drivers as the program's update screen does: runs UpdateDrivers in a
/// BackgroundWorker, prints each progress record and answers the untrusted-driver prompt.
/// Usage: UpdateDrivers driverlist.xml 1,2 [yes|no] [download base URL]
/// </summary>
static class Program
{
    /// <summary>Runs what the worker posts on the main thread, in order, as a UI thread would.</summary>
    private sealed class MainThreadContext : SynchronizationContext
    {
        public readonly BlockingCollection<Action> Posted = new BlockingCollection<Action>();

        /// <summary>
        /// Only Post is overridden; each callback is queued, not run, so the handlers run only when
        /// the loop in Main takes them.
        /// </summary>
        public override void Post(SendOrPostCallback callback, object state)
        {
            Posted.Add(() => callback(state));
        }
    }

    static int Main(string[] args)
    {
        if (args.Length < 2)
        {
            Console.Error.WriteLine("Usage: UpdateDrivers driverlist.xml 1,2 [yes|no] [download base URL]");
            return 2;
        }
        DriverClassLibrary library = new DriverClassLibrary();
        using (FileStream fs = File.OpenRead(args[0]))
        {
            library.DriverList = (List<DriverInfo>)new XmlSerializer(typeof(List<DriverInfo>)).Deserialize(fs);
        }
        // int.Parse throws on any entry that is not a number, so "1,,2" stops the program before
        // any update starts.
        List<int> ids = args[1].Split(',').Select(int.Parse).ToList();
        // With no third argument the answer is yes; any third argument other than "yes" means no.
        bool installUntrusted = args.Length < 3 || args[2] == "yes";
        if (args.Length > 3)
        {
            GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadBase = args[3];
        }

        MainThreadContext context = new MainThreadContext();
        SynchronizationContext.SetSynchronizationContext(context);
        bool succeeded = false;
        BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
        worker.DoWork += (sender, e) => e.Result = library.UpdateDrivers(IntPtr.Zero, ids, ref worker);
        worker.ProgressChanged += (sender, e) => Print(library, e.UserState, installUntrusted);
        worker.RunWorkerCompleted += (sender, e) =>
        {
            // The cast of e.Result is reached only when e.Error is null, so a failed run gives
            // false instead of a second exception.
            succeeded = e.Error == null && (bool)e.Result;
            Console.WriteLine(e.Error != null ? "Failed: " + e.Error : "UpdateDrivers returned " + e.Result);
            // CompleteAdding ends the consuming loop below; without it Main would block forever
            // after the last callback.
            context.Posted.CompleteAdding();
        };
        worker.RunWorkerAsync();
        foreach (Action posted in context.Posted.GetConsumingEnumerable())
        {
            posted();
        }
        // succeeded is written by the completion handler, which runs inside the loop on this
        // thread, so it is final here.
        return succeeded ? 0 : 1;
    }

    /// <summary>
    /// Dispatches on the record's type; a null record, as the start report sends, matches none and
    /// prints nothing.
    /// </summary>
    private static void Print(DriverClassLibrary library, object record, bool installUntrusted)
    {
        DriverUpdateProgress progress = record as DriverUpdateProgress;
        UntrustedDriversPrompt prompt = record as UntrustedDriversPrompt;
        DriverUpdateResult result = record as DriverUpdateResult;
        if (progress != null)
        {
            Console.WriteLine("{0,-30} {1,3}% {2}/{3} {4}{5}", progress.Stage, progress.Percent, progress.Current, progress.Total, progress.DriverName,
                progress.BytesTotal > 0 ? string.Format(" ({0} of {1} bytes)", progress.BytesReceived, progress.BytesTotal) : "");
        }
        else if (prompt != null)
        {
            Console.WriteLine("{0} trusted, {1} untrusted: install the untrusted drivers? {2}", prompt.TrustedCount, prompt.UntrustedCount, installUntrusted ? "yes" : "no");
            // The answer is written before the confirmation flag, both volatile, so a run that
            // sees the confirmation also sees the answer.
            library.InstallUntrustedDrivers = installUntrusted;
            library.InstallUntrustedConfirmed = true;
        }
        else if (result != null)
        {
            Console.WriteLine("Finished: {0} installed ({1}), {2} not installed, {3} still outdated, reboot {4}, cancelled {5}",
                result.InstalledCount, string.Join(",", result.InstalledDriverIds), result.FailedCount, result.OutdatedCount, result.RebootRequired, result.Cancelled);
        }
    }
}
