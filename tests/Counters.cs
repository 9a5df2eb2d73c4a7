using System;
using System.IO;
using System.Text.RegularExpressions;
using BepInEx.Logging;
using ObeliskialContentCompat;
using Xunit;

// The importer keeps static state (lookups, counters, pending links).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObeliskialContentCompat.Tests
{
    internal static class Counters
    {
        // What the code writes to the console while it runs.
        internal static string Console(Action run)
        {
            TextWriter was = System.Console.Out;
            StringWriter captured = new StringWriter();
            System.Console.SetOut(captured);
            try
            {
                run();
            }
            finally
            {
                System.Console.SetOut(was);
            }
            return captured.ToString();
        }

        // A counter as the importer reports it; the counters only grow, so tests compare deltas.
        internal static int Read(string counter)
        {
            CardImporter.Log = new ManualLogSource("Tests");
            string report = Console(() => CardImporter.Report("count"));
            return int.Parse(Regex.Match(report, counter + @"=(\d+)").Groups[1].Value);
        }
    }
}
