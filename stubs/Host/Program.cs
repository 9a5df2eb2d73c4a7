// Stand-in for the game with its BepInEx loader: loads a game folder's assets from its
// GameData.json, starts the plug-in as the loader does and prints every live card.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx;
using Cards;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using ObeliskialContentCompat;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: dotnet run --project stubs/Host -- GAME_FOLDER");
            return 2;
        }
        JObject data = JObject.Parse(File.ReadAllText(Path.Combine(args[0], "GameData.json")));
        foreach (Type type in new[] { typeof(AuraCurseData), typeof(ItemData), typeof(NPCData), typeof(AudioClip), typeof(Sprite) })
        {
            foreach (string name in data[type.Name]?.Values<string>() ?? Enumerable.Empty<string>())
                ((UnityEngine.Object)Activator.CreateInstance(type)).name = name;
        }
        // The game's own cards, before the plug-in runs.
        foreach (JToken fields in data["CardDataNew"] ?? new JArray())
        {
            CardDataNew card = ScriptableObject.CreateInstance<CardDataNew>();
            JsonSerializer.CreateDefault().Populate(fields.CreateReader(), card);
            card.name = card.cardName;
        }

        // The loader creates each [BepInPlugin] class, and the engine calls its Awake.
        Paths.PluginPath = Path.Combine(args[0], "BepInEx", "plugins");
        foreach (Type type in typeof(Plugin).Assembly.GetTypes().Where(t => t.GetCustomAttribute<BepInPlugin>() != null))
            type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Activator.CreateInstance(type), null);

        JsonSerializerSettings settings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            NullValueHandling = NullValueHandling.Ignore,
            Converters = { new StringEnumConverter(), new ByName() }
        };
        var cards = Resources.FindObjectsOfTypeAll<CardDataNew>()
            .Select(c => typeof(CardDataNew).GetFields().Where(f => f.GetValue(c) != null).ToDictionary(f => f.Name, f => f.GetValue(c)));
        Console.WriteLine(JsonConvert.SerializeObject(cards, settings));
        return 0;
    }

    // A reference to another asset (card, aura, item, unit, clip, sprite) prints as its name.
    class ByName : JsonConverter
    {
        public override bool CanConvert(Type type)
        {
            return typeof(UnityEngine.Object).IsAssignableFrom(type);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(((UnityEngine.Object)value).name);
        }

        public override object ReadJson(JsonReader reader, Type type, object existing, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
