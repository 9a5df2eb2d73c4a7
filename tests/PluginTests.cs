/*
 * Runs the plugin through TestHost.Start over a set of named JSON files. It checks the cards left
 * loaded, the links resolved after reading, the sounds attached, and the log and counters written.
 * Cards are looked up among all loaded CardDataNew objects, so a card created in a test before
 * Start is found and rewritten by the import.
 */
using System.Linq;
using Cards;
using Cards.Data;
using Enums;
using UnityEngine;
using Xunit;

namespace ObeliskialContentCompat.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// SingleOrDefault gives null when nothing matches and throws if two loaded cards share the
        /// id; the comparison here is exact and case-sensitive.
        /// </summary>
        static CardDataNew LiveCard(string id)
        {
            return Resources.FindObjectsOfTypeAll<CardDataNew>().SingleOrDefault(c => c.id == id);
        }

        [Fact]
        public void ImportsEveryCardsFileAndKeepsGoingPastABrokenOne()
        {
            CardDataNew old = ScriptableObject.CreateInstance<CardDataNew>();
            old.id = old.cardName = "plg_old";

            // Only names ending in _Cards.json are read, at any folder depth, so notes.json is
            // passed over.
            string log = TestHost.Start(
                ("A/One_Cards.json", "[{ 'ID': 'plg_new', 'CardName': 'Fresh', 'EnergyCost': 3 }, { 'ID': 'PLG_OLD', 'CardName': 'Other', 'EnergyCost': 4 }]"),
                ("A_Broken_Cards.json", "[{ 'ID': "),
                ("B/Deep/Two_Cards.json", "[{ 'ID': 'plg_deep', 'CardName': 'Deep' }]"),
                ("notes.json", "[{ 'ID': 'plg_skipped', 'CardName': 'Skipped' }]"));

            Assert.Equal(3, LiveCard("plg_new").energyCost);
            // PLG_OLD matches plg_old regardless of case, so the existing card is rewritten: its
            // cost becomes 4 and its name is kept.
            Assert.Equal((4, "plg_old"), (old.energyCost, old.cardName));
            Assert.NotNull(LiveCard("plg_deep"));
            Assert.Null(LiveCard("plg_skipped"));
            Assert.Contains("[Info: Obeliskial Content Compat] [CardImporter] One_Cards.json: mapped=", log);
            Assert.Contains("[CardImporter] Two_Cards.json: mapped=", log);
            // The broken file logs an error, and the files after it still import.
            Assert.Contains("[Error: Obeliskial Content Compat] [CardImporter] A_Broken_Cards.json:", log);
        }

        [Fact]
        public void AppliesDeferredLinksAndCountsUnknownTargetsAsFailed()
        {
            CardDataNew pool = ScriptableObject.CreateInstance<CardDataNew>();
            pool.id = "lnk_pool";
            pool.cardClass = CardClass.Healer;
            int failed = TestHost.Read("failed");

            // lnk_base names lnk_rare before that card is read, so the link can only resolve once
            // the whole file is in.
            TestHost.Start(("Links_Cards.json", @"[
                { 'ID': 'lnk_base', 'CardName': 'Base', 'UpgradesToRare': 'LNK_RARE', 'AddCardList': ['lnk_rare', 'all healer', 'lnk_missing'] },
                { 'ID': 'lnk_rare', 'CardName': 'Rare', 'CardClass': 'Mage' },
                { 'ID': 'lnk_heal', 'CardName': 'Heal', 'CardClass': 'Healer' },
                { 'ID': 'lnk_orphan', 'CardName': 'Orphan', 'UpgradesToRare': 'lnk_nowhere' }]"));

            CardDataNew card = LiveCard("lnk_base"), rare = LiveCard("lnk_rare");
            Assert.Same(rare, card.upgrade.upgradesToRare);
            // 'all healer' expands to every loaded Healer card, including pool made before Start,
            // and lnk_missing is dropped.
            Assert.Equal(new[] { rare, pool, LiveCard("lnk_heal") }, card.cardManagement.addCardList);
            Assert.Null(LiveCard("lnk_orphan").upgrade.upgradesToRare);
            // lnk_missing and lnk_nowhere each count one failure.
            Assert.Equal(failed + 2, TestHost.Read("failed"));
            // The static queues are emptied once applied, so nothing carries into the next run.
            Assert.Empty(CardImporter.PendingRareLinks);
            Assert.Empty(CardImporter.PendingAddCardLists);
        }

        [Fact]
        public void LoadedClipsFillTheSoundSlotsAndMissingOnesCountAsUnresolved()
        {
            AudioClip swing = new AudioClip { name = "snd_swing" }, female = new AudioClip { name = "snd_female" };
            int unresolved = TestHost.Read("unresolved");

            TestHost.Start(("Sounds_Cards.json", @"[
                { 'ID': 'snd_hit', 'CardName': 'Hit', 'Sound': 'SND_SWING', 'SoundPreActionFemale': 'snd_female' },
                { 'ID': 'snd_mute', 'CardName': 'Mute', 'Sound': 'snd_nowhere' }]"));

            SoundData hit = LiveCard("snd_hit").sounds;
            // One Sound name, matched regardless of case, fills four slots, while the female
            // pre-action slot has its own key.
            Assert.Equal(new[] { swing, swing, swing, swing, female },
                new[] { hit.sound, hit.soundHitRework, hit.soundPreAction, hit.soundReleaseRework, hit.soundPreActionFemale });
            Assert.Null(LiveCard("snd_mute").sounds.sound);
            // The unfound snd_nowhere leaves the slot null and raises the unresolved counter by
            // one.
            Assert.Equal(unresolved + 1, TestHost.Read("unresolved"));
        }
    }
}
