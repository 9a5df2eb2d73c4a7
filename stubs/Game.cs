// Stand-in for the game's own assembly: the card data types that the importer writes
// by field name, with public fields as the engine serializes them, and the enums they use.
using System;
using System.Collections.Generic;
using Cards.Data;
using Cards.Data.Effects;
using Enums;
using UnityEngine;

public class AuraCurseData : ScriptableObject
{
}

public class ItemData : ScriptableObject
{
}

public class NPCData : ScriptableObject
{
}

namespace Cards
{
    public class CardDataNew : ScriptableObject
    {
        public string id, internalId, cardName, baseCard, sku, effectRequired;
        public int maxInDeck, energyCost, grantStanza, damageEnergyBonus, pushTarget, pullTarget,
            acEnergyBonusQuantity, acEnergyBonus2Quantity;
        public float selfKillHiddenSeconds;
        public bool playable, autoplayDraw, autoplayEndTurn, ignoreStealth;
        public CardRarity cardRarity;
        public CardType cardType;
        public CardType[] cardTypeAux;
        public CardClass cardClass;
        public SpecialCardEnum specialCardEnum;
        public CustomFlags customFlags;
        public AuraCurseData acEnergyBonus, acEnergyBonus2;
        public ItemData item, itemEnchantment;
        // The engine's serializer creates each nested block with its card.
        public DescriptionData description = new DescriptionData();
        public CardTargetData targetData = new CardTargetData();
        public UpgradeData upgrade = new UpgradeData();
        public RepeatCastData repeatCast = new RepeatCastData();
        public CardManagementData cardManagement = new CardManagementData();
        public InGameEffectsData inGameEffects = new InGameEffectsData();
        public AuraData auras = new AuraData();
        public HealData heal = new HealData();
        public SelfHealthLossData selfHealthLoss = new SelfHealthLossData();
        public AuraCurseDispelData auraCurseDispels = new AuraCurseDispelData();
        public EchoData echoData = new EchoData();
        public SummonData summon = new SummonData();
        public PetData petData = new PetData();
        public List<DamageEffectData> damage;
        public List<CurseEffectData> curses;
        public List<EnergyRechargeData> energyRecharges;
        public SpecialValueData cardSpecialValue;
        public SoundData sounds = new SoundData();
    }
}

namespace Cards.Data
{
    public class DescriptionData
    {
        public string fluff, descriptionId, description, descriptionNormalized, preDescriptionId, postDescriptionId;
        public float fluffPercent;
        public bool flipSprite, showInTome, useDescriptionFromCard;
        public List<string> relatedCards;
        public Sprite sprite;
        public string[] preDescriptionArgs, descriptionArgs, postDescriptionArgs;
        public List<string> keyNotes = new List<string>();
    }

    public class CardTargetData
    {
        public CardTargetSide targetSide;
        public CardTargetType targetType;
        public CardTargetPosition targetPosition;
    }

    public class UpgradeData
    {
        public string upgradesTo1, upgradesTo2, upgradedFrom;
        public CardUpgraded cardUpgraded;
        public CardDataNew upgradesToRare;
    }

    public class RepeatCastData
    {
        public int effectRepeat, effectRepeatEnergyBonus, effectRepeatMaxBonus, effectRepeatModificator;
        public float effectRepeatDelay;
        public EffectRepeatTarget effectRepeatTarget;
    }

    public class CardManagementData
    {
        public int drawCard, discardCard, addCard, addCardChoose, addCardReducedCost, lookCards,
            lookCardsDiscardUpTo, lookCardsVanishUpTo;
        public SpecialValueData drawCardSpecialValue;
        public CardType discardCardType, addCardType;
        public CardType[] discardCardTypeAux, addCardTypeAux;
        public bool discardCardAutomatic, addCardOnlyCheckAuxTypes, addCardCostTurn, addCardVanish;
        public CardPlace discardCardPlace, addCardPlace;
        public CardFrom addCardFrom;
        public string addCardId;
        public CardDataNew[] addCardList;
        // Null until the importer creates them.
        public List<CardDataNew> AddCardListBasedOnHeroClass;
        public List<CardType> AddCardTypeBasedOnHeroClass;
    }

    public class InGameEffectsData
    {
        public string effectCaster, effectTarget, effectPreAction, effectTrail;
        public bool effectCasterRepeat, effectTrailRepeat, effectCastCenter;
        public float effectPostCastDelay, effectPostTargetDelay, effectTrailSpeed;
        public EffectTrailAngle effectTrailAngle;
        public int goldGainQuantity, shardsGainQuantity;
    }

    public class AuraData
    {
        public List<AuraEffectData> auras;
    }

    public class HealData
    {
        public List<HealEffectData> healEffects;
        public int healEnergyBonus;
    }

    public class SelfHealthLossData
    {
        public int selfHealthLoss;
        public SpecialValueData specialValue;
    }

    public class AuraCurseDispelData
    {
        public int healCurses, dispelAuras, transferCurses, stealAuras, increaseAuras, increaseCurses,
            reduceAuras, reduceCurses;
        public List<AuraCurseData> healAuraCurses;
        public AuraCurseData healAuraCurseSelf;
    }

    public class EchoData
    {
    }

    public class SummonData
    {
        public int summonUnitNum;
        public NPCData summonUnit;
        public List<SummonAuraData> summonAuras;
    }

    public class PetData
    {
        public bool isPetAttack, isPetCast, killPet, petFront, petInvert;
    }

    public class SoundData
    {
        public AudioClip sound, soundHitRework, soundPreAction, soundReleaseRework, soundPreActionFemale;
        public float soundHitReworkDelay;
    }

    public class SpecialValueData
    {
        public enum OperationType
        {
            Addition
        }

        public SpecialValueData(AuraCurseData auraCurse, CardSpecialValueType valueType, float modifier,
            OperationType operation, bool global)
        {
            AuraCurse = auraCurse;
            ValueType = valueType;
            Modifier = modifier;
            Operation = operation;
            Global = global;
        }

        public AuraCurseData AuraCurse { get; }
        public CardSpecialValueType ValueType { get; }
        public float Modifier { get; }
        public OperationType Operation { get; }
        public bool Global { get; }
    }

    public class SummonAuraData
    {
        public AuraCurseData Aura;
        public int Charges;
    }

    public class EnergyRechargeData
    {
        public enum TargetType
        {
            Self
        }

        public int EnergyRecharge;
        public TargetType Target;
        public SpecialValueData EnergyRechargeSpecialValue;
    }
}

namespace Cards.Data.Effects
{
    public class EffectData
    {
        public SpecialValueData SpecialValue;
    }

    public class DamageEffectData : EffectData
    {
        public int Damage;
        public DamageType DamageType;
        public DamageTarget DamageTarget;
        public bool IgnoreBlock;
    }

    public class AuraEffectData : EffectData
    {
        public AuraCurseData Aura;
        public int Charges;
        public AuraTarget Target;
    }

    public class CurseEffectData : EffectData
    {
        public AuraCurseData Curse;
        public int Charges;
        public CurseTarget Target;
    }

    public class HealEffectData : EffectData
    {
        public int Heal;
        public HealType HealType;
        public HealTarget HealTarget;
    }
}

namespace Enums
{
    // CardRarity has no None member and CardType has one: the importer treats "None" by that.
    public enum CardRarity { Common, Uncommon, Rare, Epic }
    public enum CardType { None, Attack, Spell, Skill }
    public enum CardClass { Warrior, Mage, Healer, Scout, Monster }
    public enum SpecialCardEnum { None, Boon, Injury }
    public enum CardTargetSide { Enemy, Friend, Self, Anyone }
    public enum CardTargetType { Single, Global }
    public enum CardTargetPosition { Anywhere, Front, Back, Random }
    public enum CardUpgraded { No, A, B, Rare }
    public enum EffectRepeatTarget { Same, Random, Chooseable }
    public enum CardPlace { Discard, Hand, TopDeck, Vanish }
    public enum CardFrom { Deck, Discard, Hand, Game }
    public enum EffectTrailAngle { Horizontal, Diagonal, Parabolic }
    public enum CardSpecialValueType { None, AuraCurseYours, AuraCurseTarget, CardsHand }
    public enum DamageType { None, Slashing, Blunt, Fire, Cold }
    public enum DamageTarget { Hero, Self, Sides }
    public enum AuraTarget { Everyone, Self }
    public enum CurseTarget { Everyone, Self }
    public enum HealType { Flat, PerDamageDone }
    public enum HealTarget { Hero, Self, Sides }

    [Flags]
    public enum CustomFlags
    {
        Vanish = 1,
        Innate = 2,
        MoveToCenter = 4,
        lazy = 8,
        EndTurn = 16,
        Corrupted = 32,
        Starter = 64,
        OnlyInWeekly = 128
    }
}
