/*
 * Builds the battle stats of a map character from either a party hero or a monster cast record,
 * writing them into the fields inherited from BattleCharacterBase. The parameterless constructor
 * leaves a minimal 1 HP placeholder. Callers then fill the real values through one of the two
 * Initialize overloads. Each overload returns false and changes nothing when its source is null.
 * Exp and Money stay zero for heroes and carry the monster's rewards otherwise.
 */
using System;
using SharpKmyMath;
using Mellero.Common; using Rom = Mellero.Common.Rom; using GameData = Mellero.Common.GameData;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    internal class MapCharacterBattleStatus : BattleCharacterBase
    {
        public int Exp;
        public int Money;

        public MapCharacterBattleStatus()
        {
            Initialize();
        }

        /// <summary>
        /// Sets only HP and its maximum to 1, so a freshly built object has nonzero HP before a
        /// full Initialize overload runs. Every other stat keeps its default.
        /// </summary>
        internal void Initialize()
        {
            HitPoint = 1;
            MaxHitPointBase = 1;
        }

        public bool Initialize(GameData.Hero inHero, GameData.Party inParty)
        {
            if (null == inHero) return false;

            // stats
            HitPoint = inHero.maxHitpoint;
            MagicPoint = inHero.maxMagicpoint;
            MaxHitPointBase = inHero.maxHitpoint;
            MaxMagicPointBase = inHero.maxMagicpoint;
            AttackBase = inHero.attackBase;
            ElementAttack = inHero.elementAttack;
            DefenseBase = inHero.defenseBase;
            PowerBase = inHero.power;
            MagicBase = inHero.magic;
            VitalityBase = inHero.vitality;
            SpeedBase = inHero.speed;
            EvasionBase = inHero.evasionBase;
            DexterityBase = inHero.dexterityBase;
            CriticalBase = inHero.critical;
            AttackAttribute = inHero.equipmentEffect.AttackElement;

            // attack element resistant values
            ResistanceAttackAttributeBase = inHero.ElementDefense;
            // Makes sure the resistance table has a Guid.Empty (no element) key with value 0, so
            // lookups for non-elemental attacks always find an entry. The monster overload adds
            // the same key.
            if (false == ResistanceAttackAttributeBase.ContainsKey(Guid.Empty))
            {
                ResistanceAttackAttributeBase.Add(Guid.Empty, 0);
            }

            // ailment resistant values
            ResistanceAilmentStatus = inHero.equipmentEffect.AilmentDefense;

            // other
            PoisonDamagePercent = inHero.rom.poisonDamagePercent;
            AttackEffect = inHero.equipmentEffect.attackEffect;
            Name = inParty.getHeroName(inHero.rom.guId);        // use name that can be changed by player.
            // Heroes give no experience or money rewards, so both are reset even if a previous
            // Initialize set them from a monster.
            Exp = 0;
            Money = 0;

            return true;
        }
        /// <summary>
        /// Converts the monster's numeric fields with (int) casts. Monster Power feeds AttackBase,
        /// Vitality feeds DefenseBase and Recovery feeds EvasionBase. PowerBase and VitalityBase
        /// are not assigned here and keep whatever they held before.
        /// </summary>
        public bool Initialize(Rom.Cast inMonster)
        {
            if (null == inMonster) return false;

            // stats
            HitPoint = (int)inMonster.HP;
            MagicPoint = (int)inMonster.MP;
            MaxHitPointBase = (int)inMonster.HP;
            MaxMagicPointBase = (int)inMonster.MP;
            AttackBase = (int)inMonster.Power;
            ElementAttack = 0;
            DefenseBase = (int)inMonster.Vitality;
            MagicBase = (int)inMonster.Magic;
            SpeedBase = (int)inMonster.Speed;
            EvasionBase = (int)inMonster.Recovery;
            DexterityBase = (int)inMonster.Dexterity;
            CriticalBase = 0;
            AttackAttribute = Guid.Empty;

            // attack element resistant values
            ResistanceAttackAttributeBase.Clear();
            // The table is cleared first so that values from an earlier Initialize do not leak in.
            // Guid.Empty goes in before the monster's own element entries.
            ResistanceAttackAttributeBase.Add(Guid.Empty, 0);
            foreach (Rom.AttributeInfo attribute in inMonster.AttrDefenceList)
            {
                ResistanceAttackAttributeBase.Add(attribute.attribute, attribute.value);
            }

            // ailment resistant values
            ResistanceAilmentStatus.Clear();
            // Unlike the hero overload, which takes the equipment's ailment table, this one
            // rebuilds the table entry by entry from the monster's resistant list.
            foreach (Rom.ConditionInfo condition in inMonster.ResistantList)
            {
                ResistanceAilmentStatus.Add(condition.condition, condition.value);
            }

            // other
            PoisonDamagePercent = (int)inMonster.PoisonDamagePercent;
            AttackEffect = inMonster.attackEffect;
            Name = inMonster.name;
            Exp = inMonster.exp;
            Money = inMonster.money;

            return true;
        }

        /// <summary>
        /// Reports true whichever overload filled the object, monsters included.
        /// </summary>
        public override bool IsHero
        {
            get { return true; }
        }

        /// <summary>
        /// Needs no per-frame work: the stats change only through Initialize.
        /// </summary>
        public override void Update()
        {
            // none.
        }
    }
}
