/*
 * Shared enums and small entry types for equipment slots, targets, learned skills, item drops and
 * condition recovery. Many enum members are aliases that take the value of an earlier member, so
 * every spelling of one entry parses and compares as equal.
 */
namespace Mellero.Common.Rom
{
    // equipment slot kinds; the value is the hero's equipment slot (Hero.equipments index)
    public enum ItemType
    {
        Weapon,
        WEAPON = Weapon,
        weapon = Weapon,
        SHIELD,
        Shield = SHIELD,
        PROTECTOR,
        Armor = PROTECTOR,
        EqupBody = PROTECTOR,
        armor = PROTECTOR,
        armor_body = PROTECTOR,
        HELMET,
        EqupHead = HELMET,
        armor_head = HELMET,
        ACCESSORY,
        Accessory1 = ACCESSORY,
        EqupAcce = ACCESSORY,
        accessory = ACCESSORY,
        /// <summary>
        /// Aliases do not shift the numbering: Weapon is 0, SHIELD 1, PROTECTOR 2, HELMET 3,
        /// ACCESSORY 4, Accessory2 5 and Shoes 6.
        /// </summary>
        Accessory2,
        EqupAcce2 = Accessory2,
        Shoes,
        /// <summary>
        /// MAX is 7, the count of slots before it; ItemActionHold follows it as 8.
        /// </summary>
        MAX,
        ItemActionHold,
    }

    /// <summary>
    /// Aliases reuse the value before them, so MyAlive is 4, EnemyOnly 6, All 10 and Enemy 13.
    /// </summary>
    public enum TargetType
    {
        None,
        Self,
        FriendOnly,
        FriendAll,
        FRIEND = FriendAll,
        MyAll = FriendAll,
        MyAlive,
        MyDead,
        EnemyOnly,
        EnemyAll,
        EnemyRandomAll,
        EnemyDead,
        All,
        ALL = All,
        ArenaAll = All,
        ArenaRandomAll,
        Random,
        Enemy,
    }

    public class SkillInfo
    {
        public System.Guid skill;
        public int level = 1;
    }

    public class DropInfo
    {
        public System.Guid item;
        /// <summary>
        /// A new DropInfo drops at 100 unless the data sets another percent.
        /// </summary>
        public int percent = 100;
    }

    public class ConditionRecovery
    {
        public System.Guid condition;
        public int value = 1;
    }
}
