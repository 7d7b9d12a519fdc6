/*
 * Loads a device description through SolraRoMatrix and prints its page matrix to the console. Main
 * puts the first command-line argument under the "Project" key, or an empty string when there is
 * none, and hands control to Support.Program.Setup, which calls Run with the configuration. Run
 * attaches ConsoleChannel to EventManager so that events are printed while the device loads, then
 * writes one line per page.
 */
using System;
using System.Collections.Generic;

using Maintenance;
using PageTypeDefinition;
using SolraRoMatrixProvider;

namespace Example
{
    /// <summary>
    /// The caller's output channel: prints each event to the console.
    /// </summary>
    public class ConsoleChannel : IOutPutChannel
    {
        public void OpenChannel()
        {
        }

        public void addEntry(EventData evdEventData)
        {
            Console.WriteLine(evdEventData.ToString());
        }

        public void CloseChannel()
        {
        }
    }

    /// <summary>
    /// Loads the device description named on the command line and prints its page matrix.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            Dictionary<string, string> configuration = new Dictionary<string, string>();
            configuration["Project"] = 0 < args.Length ? args[0] : "";
            Support.Program.Setup(Run, args, configuration, null);
        }

        private static void Run(Support.Configuration settings)
        {
            // The pipe is attached before loadDevice so that events raised while loading reach the
            // console.
            EventManager.Instance.addPipe(new ConsoleChannel());
            RalmeVik device = SolraRoMatrix.loadDevice(settings.Get("Project"));
            Console.WriteLine("Rows: {0}, MaxColumns: {1}", device.Rows, device.MaxColumns);
            // A device with a null Matrix prints only its row and column counts.
            foreach (Page page in device.Matrix ?? new List<Page>())
            {
                Console.WriteLine("[{0}|{1}] {2}: {3} = {4} {5}", page.Row, page.Column, page.GetType().Name, page.Identifier, page.ObjectValue, page.Unit);
            }
        }
    }
}
