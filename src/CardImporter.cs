/*
 * Maps one card's JSON object onto a game CardDataNew through reflection, either creating a new
 * ScriptableObject or updating one that is passed in. Import reads each key with the lenient
 * Str/Int/Flt/Bool/Arr readers and writes scalars and enums through SetRaw, which silently skips
 * missing fields and mismatched types. It fills the nested data objects already present on the
 * card and rebuilds effect lists through the Build* methods. Rare-upgrade and add-card-list
 * references between cards are queued in two static dictionaries, so ApplyPendingLinks has to run
 * after every file is imported. Aura/curse, item, sprite and audio lookups go through the static
 * delegate fields, and the static counters accumulate across calls until Report logs them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BepInEx.Logging;
using Cards;
using Cards.Data;
using Cards.Data.Effects;
using Enums;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace ObeliskialContentCompat
{
    // Imports Obeliskial Content *_Cards.json card data into live in-game CardDataNew
    // objects, field by field. Obeliskial Content enum/value strings are already
    // PascalCase and match the game's enums 1:1, so value mapping needs no
    // translation table.
    internal static class CardImporter
    {
        /// <summary>
        /// Optional sink for Report; every use goes through ?. so a null logger just suppresses
        /// output.
        /// </summary>
        internal static ManualLogSource Log;

        // Wired from Plugin at init:
        //   name + type -> live in-game asset (items, summoned units).
        internal static Func<string, Type, object> FindReference;
        //   name -> live AuraCurseData
        internal static Func<string, AuraCurseData> GetAuraCurse;
        //   sprite basename -> sprite
        internal static Func<string, Sprite> GetSprite;

        // Obeliskial audio catalog (see AudioCatalog.cs); returns null when a clip
        // is not available.
        internal static Func<string, AudioClip> GetAudio;

        /// <summary>
        /// Instance fields of any visibility; FindField pairs this with a walk up the base types to
        /// reach private fields that base classes declare.
        /// </summary>
        const BindingFlags BF = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        /// <summary>
        /// Running totals shared by every import and never reset here: mapped counts each field
        /// write that SetRaw actually performs, and failed counts enum parse errors, unresolved
        /// auras/curses and link targets, and exceptions caught by Safe.
        /// </summary>
        static int mapped, failed;
        /// <summary>
        /// soundsTotal counts cards that name a hit sound, and soundsMissing counts those whose
        /// name GetAudio could not resolve.
        /// </summary>
        static int soundsTotal, soundsMissing;

        // -------------------------------------------------------------- entry

        // UpgradesToRare links by card id, applied after import.
        internal static readonly Dictionary<string, string> PendingRareLinks =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        // GenericCardList adds (AddCardList: id or "all klass") by card id, applied
        // after the catalog resolves (the lists are catalog cards themselves).
        internal static readonly Dictionary<string, string[]> PendingAddCardLists =
            new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Fills the card in a fixed order: identity fields (new cards only), flat fields, nested
        /// data blocks, effect lists, summon/pet data, then sounds. Absent string keys leave the
        /// field untouched because SetS skips null, but absent int, float and bool keys still write
        /// their default (0, false or the default given). On an existing card this overwrites those
        /// fields. The returned card is not complete until ApplyPendingLinks has resolved the
        /// queued links.
        /// </summary>
        internal static CardDataNew Import(JObject json, CardDataNew existing = null)
        {
            // With no existing card a fresh instance is created, and its nested data objects are
            // whatever CardDataNew itself initialises; GetNested below never creates them.
            CardDataNew card = existing ?? ScriptableObject.CreateInstance<CardDataNew>();
            string id = Str(json, "ID");
            // Existing cards keep their identity and skip several legacy-only builders further
            // down, so one JSON file can patch a compiled card without rebuilding everything.
            bool isExisting = existing != null;
            if (!isExisting)
            {
                card.name = Str(json, "CardName");
                // Both the id and the internal id take the JSON ID; ApplyPendingLinks and FindCard
                // later match cards on this id field.
                SetS(card, "id", id);
                SetS(card, "internalId", id);
                SetS(card, "cardName", Str(json, "CardName"));
            }
            // Fields without an inspector default start null; existing cards
            // already carry their values for everything left unset here.
            SetS(card, "baseCard", Str(json, "BaseCard"));
            // Integer keys are parsed from the token text, so a JSON "3" or 3 both give 3, while
            // 2.5 fails to parse and writes 0.
            SetS(card, "sku", Str(json, "Sku"));
            SetI(card, "maxInDeck", Int(json, "MaxInDeck"));
            SetI(card, "energyCost", Int(json, "EnergyCost"));
            SetI(card, "grantStanza", Int(json, "GrantStanza"));
            SetI(card, "damageEnergyBonus", Int(json, "DamageEnergyBonus"));
            SetI(card, "pushTarget", Int(json, "PushTarget"));
            SetI(card, "pullTarget", Int(json, "PullTarget"));
            SetI(card, "acEnergyBonusQuantity", Int(json, "AcEnergyBonusQuantity"));
            SetI(card, "acEnergyBonus2Quantity", Int(json, "AcEnergyBonus2Quantity"));
            SetF(card, "selfKillHiddenSeconds", Flt(json, "SelfKillHiddenSeconds"));
            // Playable is the only card-level flag defaulting to true, so a JSON file that omits
            // it yields a playable card.
            SetB(card, "playable", Bool(json, "Playable", true));
            SetB(card, "autoplayDraw", Bool(json, "AutoplayDraw"));
            SetB(card, "autoplayEndTurn", Bool(json, "AutoplayEndTurn"));
            SetB(card, "ignoreStealth", Bool(json, "IgnoreStealth"));
            // Unlike the other string fields, this one is always written: an absent key becomes an
            // empty string, and any value is lowercased first.
            SetS(card, "effectRequired", (Str(json, "EffectRequired") ?? "").ToLowerInvariant());

            // SetEnum parses case-insensitively and skips empty strings, and it skips "None" when
            // the enum has no such member, so those cases keep the field's current value.
            SetEnum(card, "cardRarity", Str(json, "CardRarity"));
            SetEnum(card, "cardType", Str(json, "CardType"));
            SetEnum(card, "cardClass", Str(json, "CardClass"));
            SetEnumArray(card, "cardTypeAux", Arr(json, "CardTypeAux"));
            SetEnum(card, "specialCardEnum", Str(json, "SpecialCardEnum"));
            // Rebuilt from eight booleans on every import, so a flag absent from the JSON is
            // cleared even on an existing card.
            SetCustomFlags(card, json);
            // AcEnergyBonus names are resolved as aura/curse data through GetAuraCurse; an
            // unresolved name leaves the field as it was.
            SetRef(card, "acEnergyBonus", Str(json, "AcEnergyBonus"));
            SetRef(card, "acEnergyBonus2", Str(json, "AcEnergyBonus2"));
            // With no FindReference delegate the ?. yields null and SetRaw writes nothing; an
            // exception thrown by the lookup is caught by Safe and counted as failed.
            Safe(() => SetRaw(card, "item", FindReference?.Invoke(Str(json, "Item"), typeof(ItemData))));
            Safe(() => SetRaw(card, "itemEnchantment",
                FindReference?.Invoke(Str(json, "ItemEnchantment"), typeof(ItemData))));

            // ------------------------------------------------ nested blocks
            DescriptionData desc = GetNested<DescriptionData>(card, "description");
            // Null when the card has no such field or it holds no DescriptionData object, in which
            // case every description key is ignored.
            if (desc != null)
            {
                if (isExisting)
                {
                    // The JSON is the new description source: wipe any compiled
                    // description data before the JSON fields land.
                    ClearStaleDescription(desc);
                }
                // Clearing happens first, so these JSON fields overwrite the blanks rather than
                // the reverse.
                SetS(desc, "fluff", Str(json, "Fluff"));
                SetF(desc, "fluffPercent", Flt(json, "FluffPercent"));
                SetB(desc, "flipSprite", Bool(json, "FlipSprite"));
                SetB(desc, "showInTome", Bool(json, "ShowInTome", true));
                SetS(desc, "descriptionId", Str(json, "DescriptionID"));
                // Up to three related card ids; null and empty entries are dropped, and if none
                // remain the existing list is kept.
                SetStringList(desc, "relatedCards",
                    new[] { Str(json, "RelatedCard"), Str(json, "RelatedCard2"), Str(json, "RelatedCard3") });
                // The sprite is only replaced when a name resolves; an unknown name keeps the
                // current sprite instead of nulling it.
                Sprite spr = GetSprite != null ? GetSprite(Str(json, "Sprite")) : null;
                if (spr != null)
                    SetRaw(desc, "sprite", spr);
            }

            CardTargetData target = GetNested<CardTargetData>(card, "targetData");
            if (target != null)
            {
                SetEnum(target, "targetSide", Str(json, "TargetSide"));
                SetEnum(target, "targetType", Str(json, "TargetType"));
                SetEnum(target, "targetPosition", Str(json, "TargetPosition"));
            }

            UpgradeData upgrade = GetNested<UpgradeData>(card, "upgrade");
            if (upgrade != null)
            {
                // Upgrade targets are stored as id strings here; only the rare upgrade needs the
                // live card object and is therefore deferred.
                SetS(upgrade, "upgradesTo1", Str(json, "UpgradesTo1"));
                SetS(upgrade, "upgradesTo2", Str(json, "UpgradesTo2"));
                SetS(upgrade, "upgradedFrom", Str(json, "UpgradedFrom"));
                SetEnum(upgrade, "cardUpgraded", Str(json, "CardUpgraded"));
                string rare = Str(json, "UpgradesToRare");
                // Queued under this card's JSON ID, and a later import with the same ID replaces
                // the entry; existing cards queue links too.
                if (!string.IsNullOrEmpty(rare)) PendingRareLinks[id] = rare;
            }

            RepeatCastData repeat = GetNested<RepeatCastData>(card, "repeatCast");
            if (repeat != null)
            {
                // EffectRepeat defaults to 1 so an absent key means the effect runs once rather
                // than zero times.
                SetI(repeat, "effectRepeat", Int(json, "EffectRepeat", 1));
                SetF(repeat, "effectRepeatDelay", Flt(json, "EffectRepeatDelay"));
                SetI(repeat, "effectRepeatEnergyBonus", Int(json, "EffectRepeatEnergyBonus"));
                SetI(repeat, "effectRepeatMaxBonus", Int(json, "EffectRepeatMaxBonus"));
                SetI(repeat, "effectRepeatModificator", Int(json, "EffectRepeatModificator"));
                SetEnum(repeat, "effectRepeatTarget", Str(json, "EffectRepeatTarget"));
            }

            CardManagementData mgmt = GetNested<CardManagementData>(card, "cardManagement");
            if (mgmt != null)
            {
                SetI(mgmt, "drawCard", Int(json, "DrawCard"));
                // The draw special value comes from the global special-value keys when
                // DrawCardSpecialValueGlobal is true, and it is built only for new cards.
                if (!isExisting) Safe(() => SetRaw(mgmt, "drawCardSpecialValue",
                    LegacySpecialValue(json, "DrawCardSpecialValueGlobal", true)));
                SetI(mgmt, "discardCard", Int(json, "DiscardCard"));
                SetEnum(mgmt, "discardCardType", Str(json, "DiscardCardType"));
                SetEnumArray(mgmt, "discardCardTypeAux", Arr(json, "DiscardCardTypeAux"));
                SetB(mgmt, "discardCardAutomatic", Bool(json, "DiscardCardAutomatic"));
                SetEnum(mgmt, "discardCardPlace", Str(json, "DiscardCardPlace"));
                SetI(mgmt, "addCard", Int(json, "AddCard"));
                SetS(mgmt, "addCardId", Str(json, "AddCardId"));
                SetEnum(mgmt, "addCardType", Str(json, "AddCardType"));
                SetB(mgmt, "addCardOnlyCheckAuxTypes", Bool(json, "AddCardOnlyCheckAuxTypes"));
                SetEnumArray(mgmt, "addCardTypeAux", Arr(json, "AddCardTypeAux"));
                SetI(mgmt, "addCardChoose", Int(json, "AddCardChoose"));
                SetEnum(mgmt, "addCardFrom", Str(json, "AddCardFrom"));
                SetEnum(mgmt, "addCardPlace", Str(json, "AddCardPlace"));
                SetI(mgmt, "addCardReducedCost", Int(json, "AddCardReducedCost"));
                SetB(mgmt, "addCardCostTurn", Bool(json, "AddCardCostTurn"));
                SetB(mgmt, "addCardVanish", Bool(json, "AddCardVanish"));
                SetI(mgmt, "lookCards", Int(json, "LookCards"));
                SetI(mgmt, "lookCardsDiscardUpTo", Int(json, "LookCardsDiscardUpTo"));
                SetI(mgmt, "lookCardsVanishUpTo", Int(json, "LookCardsVanishUpTo"));
                // AddCardList entries may name cards from files not yet loaded, so the real array
                // is always filled later by ApplyPendingLinks.
                string[] addLists = Arr(json, "AddCardList");
                if (addLists == null || addLists.Length == 0)
                {
                    // An empty array rather than null, so the field holds an empty list when the
                    // JSON names no cards.
                    SetRaw(mgmt, "addCardList", new CardDataNew[0]);
                }
                else
                {
                    // Catalog cards (pool or "all klass" cards) are assigned after
                    // the catalog resolves.
                    if (!isExisting) PendingAddCardLists[id] = addLists;
                    // Both branches leave an empty array; only new cards queue their entries for
                    // resolution.
                    SetRaw(mgmt, "addCardList", new CardDataNew[0]);
                }
                // These two lists are created empty only when currently null; an existing list is
                // left untouched.
                EnsureEmptyListField(mgmt, "AddCardListBasedOnHeroClass");
                EnsureEmptyListField(mgmt, "AddCardTypeBasedOnHeroClass");
            }

            InGameEffectsData fx = GetNested<InGameEffectsData>(card, "inGameEffects");
            if (fx != null)
            {
                // Visual-effect names are stored as plain strings and are not resolved here.
                SetS(fx, "effectCaster", Str(json, "EffectCaster"));
                SetS(fx, "effectTarget", Str(json, "EffectTarget"));
                SetB(fx, "effectCasterRepeat", Bool(json, "EffectCasterRepeat"));
                SetF(fx, "effectPostCastDelay", Flt(json, "EffectPostCastDelay"));
                SetF(fx, "effectPostTargetDelay", Flt(json, "EffectPostTargetDelay"));
                SetS(fx, "effectPreAction", Str(json, "EffectPreAction"));
                SetS(fx, "effectTrail", Str(json, "EffectTrail"));
                SetF(fx, "effectTrailSpeed", Flt(json, "EffectTrailSpeed"));
                SetB(fx, "effectTrailRepeat", Bool(json, "EffectTrailRepeat"));
                SetEnum(fx, "effectTrailAngle", Str(json, "EffectTrailAngle"));
                SetB(fx, "effectCastCenter", Bool(json, "EffectCastCenter"));
                SetI(fx, "goldGainQuantity", Int(json, "GoldGainQuantity"));
                SetI(fx, "shardsGainQuantity", Int(json, "ShardsGainQuantity"));
            }

            // Damage, auras, curses, heal and self health loss run for every card, with the bool
            // telling heal and health loss whether to build their special values.
            BuildDamage(card, json);
            BuildAuras(card, json);
            BuildCurses(card, json);
            BuildHeal(card, json, !isExisting);
            BuildSelfHealthLoss(card, json, !isExisting);
            // Dispels, energy recharge, summon auras and the card-wide special value are built
            // only for new cards, so an existing card keeps its compiled values for these.
            if (!isExisting)
            {
                BuildAuraCurseDispels(card, json);
                BuildEnergyRecharges(card, json);
                BuildSummonAuras(card, json);
                BuildCardSpecialValue(card, json);
            }

            GetNested<EchoData>(card, "echoData");

            // Only the unit count and unit reference are set here; summon auras were already
            // written into the same object by BuildSummonAuras.
            SummonData summon = GetNested<SummonData>(card, "summon");
            if (summon != null)
            {
                // Resolved as an NPCData asset through FindReference; a null lookup result leaves
                // the current unit in place.
                SetI(summon, "summonUnitNum", Int(json, "SummonUnitNum"));
                Safe(() => SetRaw(summon, "summonUnit", FindReference?.Invoke(Str(json, "SummonUnit"), typeof(NPCData))));
            }

            PetData pet = GetNested<PetData>(card, "petData");
            if (pet != null)
            {
                // All five pet flags are written every time, so absent keys reset them to false.
                SetB(pet, "isPetAttack", Bool(json, "IsPetAttack"));
                SetB(pet, "isPetCast", Bool(json, "IsPetCast"));
                SetB(pet, "killPet", Bool(json, "KillPet"));
                SetB(pet, "petFront", Bool(json, "PetFront"));
                SetB(pet, "petInvert", Bool(json, "PetInvert"));
            }

            // BuildSounds returns a new SoundData, so a card's previous sound object is replaced
            // rather than edited.
            Safe(() => SetRaw(card, "sounds", BuildSounds(json)));
            return card;
        }

        // Applied once after all files are in, since a link may point into a later file; then
        // both tables are cleared. A target that resolves to no live card is skipped as failed.
        internal static void ApplyPendingLinks()
        {
            // Takes one snapshot of every loaded CardDataNew, including imported and compiled
            // cards, and reuses it for all lookups below.
            CardDataNew[] live = Resources.FindObjectsOfTypeAll<CardDataNew>();
            foreach (KeyValuePair<string, string> link in PendingRareLinks)
            {
                // An id that matches no live card counts as failed, and that source card's rare
                // link is dropped.
                CardDataNew rare = FindCard(live, link.Value);
                if (rare == null) { failed++; continue; }
                // Replaces the upgrade object's upgradesToRare with the live card; the source card
                // is found by the dictionary key, the importing card's ID.
                SetRaw(GetNested<UpgradeData>(FindCard(live, link.Key), "upgrade"), "upgradesToRare", rare);
            }
            // Each queued card gets one array built from all of its entries, in JSON order.
            foreach (KeyValuePair<string, string[]> adds in PendingAddCardLists)
            {
                List<CardDataNew> list = new List<CardDataNew>();
                foreach (string entry in adds.Value)
                {
                    // "all X" stands for every live card of class X, anything else for a card id.
                    IEnumerable<CardDataNew> found = entry.StartsWith("all ", StringComparison.OrdinalIgnoreCase)
                        ? live.Where(c => FieldIs(c, "cardClass", entry.Substring(4)))
                        : live.Where(c => FieldIs(c, "id", entry)).Take(1);
                    // Failure is counted per entry: an entry that adds no card increments failed,
                    // even if other entries matched.
                    int before = list.Count;
                    list.AddRange(found);
                    if (list.Count == before) failed++;
                }
                // Overwrites the empty placeholder array that Import wrote.
                SetRaw(GetNested<CardManagementData>(FindCard(live, adds.Key), "cardManagement"), "addCardList", list.ToArray());
            }
            // Clearing prevents a later call from re-resolving the same links against a new
            // snapshot.
            PendingRareLinks.Clear();
            PendingAddCardLists.Clear();
        }

        /// <summary>
        /// Returns the first card whose id field equals the text, ignoring case, or null when none
        /// matches.
        /// </summary>
        internal static CardDataNew FindCard(IEnumerable<CardDataNew> cards, string id)
        {
            // Cards whose id field is missing or null never match, because FieldIs rejects a null
            // value.
            return cards.FirstOrDefault(c => FieldIs(c, "id", id));
        }

        /// <summary>
        /// The counters are cumulative, so each label shows totals since load rather than since the
        /// previous report.
        /// </summary>
        internal static void Report(string label)
        {
            Log?.LogInfo($"[CardImporter] {label}: mapped={mapped} failed={failed} " +
                         $"sounds={soundsTotal} unresolved={soundsMissing}");
        }

        // ----------------------------------------------------------- effects

        static void BuildDamage(CardDataNew card, JObject j)
        {
            // Effect lists are built fresh as new EffectData objects.
            List<DamageEffectData> list = new List<DamageEffectData>();
            // Slot 1 looks up its special values through DamageSpecialValue1/2/Global with its own
            // modifier keys; slot 2 passes null modifier keys, so LegacySpecialValue falls back to
            // SpecialValueModifier1 or SpecialValueModifier2.
            AddDamage(list, j, "Damage", "DamageType", "DamageSpecialValue1", "DamageSpecialValue2",
                "DamageSpecialValueGlobal", "DamageSpecialValueModifier1", "DamageSpecialValueModifier2", "IgnoreBlock");
            AddDamage(list, j, "Damage2", "DamageType2", "Damage2SpecialValue1", "Damage2SpecialValue2",
                "Damage2SpecialValueGlobal", null, null, "IgnoreBlock2");
            // For example, Damage 6 with DamageSelf 2 gives two entries: 6 at Hero, then 2 at
            // Self.
            int dself = Int(j, "DamageSelf"), dsides = Int(j, "DamageSides");
            // Self and side damage reuse the first slot's DamageType and never carry a special
            // value; an unparsable type falls back to the enum's zero value.
            if (dself != 0) list.Add(new DamageEffectData { Damage = dself,
                DamageType = ParseEnum<DamageType>(Str(j, "DamageType")) ?? 0, DamageTarget = DamageTarget.Self });
            if (dsides != 0) list.Add(new DamageEffectData { Damage = dsides,
                DamageType = ParseEnum<DamageType>(Str(j, "DamageType")) ?? 0, DamageTarget = DamageTarget.Sides });
            // The list is always written, even when empty, so an existing card's damage entries
            // are replaced on every import.
            SetRaw(card, "damage", list);
        }

        /// <summary>
        /// Builds one Hero-targeted damage entry from a slot's keys, or nothing when the amount
        /// parses to 0.
        /// </summary>
        static void AddDamage(List<DamageEffectData> list, JObject j, string dmgKey, string typeKey,
            string sv1, string sv2, string svg, string mod1, string mod2, string ignoreKey)
        {
            int dmg = Int(j, dmgKey);
            if (dmg == 0) return;
            DamageEffectData dd = new DamageEffectData
            {
                Damage = dmg,
                DamageType = ParseEnum<DamageType>(Str(j, typeKey)) ?? 0,
                DamageTarget = DamageTarget.Hero,
                IgnoreBlock = Bool(j, ignoreKey)
            };
            // The aura/curse name keys are the shared SpecialAuraCurseName keys regardless of
            // slot, so both damage slots read the same names.
            SpecialValueData spec = BuildSpecialValue(j, sv1, sv2, svg, mod1, mod2, "SpecialAuraCurseName1", "SpecialAuraCurseName2", "SpecialAuraCurseNameGlobal");
            if (spec != null) dd.SpecialValue = spec;
            list.Add(dd);
        }

        // Obeliskial: SpecialValue 1/2 (+ Global flag) pick the modifier source,
        // SpecialValueModifier* supplies flat modifier magnitude (bonus targets).
        static SpecialValueData BuildSpecialValue(JObject j, string use1, string use2, string useGlob,
            string mod1, string mod2, string ac1, string ac2, string acg)
        {
            // Only one source is used, checked in order global, slot 1, slot 2; the first flag set
            // to true wins, even if the special value it yields turns out empty.
            if (!string.IsNullOrEmpty(useGlob) && Bool(j, useGlob))
                return LegacySpecialValue(j, useGlob, true);
            // Slot numbers choose the default key names; the modifier and aura/curse keys given
            // here override them.
            if (!string.IsNullOrEmpty(use1) && Bool(j, use1))
                return LegacySpecialValue(j, use1, false, 1, modifierKey: mod1, acKey: ac1);
            if (!string.IsNullOrEmpty(use2) && Bool(j, use2))
                return LegacySpecialValue(j, use2, false, 2, modifierKey: mod2, acKey: ac2);
            return null;
        }

        /// <summary>
        /// For example, slot 2 with no overrides reads SpecialValue2, SpecialAuraCurseName2 and
        /// SpecialValueModifier2, while global reads the Global variants.
        /// </summary>
        static SpecialValueData LegacySpecialValue(JObject j, string useKey, bool global,
            int slot = 1, string modifierKey = null, string acKey = null)
        {
            // The flag key is checked here again, so callers may pass any flag key without testing
            // it first.
            if (string.IsNullOrEmpty(useKey) || !Bool(j, useKey)) return null;
            string svKey = global ? "SpecialValueGlobal" : "SpecialValue" + slot;
            string acKeyResolved = acKey ?? (global ? "SpecialAuraCurseNameGlobal" : "SpecialAuraCurseName" + slot);
            string modKey = modifierKey ?? (global ? "SpecialValueModifierGlobal"
                                                   : "SpecialValueModifier" + slot);
            string sv = Str(j, svKey);
            string acName = Str(j, acKeyResolved);
            float mod = Flt(j, modKey);
            // An unparsable or absent special-value name becomes None; an unparsable one is also
            // counted as failed by ParseEnumAny.
            CardSpecialValueType type = ParseEnum<CardSpecialValueType>(sv) ?? CardSpecialValueType.None;
            AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(acName) : null;
            // Only materialize an object when there is real data for it.
            if (type == CardSpecialValueType.None && ac == null && mod == 0f) return null;
            // The operation is always Addition, with the modifier taken as a flat amount.
            return new SpecialValueData(ac, type, mod, SpecialValueData.OperationType.Addition, global);
        }

        /// <summary>
        /// Unlike curses, the aura list lives on the nested auras object, and nothing is written
        /// when that object is absent.
        /// </summary>
        static void BuildAuras(CardDataNew card, JObject j)
        {
            AuraData auraData = GetNested<AuraData>(card, "auras");
            if (auraData == null) return;
            List<AuraEffectData> list = new List<AuraEffectData>();
            // The three Everyone slots look up special values; the Self slots reuse the same
            // charges keys and never carry one.
            AddAura(list, j, "Aura", "AuraCharges", "AuraChargesSpecialValue1", "AuraChargesSpecialValue2", "AuraChargesSpecialValueGlobal", AuraTarget.Everyone);
            AddAura(list, j, "Aura2", "AuraCharges2", "AuraCharges2SpecialValue1", "AuraCharges2SpecialValue2", "AuraCharges2SpecialValueGlobal", AuraTarget.Everyone);
            AddAura(list, j, "Aura3", "AuraCharges3", "AuraCharges3SpecialValue1", "AuraCharges3SpecialValue2", "AuraCharges3SpecialValueGlobal", AuraTarget.Everyone);
            // For example, Aura "A" with AuraSelf "B" and AuraCharges 3 produces two entries, A on
            // everyone and B on self, each with 3 charges.
            AddAura(list, j, "AuraSelf", "AuraCharges", null, null, null, AuraTarget.Self);
            AddAura(list, j, "AuraSelf2", "AuraCharges2", null, null, null, AuraTarget.Self);
            AddAura(list, j, "AuraSelf3", "AuraCharges3", null, null, null, AuraTarget.Self);
            SetRaw(auraData, "auras", list);
        }

        static void AddAura(List<AuraEffectData> list, JObject j, string auraKey, string chargesKey,
            string sv1, string sv2, string svg, AuraTarget target)
        {
            string name = Str(j, auraKey);
            if (string.IsNullOrEmpty(name)) return;
            AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(name) : null;
            // An aura name that GetAuraCurse cannot resolve, or any name when that delegate is
            // null, counts as failed and adds no entry.
            if (ac == null) { failed++; return; }
            AuraEffectData aeff = new AuraEffectData { Aura = ac, Charges = Int(j, chargesKey), Target = target };
            // A null first flag key marks a Self slot, which skips special-value lookup.
            if (sv1 != null)
            {
                SpecialValueData spec = BuildSpecialValue(j, sv1, sv2, svg, "SpecialValueModifier1", "SpecialValueModifier2",
                    "SpecialAuraCurseName1", "SpecialAuraCurseName2", "SpecialAuraCurseNameGlobal");
                if (spec != null) aeff.SpecialValue = spec;
            }
            list.Add(aeff);
        }

        /// <summary>
        /// The curse list is written straight to the card, and it is always written even when
        /// empty, so old curses are replaced.
        /// </summary>
        static void BuildCurses(CardDataNew card, JObject j)
        {
            List<CurseEffectData> list = new List<CurseEffectData>();
            AddCurse(list, j, "Curse", "CurseCharges", "CurseChargesSpecialValue1", "CurseChargesSpecialValue2", "CurseChargesSpecialValueGlobal", CurseTarget.Everyone);
            AddCurse(list, j, "Curse2", "CurseCharges2", "CurseCharges2SpecialValue1", "CurseCharges2SpecialValue2", "CurseCharges2SpecialValueGlobal", CurseTarget.Everyone);
            AddCurse(list, j, "Curse3", "CurseCharges3", "CurseCharges3SpecialValue1", "CurseCharges3SpecialValue2", "CurseCharges3SpecialValueGlobal", CurseTarget.Everyone);
            // Self curses share charge keys with the matching Everyone slots, just as self auras
            // do.
            AddCurse(list, j, "CurseSelf", "CurseCharges", null, null, null, CurseTarget.Self);
            AddCurse(list, j, "CurseSelf2", "CurseCharges2", null, null, null, CurseTarget.Self);
            AddCurse(list, j, "CurseSelf3", "CurseCharges3", null, null, null, CurseTarget.Self);
            SetRaw(card, "curses", list);
        }

        static void AddCurse(List<CurseEffectData> list, JObject j, string curseKey, string chargesKey,
            string sv1, string sv2, string svg, CurseTarget target)
        {
            string name = Str(j, curseKey);
            if (string.IsNullOrEmpty(name)) return;
            AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(name) : null;
            // An unresolved curse name counts as failed and adds no entry.
            if (ac == null) { failed++; return; }
            CurseEffectData ceff = new CurseEffectData { Curse = ac, Charges = Int(j, chargesKey), Target = target };
            if (sv1 != null)
            {
                SpecialValueData spec = BuildSpecialValue(j, sv1, sv2, svg, "SpecialValueModifier1", "SpecialValueModifier2",
                    "SpecialAuraCurseName1", "SpecialAuraCurseName2", "SpecialAuraCurseNameGlobal");
                if (spec != null) ceff.SpecialValue = spec;
            }
            list.Add(ceff);
        }

        /// <summary>
        /// Heal effects are flat amounts for hero, self and sides; for new cards a percentage heal
        /// based on damage done is added as well.
        /// </summary>
        static void BuildHeal(CardDataNew card, JObject j, bool newCard)
        {
            HealData hd = GetNested<HealData>(card, "heal");
            if (hd == null) return;
            int heal = Int(j, "Heal"), healSelf = Int(j, "HealSelf"), healSides = Int(j, "HealSides");
            // Special values exist only for new cards; on existing cards the entries built below
            // carry none.
            SpecialValueData sv = newCard ? LegacySpecialValue(j, "HealSpecialValue1", false) : null;
            SpecialValueData svSelf = newCard ? LegacySpecialValue(j, "HealSelfSpecialValue1", false) : null;
            List<HealEffectData> effects = new List<HealEffectData>();
            if (heal != 0)
            {
                HealEffectData he = new HealEffectData { Heal = heal, HealType = HealType.Flat, HealTarget = HealTarget.Hero };
                he.SpecialValue = sv;
                effects.Add(he);
            }
            if (healSelf != 0)
            {
                HealEffectData he = new HealEffectData { Heal = healSelf, HealType = HealType.Flat, HealTarget = HealTarget.Self };
                he.SpecialValue = svSelf;
                effects.Add(he);
            }
            if (healSides != 0)
            {
                HealEffectData he = new HealEffectData { Heal = healSides, HealType = HealType.Flat, HealTarget = HealTarget.Sides };
                // Side heals reuse the Hero special value (HealSpecialValue1); there is no
                // separate sides key.
                he.SpecialValue = sv;
                effects.Add(he);
            }
            if (newCard)
            {
                int healSelfPerDmgDone = Int(j, "HealSelfPerDamageDonePercent");
                // Only positive percentages add an entry, so 0 or a negative value is ignored.
                if (healSelfPerDmgDone > 0)
                    effects.Add(new HealEffectData { Heal = healSelfPerDmgDone, HealType = HealType.PerDamageDone, HealTarget = HealTarget.Self });
            }
            // An existing card keeps its previous heal effects when this JSON yields none, unlike
            // damage and curses, which are always replaced.
            if (effects.Count > 0)
                SetRaw(hd, "healEffects", effects);
            // Written every time, so an absent key sets the bonus to 0.
            SetI(hd, "healEnergyBonus", Int(j, "HealEnergyBonus"));
        }

        static void BuildSelfHealthLoss(CardDataNew card, JObject j, bool newCard)
        {
            // Nothing is written when there is neither a loss amount nor a special value, so the
            // current values stay.
            int loss = Int(j, "SelfHealthLoss");
            SpecialValueData sv = newCard
                ? (LegacySpecialValue(j, "SelfHealthLossSpecialValue1", false) ?? LegacySpecialValue(j, "SelfHealthLossSpecialGlobal", true))
                : null;
            if (loss == 0 && sv == null) return;
            SelfHealthLossData shl = GetNested<SelfHealthLossData>(card, "selfHealthLoss");
            if (shl == null) return;
            // The loss is written even when it is 0, as long as a special value exists.
            SetI(shl, "selfHealthLoss", loss);
            if (sv != null) SetRaw(shl, "specialValue", sv);
        }

        /// <summary>
        /// Runs only for new cards. The eight counts are always written, while the aura/curse lists
        /// are written only when at least one name resolves.
        /// </summary>
        static void BuildAuraCurseDispels(CardDataNew card, JObject j)
        {
            AuraCurseDispelData d = GetNested<AuraCurseDispelData>(card, "auraCurseDispels");
            if (d == null) return;
            SetI(d, "healCurses", Int(j, "HealCurses"));
            SetI(d, "dispelAuras", Int(j, "DispelAuras"));
            SetI(d, "transferCurses", Int(j, "TransferCurses"));
            SetI(d, "stealAuras", Int(j, "StealAuras"));
            SetI(d, "increaseAuras", Int(j, "IncreaseAuras"));
            SetI(d, "increaseCurses", Int(j, "IncreaseCurses"));
            SetI(d, "reduceAuras", Int(j, "ReduceAuras"));
            SetI(d, "reduceCurses", Int(j, "ReduceCurses"));
            List<AuraCurseData> heals = new List<AuraCurseData>();
            foreach (string k in new[] { "HealAuraCurseName", "HealAuraCurseName2", "HealAuraCurseName3", "HealAuraCurseName4" })
            {
                // Names that do not resolve are skipped without counting as failed.
                AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(Str(j, k)) : null;
                if (ac != null) heals.Add(ac);
            }
            if (heals.Count > 0) SetRaw(d, "healAuraCurses", heals);
            AuraCurseData healSelf = GetAuraCurse != null ? GetAuraCurse(Str(j, "HealAuraCurseSelf")) : null;
            if (healSelf != null) SetRaw(d, "healAuraCurseSelf", healSelf);
        }

        static void BuildEnergyRecharges(CardDataNew card, JObject j)
        {
            int recharge = Int(j, "EnergyRecharge");
            if (recharge == 0) return;
            // At most one recharge entry, always targeting self; a zero amount leaves the field
            // untouched.
            EnergyRechargeData er = new EnergyRechargeData { EnergyRecharge = recharge, Target = EnergyRechargeData.TargetType.Self };
            SpecialValueData sv = LegacySpecialValue(j, "EnergyRechargeSpecialValueGlobal", true);
            if (sv != null) er.EnergyRechargeSpecialValue = sv;
            // Replaces any existing list with this single entry.
            SetRaw(card, "energyRecharges", new List<EnergyRechargeData> { er });
        }

        static void BuildSummonAuras(CardDataNew card, JObject j)
        {
            SummonData sd = GetNested<SummonData>(card, "summon");
            if (sd == null) return;
            List<SummonAuraData> auras = new List<SummonAuraData>();
            // Each pair is an aura key with its charges key; unresolved or absent auras are
            // skipped without counting as failed.
            foreach (string[] pair in new[] { new[] { "SummonAura", "SummonAuraCharges" }, new[] { "SummonAura2", "SummonAuraCharges2" }, new[] { "SummonAura3", "SummonAuraCharges3" } })
            {
                AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(Str(j, pair[0])) : null;
                if (ac != null)
                    auras.Add(new SummonAuraData { Aura = ac, Charges = Int(j, pair[1]) });
            }
            // Written only when at least one summon aura resolves.
            if (auras.Count > 0) SetRaw(sd, "summonAuras", auras);
        }

        static void BuildCardSpecialValue(CardDataNew card, JObject j)
        {
            // Both paths read the same three global keys (SpecialValueGlobal,
            // SpecialAuraCurseNameGlobal, SpecialValueModifierGlobal), so the flag does not change
            // the result.
            SpecialValueData sv = LegacySpecialValue(j, "UseCardSpecialValueGlobal", true);
            if (sv == null)
            {
                string svName = Str(j, "SpecialValueGlobal");
                float mod = Flt(j, "SpecialValueModifierGlobal");
                CardSpecialValueType type = ParseEnum<CardSpecialValueType>(svName) ?? CardSpecialValueType.None;
                AuraCurseData ac = GetAuraCurse != null ? GetAuraCurse(Str(j, "SpecialAuraCurseNameGlobal")) : null;
                // The same rule as LegacySpecialValue: an object is created only when the type,
                // aura/curse or modifier carries data.
                if (type != CardSpecialValueType.None || ac != null || mod != 0f)
                    sv = new SpecialValueData(ac, type, mod, SpecialValueData.OperationType.Addition, true);
            }
            if (sv != null) SetRaw(card, "cardSpecialValue", sv);
        }

        // ------------------------------------------------------------ sounds

        internal static readonly ConditionalWeakTable<SoundData, string[]> SoundNames = new ConditionalWeakTable<SoundData, string[]>();

        /// <summary>
        /// Returns the name stored at the given index (0 hit, 1 pre-action, 2 female pre-action),
        /// or null for an unknown SoundData or an index out of range.
        /// </summary>
        internal static string SoundName(SoundData s, int index)
        {
            if (s == null) return null;
            string[] names;
            return SoundNames.TryGetValue(s, out names) && names != null && index >= 0 && index < names.Length ? names[index] : null;
        }

        /// <summary>
        /// Returns object so Import can pass the result straight to SetRaw inside Safe.
        /// </summary>
        static object BuildSounds(JObject j)
        {
            SoundData sd = new SoundData();
            string soundKey = Str(j, "Sound");
            string preKey = Str(j, "SoundPreAction");
            string preFemaleKey = Str(j, "SoundPreActionFemale");
            // OC treats an empty pre falling back on the hit sound.
            if (string.IsNullOrEmpty(preKey) && !string.IsNullOrEmpty(soundKey)) preKey = soundKey;
            // The names are recorded before lookup so they can be found later through SoundName
            // even when no clip resolved now.
            SoundNames.Add(sd, new[] { soundKey ?? "", preKey ?? "", preFemaleKey ?? "" });
            // Assign the catalog AudioClips directly on CardDataNew.sounds — mirrors Obeliskial Content.
            AudioClip hit = GetAudio != null ? GetAudio(soundKey) : null;
            AudioClip pre = GetAudio != null ? GetAudio(preKey) : null;
            AudioClip preFemale = GetAudio != null ? GetAudio(preFemaleKey) : null;
            // The counts cover only the hit sound; missing pre-action clips are not tallied.
            if (!string.IsNullOrEmpty(soundKey)) { soundsTotal++; if (hit == null) soundsMissing++; }
            ApplySound(sd, hit, pre, preFemale);
            // OC waits this many seconds before effects so the hit sound lands in time.
            float hitReworkDelay = Flt(j, "SoundHitReworkDelay");
            // Written only when positive; 0 or a negative value keeps the SoundData default.
            if (hitReworkDelay > 0f) SetRaw(sd, "soundHitReworkDelay", hitReworkDelay);
            return sd;
        }

        /// <summary>
        /// Each clip fills two fields: hit goes to sound and soundHitRework, pre-action to
        /// soundPreAction and soundReleaseRework. A null clip leaves its fields as they are, so the
        /// method can run again with clips resolved later.
        /// </summary>
        internal static void ApplySound(SoundData s, AudioClip hit, AudioClip pre, AudioClip preFemale)
        {
            if (s == null) return;
            if (hit != null) { SetRaw(s, "sound", hit); SetRaw(s, "soundHitRework", hit); }
            if (pre != null) { SetRaw(s, "soundPreAction", pre); SetRaw(s, "soundReleaseRework", pre); }
            if (preFemale != null) { SetRaw(s, "soundPreActionFemale", preFemale); }
        }

        // ---------------------------------------------------------- helpers

        static void SetCustomFlags(CardDataNew card, JObject j)
        {
            // Starts from no flags and sets one bit per true key, so the result reflects only what
            // this JSON says.
            CustomFlags f = (CustomFlags)0;
            if (Bool(j, "Vanish")) f |= CustomFlags.Vanish;
            if (Bool(j, "Innate")) f |= CustomFlags.Innate;
            if (Bool(j, "MoveToCenter")) f |= CustomFlags.MoveToCenter;
            if (Bool(j, "Lazy")) f |= CustomFlags.lazy;
            if (Bool(j, "EndTurn")) f |= CustomFlags.EndTurn;
            if (Bool(j, "Corrupted")) f |= CustomFlags.Corrupted;
            if (Bool(j, "Starter")) f |= CustomFlags.Starter;
            if (Bool(j, "OnlyInWeekly")) f |= CustomFlags.OnlyInWeekly;
            SetRaw(card, "customFlags", f);
        }

        /// <summary>
        /// Only reads the field and never creates a missing nested object; it returns null when the
        /// field is absent or holds another type.
        /// </summary>
        static T GetNested<T>(object parent, string field) where T : class
        {
            FieldInfo fi = FindField(parent.GetType(), field);
            return fi != null ? fi.GetValue(parent) as T : null;
        }

        /// <summary>
        /// Walks up the base types because GetField on a derived type does not return private
        /// fields declared in a base class.
        /// </summary>
        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(name, BF);
                if (fi != null) return fi;
            }
            return null;
        }

        // Ids and class names match a card's field by their text, ignoring case.
        static bool FieldIs(object target, string field, string text)
        {
            // Compares the value's text, so enum fields match by member name; for example a
            // cardClass field matches "x" when it prints as "X".
            object value = FindField(target.GetType(), field)?.GetValue(target);
            return value != null && string.Equals(value.ToString(), text, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Blanks the compiled description text, ids and argument arrays and empties keyNotes. Any
        /// exception is swallowed so an import is never stopped here.
        /// </summary>
        static void ClearStaleDescription(DescriptionData desc)
        {
            if (desc == null) return;
            try
            {
                SetS(desc, "description", "");
                SetS(desc, "descriptionNormalized", "");
                SetS(desc, "preDescriptionId", "");
                SetS(desc, "postDescriptionId", "");
                SetB(desc, "useDescriptionFromCard", false);
                SetRaw(desc, "preDescriptionArgs", new string[0]);
                SetRaw(desc, "descriptionArgs", new string[0]);
                SetRaw(desc, "postDescriptionArgs", new string[0]);
                // Looked up on DescriptionData itself rather than through FindField.
                IList keyNotes = typeof(DescriptionData).GetField("keyNotes", BF)?.GetValue(desc) as IList;
                if (keyNotes != null) keyNotes.Clear();
            }
            catch { }
        }

        /// <summary>
        /// The single write path: a null target or value, an unknown field, or a value the field
        /// cannot hold all return without writing or counting as failed. For example, SetI on a
        /// float field does nothing, because a boxed int is not an instance of float.
        /// </summary>
        static void SetRaw(object target, string field, object value)
        {
            if (target == null || value == null) return;
            FieldInfo fi = FindField(target.GetType(), field);
            if (fi == null) return;
            if (!fi.FieldType.IsInstanceOfType(value)) return;
            fi.SetValue(target, value);
            // Counted only after an actual write, so mapped measures fields really changed.
            mapped++;
        }

        /// <summary>
        /// A null string is skipped, but an empty string is written, which blanks the field.
        /// </summary>
        static void SetS(object t, string f, string v) { if (v != null) SetRaw(t, f, v); }
        static void SetI(object t, string f, int v) { SetRaw(t, f, v); }
        static void SetF(object t, string f, float v) { SetRaw(t, f, v); }
        static void SetB(object t, string f, bool v) { SetRaw(t, f, v); }

        static void SetEnum(object t, string f, string v)
        {
            // For example, "None" on an enum without a None member returns here quietly instead of
            // failing in Enum.Parse and counting as failed.
            if (string.IsNullOrEmpty(v) || (v == "None" && !HasEnumMember(FindField(t.GetType(), f)?.FieldType, v))) return;
            FieldInfo fi = FindField(t.GetType(), f);
            // Non-enum fields are skipped, so this cannot write a string or number into them.
            if (fi == null || !fi.FieldType.IsEnum) return;
            object val = ParseEnumAny(fi.FieldType, v);
            if (val != null) SetRaw(t, f, val);
        }

        static void SetEnumArray(object t, string f, string[] vals)
        {
            // An absent or empty JSON array keeps the current field value.
            if (vals == null || vals.Length == 0) return;
            FieldInfo fi = FindField(t.GetType(), f);
            if (fi == null || !fi.FieldType.IsArray) return;
            Type elem = fi.FieldType.GetElementType();
            // The array keeps the input length; an entry that fails to parse stays at the element
            // type's zero value and is counted as failed.
            Array arr = Array.CreateInstance(elem, vals.Length);
            for (int i = 0; i < vals.Length; i++)
            {
                object val = ParseEnumAny(elem, vals[i]);
                if (val != null) arr.SetValue(val, i);
            }
            SetRaw(t, f, arr);
        }

        /// <summary>
        /// Gives a null generic list field an empty list of its element type; non-generic fields
        /// and fields already holding a value are left alone.
        /// </summary>
        static void EnsureEmptyListField(object target, string field)
        {
            if (target == null) return;
            try
            {
                FieldInfo fi = FindField(target.GetType(), field);
                if (fi == null || fi.GetValue(target) != null) return;
                if (!fi.FieldType.IsGenericType) return;
                // Assumes the first generic argument is the list element; a failing SetValue is
                // swallowed by the catch.
                Type elem = fi.FieldType.GetGenericArguments()[0];
                object list = Activator.CreateInstance(typeof(List<>).MakeGenericType(elem));
                fi.SetValue(target, list);
            }
            catch { }
        }

        static void SetStringList(object t, string f, string[] vals)
        {
            // Null and empty entries are dropped; the field is written as a List<string> only when
            // at least one entry remains.
            string[] clean = vals != null ? vals.Where(v => !string.IsNullOrEmpty(v)).ToArray() : null;
            if (clean == null || clean.Length == 0) return;
            SetRaw(t, f, clean.ToList());
        }

        /// <summary>
        /// Resolves the id as aura/curse data; an unresolved id gives null and SetRaw writes
        /// nothing.
        /// </summary>
        static void SetRef(object t, string f, string id)
        {
            if (string.IsNullOrEmpty(id)) return;
            Safe(() => SetRaw(t, f, GetAuraCurse != null ? GetAuraCurse(id) : null));
        }

        /// <summary>
        /// Returns null instead of throwing, so callers can choose their own fallback with ??.
        /// </summary>
        static T? ParseEnum<T>(string s) where T : struct
        {
            object v = ParseEnumAny(typeof(T), s);
            return v is T ? (T)v : (T?)null;
        }

        static object ParseEnumAny(Type enumType, string s)
        {
            if (enumType == null || !enumType.IsEnum || string.IsNullOrEmpty(s)) return null;
            // Enum.Parse ignores case here and also accepts numeric text and comma-separated
            // names; anything else counts as failed.
            try { return Enum.Parse(enumType, s, true); }
            catch { failed++; return null; }
        }

        /// <summary>
        /// Case-insensitive name check, used only by SetEnum's "None" guard.
        /// </summary>
        static bool HasEnumMember(Type enumType, string s)
        {
            if (enumType == null || !enumType.IsEnum) return false;
            return Enum.GetNames(enumType).Any(n => n.Equals(s, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Swallows any exception from the action and counts it as failed, so one bad reference
        /// never aborts the card.
        /// </summary>
        static void Safe(Action a) { try { a(); } catch { failed++; } }

        /// <summary>
        /// Only JSON string tokens count, so a number under a string key reads as null and the
        /// field is left unchanged.
        /// </summary>
        static string Str(JObject j, string k) { return j[k] != null && j[k].Type == JTokenType.String ? j[k].ToString() : null; }
        /// <summary>
        /// Parses the token text, so the string "4" and the number 4 both give 4, while 4.5 or a
        /// missing key give the default.
        /// </summary>
        static int Int(JObject j, string k, int def = 0) { return j[k] != null && int.TryParse(j[k].ToString(), out int v) ? v : def; }
        /// <summary>
        /// Parses with the invariant culture and allows thousands separators, so "1,500" reads as
        /// 1500 regardless of the game's locale.
        /// </summary>
        static float Flt(JObject j, string k, float def = 0f) { return j[k] != null && float.TryParse(Convert.ToString(j[k], CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float v) ? v : def; }
        /// <summary>
        /// JSON true and the strings "true" and "True" parse, but 1 or "yes" give the default.
        /// </summary>
        static bool Bool(JObject j, string k, bool def = false) { return j[k] != null && bool.TryParse(j[k].ToString(), out bool v) ? v : def; }
        static string[] Arr(JObject j, string k)
        {
            // Only real JSON arrays are accepted; a single string under the key returns null.
            if (!(j[k] is JArray a)) return null;
            return a.Select(x => x.ToString()).ToArray();
        }
    }
}
