using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using BepInEx;
using BepInEx.Logging;
using ObeliskialContentCompat;
using Xunit;

// The importer keeps static state (lookups, counters, pending links).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObeliskialContentCompat.Tests
{
    // Does the host's part for the tests: a game folder, the plug-in's start, the console.
    internal static class TestHost
    {
        // Writes the files under a new game folder's BepInEx/plugins and starts the plug-in as
        // the loader does; returns what it logged.
        internal static string Start(params (string path, string text)[] files)
        {
            string plugins = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "BepInEx", "plugins");
            Directory.CreateDirectory(plugins);
            foreach ((string path, string text) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(plugins, path)));
                File.WriteAllText(Path.Combine(plugins, path), text);
            }
            Paths.PluginPath = plugins;
            MethodInfo awake = typeof(Plugin).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic);
            return Console(() => awake.Invoke(new Plugin(), null));
        }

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
