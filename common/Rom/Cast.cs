using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Resource;

namespace Mellero.Common.Rom
{
    public class Cast : RomItem
    {
        public const int EQUIP_SLOTS = 6;

        public bool enemy;
        public Guid graphic;
        public Guid face;
        public Icon.Ref icon = new Icon.Ref();
        public float levelGrowthRate = 1;
        public int Level = 1;
        public int HP = 100;
        public int MP = 10;
        public int Power = 10;
        public int Vitality = 10;
        public int Magic = 10;
        public int Speed = 10;
        public int EXP;
        public int Money;

        public Guid EquipWeapon;
        public Guid EquipArm;
        public Guid equipHead;
        public Guid EquipBody;
        public Guid[] EquipAccessory = new Guid[2];
        // slots (Hero.equipments indices) the player may not change
        public List<int> fixEquipments = new List<int>();

        public Guid EvolutionItem;
        public int EvolutionLevel;
        public Guid EvolutionVisual;

        [XmlArrayItem("skill")]
        public List<SkillInfo> availableSkills = new List<SkillInfo>();
        [XmlArrayItem("drop")]
        public List<DropInfo> dropItems = new List<DropInfo>();

        [XmlIgnore]
        public Guid Graphic
        {
            get
            {
                return graphic;
            }
            set
            {
                graphic = value;
            }
        }

        [XmlIgnore]
        public int level
        {
            get
            {
                return Level;
            }
            set
            {
                Level = value;
            }
        }

        [XmlIgnore]
        public int magic
        {
            get
            {
                return Magic;
            }
            set
            {
                Magic = value;
            }
        }

        [XmlIgnore]
        public int speed
        {
            get
            {
                return Speed;
            }
            set
            {
                Speed = value;
            }
        }

        // the initial equipment in the order of Hero.equipments
        public Guid[] GetInitialEquipments()
        {
            var accessory = EquipAccessory ?? new Guid[0];
            return new Guid[]
            {
                EquipWeapon, EquipArm, EquipBody, equipHead,
                accessory.Length > 0 ? accessory[0] : Guid.Empty,
                accessory.Length > 1 ? accessory[1] : Guid.Empty,
            };
        }
    }
}
