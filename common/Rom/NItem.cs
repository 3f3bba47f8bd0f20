/*
 * Item data stored as XML. kind picks which of three optional detail objects applies: expendable,
 * expendableWithSkill or equipEffect. IsExpandable and IsExpandableWithSkill require both the kind
 * and a non-null detail object, while IsWeapon and IsArmor look at kind only. FitsSlot maps an
 * item to hero equipment slot numbers through EquipPos, whose alias names share numbers with the
 * main names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Mellero.Common.Resource;

namespace Mellero.Common.Rom
{
    public partial class NItem : RomItem
    {
        public enum ItemKind
        {
            Normal,
            Expendable,
            ExpendableWithSkill,
            Weapon,
            Armor,
        }

        // the value is the hero's equipment slot (Hero.equipments index), like ItemType
        public enum EquipPos
        {
            Weapon,
            /// <summary>
            /// Values run Weapon 0, Arm 1, Body 2, Head 3, Accessory 4, Accessory2 5, Shoes 6. Each
            /// alias takes the number of the name it is set to, and the member after an alias
            /// counts on from that number.
            /// </summary>
            Arm,
            Shield = Arm,
            Body,
            Armor = Body,
            armor = Body,
            body = Body,
            Head,
            head = Head,
            Accessory,
            accessory = Accessory,
            Accessory1 = Accessory,
            /// <summary>
            /// Accessory2 follows Accessory1 (4), so its number is 5, the second accessory slot.
            /// </summary>
            Accessory2,
            Shoes,
        }

        public class Expendable
        {
            public bool recoveryDown;
            public int hitpoint;
            public int hitpointPercent;
            public int magicpoint;
            public int magicpointPercent;
            public int power;
            public int vitality;
            public int magic;
            public int speed;
            public int maxHitpoint;
            public int maxMagitpoint;
            public Guid commonExec;
            [XmlArrayItem("recovery")]
            public List<ConditionRecovery> RecoveryList = new List<ConditionRecovery>();

            /// <summary>
            /// True when the item would change nothing: the flag is off, every stat field is zero
            /// and no recovery entry has a non-zero value. An empty RecoveryList counts as no
            /// effect.
            /// </summary>
            public bool isEmptyEffect()
            {
                return !recoveryDown && hitpoint == 0 && hitpointPercent == 0 && magicpoint == 0 && magicpointPercent == 0 &&
                    power == 0 && vitality == 0 && magic == 0 && speed == 0 && maxHitpoint == 0 && maxMagitpoint == 0 &&
                    !RecoveryList.Any(x => x.value != 0);
            }
        }

        public class ExpendableWithSkill
        {
            public Guid skill;
        }

        public class EquipEffect
        {
            public int attack;
            public int defense;
            public int power;
            public int vitality;
            public int magic;
            public int speed;
            public int maxHitpoint;
            public int maxMagicpoint;
            public int elementAttack;
            public int dexterity;
            public int evasion;
            public int critical;
            public Guid attackAttribute;
            // 戦闘で攻撃したときのエフェクト (Particle)
            public Guid attackEffect;
        }

        public ItemKind kind = ItemKind.Normal;
        public Icon.Ref icon = new Icon.Ref();
        public Guid model;
        public int price;
        /// <summary>
        /// Defaults to at most 99 of this item.
        /// </summary>
        public int maxNum = 99;
        public bool availableInField = true;
        public bool availableInBattle = true;
        public EquipPos equipType = EquipPos.Weapon;
        // casts that can use or equip it; empty means everyone
        [XmlArrayItem("cast")]
        public List<Guid> availableCasts = new List<Guid>();
        /// <summary>
        /// These three may be null. IsExpandable and IsExpandableWithSkill check the matching one
        /// together with kind; nothing here checks equipEffect.
        /// </summary>
        public Expendable expendable;
        public ExpendableWithSkill expendableWithSkill;
        public EquipEffect equipEffect;

        [XmlIgnore]
        public Icon.Ref Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        [XmlIgnore]
        public bool IsExpandable
        {
            get
            {
                // An Expendable kind with a null expendable reports false, so once this is true,
                // expendable can be read without a null check.
                return kind == ItemKind.Expendable && expendable != null;
            }
        }

        [XmlIgnore]
        public bool IsExpandableWithSkill
        {
            get
            {
                return kind == ItemKind.ExpendableWithSkill && expendableWithSkill != null;
            }
        }

        [XmlIgnore]
        public bool IsWeapon
        {
            get
            {
                return kind == ItemKind.Weapon;
            }
        }

        [XmlIgnore]
        public bool IsArmor
        {
            get
            {
                return kind == ItemKind.Armor;
            }
        }

        // whether this item goes into that equipment slot (Hero.equipments index)
        public bool FitsSlot(int slot)
        {
            if (IsWeapon)
            {
                // A weapon fits only slot 0.
                return slot == (int)EquipPos.Weapon;
            }
            // Items that are neither weapons nor armor fit no slot.
            if (!IsArmor)
            {
                return false;
            }
            // Either accessory type fits both accessory slots, 4 and 5; for example, an item typed
            // Accessory2 may still go in slot 4.
            if (equipType == EquipPos.Accessory || equipType == EquipPos.Accessory2)
            {
                return slot == (int)EquipPos.Accessory || slot == (int)EquipPos.Accessory2;
            }
            // Other armor fits exactly the slot equal to its equipType number, e.g. Head fits slot
            // 3.
            return slot == (int)equipType;
        }
    }
}
