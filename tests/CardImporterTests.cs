/*
 * Exercises CardImporter.Import on JSON card objects. It covers both building a fresh CardDataNew
 * and rewriting one that is passed in, and checks which fields each key fills, which defaults
 * apply and which old values survive a rewrite. Every test depends on the static
 * CardImporter.GetAuraCurse hook set in the constructor, which knows only the aura named bleed.
 * xUnit builds a new instance for each test, so the hook is set again before each one. The failure
 * counter read through TestHost is shared, so the last test compares a before and an after value
 * instead of an absolute one.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cards;
using Cards.Data;
using Cards.Data.Effects;
using Enums;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace ObeliskialContentCompat.Tests
{
    public class CardImporterTests
    {
        /// <summary>
        /// The only aura the resolver can return, so the tests compare effect auras to this exact
        /// instance.
        /// </summary>
        readonly AuraCurseData bleed = ScriptableObject.CreateInstance<AuraCurseData>();

        public CardImporterTests()
        {
            bleed.name = "bleed";
            // Static hook used by every import: any other name resolves to null, which the
            // importer skips and counts as failed.
            CardImporter.GetAuraCurse = name => name == "bleed" ? bleed : null;
        }

        [Fact]
        public void ImportsNewCardAndRewritesExistingOne()
        {
            // Keys carry a slot number: RelatedCard2 fills the list with no slot 1 present, and
            // DamageSpecialValue1 takes its type, aura and modifier from SpecialValue1,
            // SpecialAuraCurseName1 and DamageSpecialValueModifier1.
            CardDataNew card = CardImporter.Import(JObject.Parse(@"{
                'ID': 'imp_slash', 'CardName': 'Slash', 'EnergyCost': 2, 'CardClass': 'Warrior',
                'CardTypeAux': ['Skill'], 'Vanish': true, 'Fluff': 'sharp', 'RelatedCard2': 'imp_cut',
                'TargetSide': 'Enemy', 'UpgradesTo1': 'imp_slasha',
                'Damage': 5, 'DamageType': 'Slashing', 'DamageSpecialValue1': true,
                'SpecialValue1': 'AuraCurseTarget', 'SpecialAuraCurseName1': 'bleed', 'DamageSpecialValueModifier1': 2,
                'Aura': 'bleed', 'AuraCharges': 3, 'AuraSelf': 'bleed', 'Heal': 4 }"));

            // ID fills both id and internalId, and CardName fills both the object name and
            // cardName.
            Assert.Equal(("imp_slash", "imp_slash", "Slash", "Slash"), (card.id, card.internalId, card.name, card.cardName));
            // playable is true though the JSON omits it, and a true Vanish key becomes the
            // matching CustomFlags bit.
            Assert.Equal((2, true, CardClass.Warrior, CustomFlags.Vanish), (card.energyCost, card.playable, card.cardClass, card.customFlags));
            Assert.Equal(new[] { CardType.Skill }, card.cardTypeAux);
            Assert.Equal(("sharp", true), (card.description.fluff, card.description.showInTome));
            Assert.Equal(new[] { "imp_cut" }, card.description.relatedCards);
            Assert.Equal(CardTargetSide.Enemy, card.targetData.targetSide);
            Assert.Equal("imp_slasha", card.upgrade.upgradesTo1);
            // Absent keys get defaults: showInTome true above, a repeat count of 1, and a created
            // hero-class list in place of the null the card starts with.
            Assert.Equal(1, card.repeatCast.effectRepeat);
            Assert.NotNull(card.cardManagement.AddCardListBasedOnHeroClass);
            // One Damage key gives one effect, whose target defaults to Hero.
            DamageEffectData hit = Assert.Single(card.damage);
            Assert.Equal((5, DamageType.Slashing, DamageTarget.Hero), (hit.Damage, hit.DamageType, hit.DamageTarget));
            Assert.Equal((bleed, CardSpecialValueType.AuraCurseTarget, 2f, false),
                (hit.SpecialValue.AuraCurse, hit.SpecialValue.ValueType, hit.SpecialValue.Modifier, hit.SpecialValue.Global));
            // AuraSelf adds a second entry with the Self target that reuses the AuraCharges count
            // of 3.
            Assert.Equal(new[] { (bleed, 3, AuraTarget.Everyone), (bleed, 3, AuraTarget.Self) },
                card.auras.auras.Select(a => (a.Aura, a.Charges, a.Target)));
            HealEffectData heal = Assert.Single(card.heal.healEffects);
            Assert.Equal((4, HealType.Flat, HealTarget.Hero), (heal.Heal, heal.HealType, heal.HealTarget));

            CardDataNew existing = ScriptableObject.CreateInstance<CardDataNew>();
            existing.name = existing.cardName = existing.id = "imp_old";
            existing.description.description = "Deal 1.";
            existing.description.descriptionArgs = new[] { "1" };
            existing.description.keyNotes.Add("block");
            List<string> keyNotes = existing.description.keyNotes;

            // Passing a card in rewrites that card and returns the same object.
            CardDataNew rewritten = CardImporter.Import(JObject.Parse("{ 'ID': 'imp_new', 'CardName': 'New', 'Fluff': 'fresh' }"), existing);

            Assert.Same(existing, rewritten);
            // An existing card keeps its identity: the ID imp_new and CardName New are not
            // written.
            Assert.Equal(("imp_old", "imp_old", "imp_old"), (existing.id, existing.name, existing.cardName));
            // Absent description text and args are cleared, and keyNotes is emptied in place, so a
            // holder of the old list reference sees it empty.
            Assert.Equal(("", "fresh"), (existing.description.description, existing.description.fluff));
            Assert.Empty(existing.description.descriptionArgs);
            Assert.Same(keyNotes, existing.description.keyNotes);
            Assert.Empty(keyNotes);

            // Fractions are read with a dot, whatever the machine's culture.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma, so a parse bound to the current culture would
            // misread 1.5 and 2.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                card = CardImporter.Import(JObject.Parse("{ 'ID': 'imp_de', 'CardName': 'De', 'SelfKillHiddenSeconds': 1.5, 'FluffPercent': '2.5' }"));
            }
            finally
            {
                // Restored in finally so a failing import cannot leave the culture changed for
                // later tests.
                CultureInfo.CurrentCulture = culture;
            }
            // Float fields accept both a JSON number and a JSON string.
            Assert.Equal((1.5f, 2.5f), (card.selfKillHiddenSeconds, card.description.fluffPercent));
        }

        [Fact]
        public void ExistingCardResetsNumbersAndFlagsButKeepsAbsentStringsAndHeals()
        {
            // Sets values the JSON leaves out, to show which ones a rewrite resets and which it
            // keeps.
            CardDataNew card = ScriptableObject.CreateInstance<CardDataNew>();
            card.id = "imp_keep";
            card.sku = "dlc";
            card.energyCost = 3;
            card.cardRarity = CardRarity.Rare;
            card.cardType = CardType.Attack;
            card.customFlags = CustomFlags.Innate;
            HealEffectData oldHeal = new HealEffectData { Heal = 7 };
            card.heal.healEffects = new List<HealEffectData> { oldHeal };

            CardImporter.Import(JObject.Parse("{ 'ID': 'imp_keep', 'CardRarity': 'None', 'CardType': 'None', 'Starter': true }"), card);

            // The absent sku stays, while the absent energyCost returns to 0 and playable returns
            // to true.
            Assert.Equal(("dlc", 0, true), (card.sku, card.energyCost, card.playable));
            // "None" is skipped for an enum without that member and written for one that has it.
            Assert.Equal((CardRarity.Rare, CardType.None), (card.cardRarity, card.cardType));
            // Flags are replaced, not merged: Innate is cleared and only Starter remains.
            Assert.Equal(CustomFlags.Starter, card.customFlags);
            // With no Heal key, the old heal list and its entry are left untouched.
            Assert.Same(oldHeal, Assert.Single(card.heal.healEffects));
        }

        [Fact]
        public void SpecialValuePrefersGlobalThenSlotAndNeedsData()
        {
            // Damage sets both the global flag and the slot 1 flag. Damage2 uses slot 2, whose
            // modifier comes from the SpecialValueModifier2 key.
            CardDataNew card = CardImporter.Import(JObject.Parse(@"{
                'ID': 'imp_sv', 'CardName': 'Special',
                'Damage': 1, 'DamageSpecialValueGlobal': true, 'DamageSpecialValue1': true,
                'SpecialValueGlobal': 'CardsHand', 'SpecialValueModifierGlobal': 1.5,
                'Damage2': 2, 'Damage2SpecialValue2': true,
                'SpecialValue2': 'AuraCurseTarget', 'SpecialAuraCurseName2': 'bleed', 'SpecialValueModifier2': 3,
                'Aura': 'bleed', 'AuraChargesSpecialValue1': true }"));

            SpecialValueData global = card.damage[0].SpecialValue, slot2 = card.damage[1].SpecialValue;
            // The global flag wins over slot 1: CardsHand with no aura, a modifier of 1.5 and
            // Global true.
            Assert.Equal((CardSpecialValueType.CardsHand, null, 1.5f, true),
                (global.ValueType, global.AuraCurse, global.Modifier, global.Global));
            Assert.Equal((CardSpecialValueType.AuraCurseTarget, bleed, 3f, false),
                (slot2.ValueType, slot2.AuraCurse, slot2.Modifier, slot2.Global));
            // A flag with no type, aura or modifier behind it builds nothing.
            Assert.Null(Assert.Single(card.auras.auras).SpecialValue);
        }

        [Fact]
        public void UnknownNamesAreSkippedAndCountedAsFailed()
        {
            // Read first, since the counter is shared and earlier imports may already have raised
            // it.
            int failed = TestHost.Read("failed");

            CardDataNew card = CardImporter.Import(JObject.Parse(
                "{ 'ID': 'imp_bad', 'CardName': 'Bad', 'CardClass': 'Bogus', 'Aura': 'nosuch', 'Aura2': 'bleed' }"));

            // An unknown enum name leaves the field at its default.
            Assert.Equal(default(CardClass), card.cardClass);
            Assert.Equal(bleed, Assert.Single(card.auras.auras).Aura);
            // One failure for the Bogus class and one for the nosuch aura, while Aura2 still
            // imports.
            Assert.Equal(failed + 2, TestHost.Read("failed"));
        }
    }
}
