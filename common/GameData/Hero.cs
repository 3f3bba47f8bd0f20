/*
 * Keeps one party member's saved and derived stats. The constructor builds them from a cast's base
 * values, refreshEquipmentEffect adds the summed equipment bonus as a difference from the last
 * bonus applied, and consistency clamps the results. The cast, skills, equipment and conditions
 * live in runtime fields that are not serialized: PrepareSave copies them into Guid lists before
 * writing, and Resolve rebuilds them from those lists after reading. Death and revival are decided
 * through the catalog's Condition entries, and Evolution swaps the cast while keeping growth,
 * equipment bonuses and the ratio of current to maximum points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.GameData
{
    public class Hero
    {
        /// <summary>
        /// One active condition and its turn count, stored in conditionInfoDic under the
        /// condition's Guid.
        /// </summary>
        public class ConditionInfo
        {
            [XmlAttribute]
            public Guid condition;
            [XmlAttribute]
            public int turn;
        }

        // what the equipment adds, kept so that a refresh takes the old effect off before putting the new one on
        public class EquipmentBonus
        {
            /// <summary>
            /// Each field is a sum over all equipped items, the amount currently included in the
            /// matching Hero stat.
            /// </summary>
            public int maxHitpoint;
            public int maxMagicpoint;
            public int power;
            public int vitality;
            public int magic;
            public int speed;
        }

        // what the equipment gives in battle: the attack's element, ailment resistances and the attack effect
        public class EquipmentEffect
        {
            public Guid AttackElement;
            public Dictionary<Guid, int> AilmentDefense = new Dictionary<Guid, int>();
            public Guid attackEffect;
        }

        /// <summary>
        /// Base values that are restored on every refresh before equipment adds its dexterity,
        /// evasion and critical.
        /// </summary>
        public const int DEFAULT_DEXTERITY = 95;
        public const int DEFAULT_EVASION = 5;
        public const int DEFAULT_CRITICAL = 2;

        /// <summary>
        /// The cast is not written to the save file; romGuid is, and Resolve looks the cast up
        /// again from it.
        /// </summary>
        [XmlIgnore]
        public Cast rom;
        public Guid romGuid;
        public string name;
        public int level;
        public int exp;
        public int hitpoint;
        public int maxHitpoint;
        public int magicpoint;
        public int maxMagicpoint;
        public int power;
        public int vitality;
        public int magic;
        public int speed;
        /// <summary>
        /// attackBase through critical are rebuilt from scratch by refreshEquipmentEffect, while
        /// power and the other base stats only receive a difference.
        /// </summary>
        public int attackBase;
        public int defenseBase;
        public int elementAttack;
        public int dexterityBase = DEFAULT_DEXTERITY;
        public int evasionBase = DEFAULT_EVASION;
        public int critical = DEFAULT_CRITICAL;
        /// <summary>
        /// Serialized, so after a load the next refresh subtracts exactly the bonus already
        /// included in the saved stats.
        /// </summary>
        public EquipmentBonus equipmentBonus = new EquipmentBonus();

        /// <summary>
        /// These runtime-only fields are not serialized; conditions, skills and equipment come back
        /// through Resolve from the Guid lists below.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, int> ElementDefense = new Dictionary<Guid, int>();
        [XmlIgnore]
        public Dictionary<Guid, ConditionInfo> conditionInfoDic = new Dictionary<Guid, ConditionInfo>();
        [XmlIgnore]
        public List<NSkill> skills = new List<NSkill>();
        /// <summary>
        /// One entry per Cast.EQUIP_SLOTS; a null entry means the slot is empty.
        /// </summary>
        [XmlIgnore]
        public NItem[] equipments = new NItem[Cast.EQUIP_SLOTS];

        // the save file holds conditions, skills and equipment by Guid; GameDataManager.Load resolves them
        [XmlArray("conditions"), XmlArrayItem("condition")]
        public List<ConditionInfo> conditionList = new List<ConditionInfo>();

        [XmlArray("skills"), XmlArrayItem("guid")]
        public List<Guid> skillGuids = new List<Guid>();

        [XmlArray("equipments"), XmlArrayItem("guid")]
        public List<Guid> equipmentGuids = new List<Guid>();

        // the attack effect is the weapon's, else the cast's own
        [XmlIgnore]
        public EquipmentEffect equipmentEffect
        {
            get
            {
                // Built anew on each access, so changes made to the returned object are not kept.
                var result = new EquipmentEffect();
                // Starts from the cast's own attack effect; a null cast gives Guid.Empty.
                result.attackEffect = rom == null ? Guid.Empty : rom.attackEffect;
                foreach (var item in equipments)
                {
                    if (item == null || item.equipEffect == null)
                    {
                        continue;
                    }
                    // Slots are visited in order, so when several items set a value the last slot
                    // wins. AttackElement stays Guid.Empty if no item sets it.
                    if (item.equipEffect.attackAttribute != Guid.Empty)
                    {
                        result.AttackElement = item.equipEffect.attackAttribute;
                    }
                    if (item.equipEffect.attackEffect != Guid.Empty)
                    {
                        result.attackEffect = item.equipEffect.attackEffect;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Parameterless so XmlSerializer can create the hero; the fields keep their defaults until
        /// Resolve runs.
        /// </summary>
        public Hero()
        {
        }

        public Hero(Cast rom)
            : this(rom, null)
        {
        }

        public Hero(Cast rom, Catalog catalog)
        {
            this.rom = rom;
            romGuid = rom.guId;
            level = rom.Level;
            // Starting experience is the total needed to reach the current level. GetExp(rate, lv)
            // covers the step from lv + 1 to lv + 2, so lv = level - 2 gives the step into this
            // level. For level 3 and rate 1.5: next = 3, and 1.5 * 5 * 3 * 2 = 45.
            exp = Party.GetExp(rom.levelGrowthRate, level - 2);
            // Level 1 or lower starts at 0. GetExp already returns 0 for a negative lv, so level 0
            // is covered as well.
            if (level <= 1)
            {
                exp = 0;
            }
            hitpoint = maxHitpoint = rom.HP;
            magicpoint = maxMagicpoint = rom.MP;
            power = rom.Power;
            vitality = rom.Vitality;
            magic = rom.Magic;
            speed = rom.Speed;
            // Falls back to the global catalog. With no catalog at all, the hero gets no skills or
            // equipment and keeps the cast's raw hit and magic points.
            catalog = catalog ?? Catalog.sInstance;
            if (catalog != null)
            {
                foreach (var info in rom.availableSkills)
                {
                    var skill = catalog.getItemFromGuid<NSkill>(info.skill);
                    // Only skills learned at or below the current level are added, each one once.
                    // Guids the catalog cannot resolve are skipped.
                    if (skill != null && info.level <= level && !skills.Contains(skill))
                    {
                        skills.Add(skill);
                    }
                }
                var initial = rom.GetInitialEquipments();
                for (int i = 0; i < equipments.Length; i++)
                {
                    // The initial equipment list needs at least one entry per slot, or the index
                    // throws.
                    equipments[i] = catalog.getItemFromGuid<NItem>(initial[i]);
                }
                // Passing true clamps the stats after the bonus is applied.
                refreshEquipmentEffect(true);
                // Hit and magic points are refilled after the refresh so they match the maximum
                // including equipment.
                hitpoint = maxHitpoint;
                magicpoint = maxMagicpoint;
            }
        }

        // fills the Guid lists written to the save file
        public void PrepareSave()
        {
            // Must run before serialization, because the Guid lists are what the save file holds.
            conditionList = conditionInfoDic.Values.ToList();
            // Null skills are dropped.
            skillGuids = skills.Where(x => x != null).Select(x => x.guId).ToList();
            // Empty slots become Guid.Empty so that each Guid keeps its slot position.
            equipmentGuids = equipments.Select(x => x == null ? Guid.Empty : x.guId).ToList();
        }

        // resolves rom, skills and equipment after loading
        public void Resolve(Catalog catalog)
        {
            // Must run after deserialization. A romGuid the catalog does not know leaves rom null.
            rom = catalog.getItemFromGuid<Cast>(romGuid);
            conditionInfoDic = new Dictionary<Guid, ConditionInfo>();
            foreach (var info in conditionList)
            {
                // Duplicate condition Guids in the list collapse to the last one.
                conditionInfoDic[info.condition] = info;
            }
            // Skills whose Guid no longer resolves are dropped rather than kept as null.
            skills = skillGuids.Select(x => catalog.getItemFromGuid<NSkill>(x)).Where(x => x != null).ToList();
            equipments = new NItem[Cast.EQUIP_SLOTS];
            // Stops at the shorter of the slot count and the saved Guid count. Extra Guids are
            // ignored, and missing ones leave null slots.
            for (int i = 0; i < equipments.Length && i < equipmentGuids.Count; i++)
            {
                equipments[i] = catalog.getItemFromGuid<NItem>(equipmentGuids[i]);
            }
        }

        public bool isAvailableItem(NItem item)
        {
            if (item == null)
            {
                return false;
            }
            // An item with an empty availableCasts list fits every hero. Otherwise the hero's cast
            // Guid must be listed, and a hero without a resolved cast matches no such item.
            return item.availableCasts.Count == 0 || (rom != null && item.availableCasts.Contains(rom.guId));
        }

        public bool IsDeadCondition()
        {
            // Zero or negative hit points count as dead whatever the conditions are.
            if (hitpoint <= 0)
            {
                return true;
            }
            var catalog = Catalog.sInstance;
            // Without a catalog, conditions can't be looked up, so only hit points decide.
            if (catalog == null)
            {
                return false;
            }
            // A condition whose catalog entry has a non-zero deadCondition also counts: a hero at
            // 30 hit points holding such a condition is dead.
            return conditionInfoDic.Keys.Any(x =>
            {
                var c = catalog.getItemFromGuid<Condition>(x);
                return c != null && c.deadCondition != 0;
            });
        }

        public void Resurrection(bool recoverCondition)
        {
            // true removes every condition; false removes only conditions flagged deadCondition
            // and keeps the others.
            if (recoverCondition)
            {
                conditionInfoDic.Clear();
            }
            else
            {
                var catalog = Catalog.sInstance;
                // The keys are copied to a list first, because removing from the dictionary while
                // enumerating its keys would throw.
                foreach (var key in conditionInfoDic.Keys.ToList())
                {
                    var c = catalog == null ? null : catalog.getItemFromGuid<Condition>(key);
                    if (c != null && c.deadCondition != 0)
                    {
                        conditionInfoDic.Remove(key);
                    }
                }
            }
            // Hit points are raised to 1 only when they are at or below 0; a living hero keeps its
            // value.
            if (hitpoint <= 0)
            {
                hitpoint = 1;
            }
        }

        public void RecoveryCondition(Guid condition)
        {
            // Removing a condition that is not present does nothing.
            conditionInfoDic.Remove(condition);
        }

        // clamps the current values to their maximum and keeps everything non-negative
        public void consistency()
        {
            // Maximum hit points never drop below 1, so a hero is never clamped to a zero maximum.
            maxHitpoint = Math.Max(1, maxHitpoint);
            maxMagicpoint = Math.Max(0, maxMagicpoint);
            // Current values are clamped after the maxima: hitpoint 120 with maxHitpoint 100
            // becomes 100, and -5 becomes 0.
            hitpoint = Math.Max(0, Math.Min(hitpoint, maxHitpoint));
            magicpoint = Math.Max(0, Math.Min(magicpoint, maxMagicpoint));
            power = Math.Max(0, power);
            vitality = Math.Max(0, vitality);
            magic = Math.Max(0, magic);
            speed = Math.Max(0, speed);
        }

        // takes the effect of the previous equipment off and puts the current one's on
        public void refreshEquipmentEffect(bool doConsistency)
        {
            // The bonus sums start from zero on every refresh.
            var bonus = new EquipmentBonus();
            // These derived values are reset to their defaults and rebuilt from the equipment, so
            // they hold only what is equipped now.
            attackBase = 0;
            defenseBase = 0;
            elementAttack = 0;
            dexterityBase = DEFAULT_DEXTERITY;
            evasionBase = DEFAULT_EVASION;
            critical = DEFAULT_CRITICAL;
            ElementDefense.Clear();
            foreach (var item in equipments)
            {
                if (item == null || item.equipEffect == null)
                {
                    continue;
                }
                var e = item.equipEffect;
                bonus.maxHitpoint += e.maxHitpoint;
                bonus.maxMagicpoint += e.maxMagicpoint;
                bonus.power += e.power;
                bonus.vitality += e.vitality;
                bonus.magic += e.magic;
                bonus.speed += e.speed;
                // Equipment adds straight onto these values, on top of the defaults set above.
                attackBase += e.attack;
                defenseBase += e.defense;
                elementAttack += e.elementAttack;
                dexterityBase += e.dexterity;
                evasionBase += e.evasion;
                critical += e.critical;
            }
            // A null saved bonus is treated as zero.
            var old = equipmentBonus ?? new EquipmentBonus();
            // Only the change is applied, so base stats and earlier growth survive. Power with an
            // old bonus of 5 and a new sum of 8 rises by 3, and unequipping everything later
            // subtracts 8.
            maxHitpoint += bonus.maxHitpoint - old.maxHitpoint;
            maxMagicpoint += bonus.maxMagicpoint - old.maxMagicpoint;
            power += bonus.power - old.power;
            vitality += bonus.vitality - old.vitality;
            magic += bonus.magic - old.magic;
            speed += bonus.speed - old.speed;
            // Stored so the next refresh knows what to take off. Changing equipmentBonus anywhere
            // else would make later refreshes apply wrong amounts.
            equipmentBonus = bonus;
            // With false, values can stay out of range until consistency is called.
            if (doConsistency)
            {
                consistency();
            }
        }

        public bool IsFixEquipments(int slot)
        {
            // A slot counts as fixed when its number is in the cast's fixEquipments; without a
            // cast, no slot is fixed.
            return rom != null && rom.fixEquipments.Contains(slot);
        }

        // turns the hero into its evolved cast, keeping level, experience and equipment
        public void Evolution(Catalog catalog, GameDataManager data)
        {
            // rom must be resolved, because it is read without a null check. A missing evolution
            // target leaves the hero unchanged.
            var next = catalog.getItemFromGuid<Cast>(rom.EvolutionVisual);
            if (next == null)
            {
                return;
            }
            // Keeps the ratio of current to maximum points; a zero maximum counts as full.
            var hpRate = maxHitpoint > 0 ? (float)hitpoint / maxHitpoint : 1;
            var mpRate = maxMagicpoint > 0 ? (float)magicpoint / maxMagicpoint : 1;
            var old = rom;
            // Stats shift by the difference between the two casts' base values, so growth and
            // equipment bonuses carry over.
            maxHitpoint += next.HP - old.HP;
            maxMagicpoint += next.MP - old.MP;
            power += next.Power - old.Power;
            vitality += next.Vitality - old.Vitality;
            magic += next.Magic - old.Magic;
            speed += next.Speed - old.Speed;
            rom = next;
            romGuid = next.guId;
            // A name still equal to the old cast's name is cleared so the new cast's name is used
            // instead; a custom name is kept.
            if (name == old.name)
            {
                name = null;
            }
            foreach (var info in next.availableSkills)
            {
                var skill = catalog.getItemFromGuid<NSkill>(info.skill);
                // Same rule as the constructor: the new cast's skills up to the current level are
                // added, without duplicates.
                if (skill != null && info.level <= level && !skills.Contains(skill))
                {
                    skills.Add(skill);
                }
            }
            // The first consistency call clamps the new maxima before the ratios are applied.
            consistency();
            // Example: 50 of 100 gives a ratio of 0.5. If the new cast's HP is 40 higher, the
            // maximum becomes 140 and hit points become 70. Truncation rounds down, and hit points
            // are at least 1.
            hitpoint = Math.Max(1, (int)(maxHitpoint * hpRate));
            magicpoint = (int)(maxMagicpoint * mpRate);
            // The second call clamps the recomputed current values.
            consistency();
        }
    }
}
