using System;
using System.IO;
using System.Linq;
using BepInEx;
using Cards;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ObeliskialContentCompat
{
    // The class BepInEx loads: wires the importer to the game's loaded objects, imports
    // every *_Cards.json under the plugins folder, then applies the deferred links.
    [BepInPlugin("ObeliskialContentCompat", "Obeliskial Content Compat", "1.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        void Awake()
        {
            CardImporter.Log = Logger;
            CardImporter.FindReference = (name, type) => Named(Resources.FindObjectsOfTypeAll(type), name);
            CardImporter.GetAuraCurse = name => Named(Resources.FindObjectsOfTypeAll<AuraCurseData>(), name);
            CardImporter.GetSprite = name => Named(Resources.FindObjectsOfTypeAll<Sprite>(), name);
            CardImporter.GetAudio = AudioCatalog.Get;

            // Sorted, so that a card repeated across files ends the same on every machine.
            string[] files = Directory.GetFiles(Paths.PluginPath, "*_Cards.json", SearchOption.AllDirectories);
            foreach (string file in files.OrderBy(f => f, StringComparer.Ordinal))
            {
                string label = Path.GetFileName(file);
                try
                {
                    foreach (JObject json in JArray.Parse(File.ReadAllText(file)))
                    {
                        CardDataNew existing = CardImporter.FindCard(Resources.FindObjectsOfTypeAll<CardDataNew>(), (string)json["ID"]);
                        CardImporter.Import(json, existing);
                    }
                }
                catch (Exception e)
                {
                    // One broken file must not keep the others out.
                    Logger.LogError($"[CardImporter] {label}: {e.Message}");
                    continue;
                }
                CardImporter.Report(label);
            }
            CardImporter.ApplyPendingLinks();
        }

        // The loaded object of that name, ignoring case; null for an empty name.
        internal static T Named<T>(T[] objects, string name) where T : UnityEngine.Object
        {
            if (string.IsNullOrEmpty(name)) return null;
            return objects.FirstOrDefault(o => string.Equals(o.name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
