/*
 * Records in the older data format: heroes and monsters sharing HeroMonsterBase, plus old items,
 * skills, attributes, render settings and third-person camera settings. Item is written to XML
 * under the type name OldItem, and its equipType reuses NItem.EquipPos. ThirdPersonCameraSettings
 * provides both its field defaults and a first-person preset.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Resource;

namespace Mellero.Common.Rom
{
    // 旧バージョンのデータ: DataConverter が Cast / NItem / NSkill に置き換える
    public class Hero : HeroMonsterBase
    {
    }

    public class Monster : HeroMonsterBase
    {
        public int exp;
        public int money;
        [XmlArrayItem("drop")]
        public List<DropInfo> dropItems = new List<DropInfo>();
    }

    public class HeroMonsterBase : RomItem
    {
        public Guid graphic;
        public Guid face;
        public Icon.Ref icon = new Icon.Ref();
        public int level = 1;
        /// <summary>
        /// The base stats start at level 1 with 100 hp, 10 mp and 10 for each of the other four
        /// stats.
        /// </summary>
        public int hp = 100;
        public int mp = 10;
        public int power = 10;
        public int vitality = 10;
        public int magic = 10;
        public int speed = 10;
        public Guid weapon;
        public Guid shield;
        public Guid armor;
        public Guid head;
        [XmlArrayItem("skill")]
        public List<SkillInfo> skills = new List<SkillInfo>();
        public Guid sourceEvent;

        /// <summary>
        /// Looks up the event through Cast.getSourceEvent, passing this record's sourceEvent and
        /// its own guId.
        /// </summary>
        public Event getSourceEvent(Catalog catalog)
        {
            return Cast.getSourceEvent(catalog, sourceEvent, guId);
        }
    }

    /// <summary>
    /// XmlType makes the XML type name OldItem rather than Item.
    /// </summary>
    [XmlType("OldItem")]
    public class Item : RomItem
    {
        public enum Kind
        {
            Normal,
            Expendable,
            Weapon,
            Armor,
        }

        public Kind kind = Kind.Normal;
        public Icon.Ref icon = new Icon.Ref();
        public int price;
        public int recoverHp;
        public int recoverMp;
        public int attack;
        public int defense;
        public NItem.EquipPos equipType = NItem.EquipPos.Weapon;
    }

    public class Skill : RomItem
    {
        public Icon.Ref icon = new Icon.Ref();
        public TargetType target = TargetType.FriendOnly;
        public int consumptionMp;
        public int recoverHp;
        public bool availableInField = true;
        public bool availableInBattle = true;
    }

    public class Attribute : RomItem
    {
        /// <summary>
        /// Eight fixed GUIDs for the built-in attributes, shared by every instance through this
        /// static array.
        /// </summary>
        public static readonly Guid[] predefinedAttributes =
        {
            new Guid("a0000000-0000-0000-0000-000000000001"),
            new Guid("a0000000-0000-0000-0000-000000000002"),
            new Guid("a0000000-0000-0000-0000-000000000003"),
            new Guid("a0000000-0000-0000-0000-000000000004"),
            new Guid("a0000000-0000-0000-0000-000000000005"),
            new Guid("a0000000-0000-0000-0000-000000000006"),
            new Guid("a0000000-0000-0000-0000-000000000007"),
            new Guid("a0000000-0000-0000-0000-000000000008"),
        };

        public Icon.Ref icon = new Icon.Ref();
    }

    public class RenderSettings : RomItem
    {
        public Guid Reflection;
        public Guid lut;
    }

    // 三人称カメラの設定 (旧カメラ): 角度は度、注視点から distance 離れる
    public class ThirdPersonCameraSettings
    {
        public Microsoft.Xna.Framework.Vector3 angle;
        public Microsoft.Xna.Framework.Vector3 offset;
        /// <summary>
        /// The defaults are a 30-degree field of view at distance 10 from the point of focus.
        /// </summary>
        public float fov = 30;
        public float distance = 10;
        public float nearClip = 0.1f;
        public float eyeHeight = 1;

        /// <summary>
        /// First-person preset: distance 0.1 puts the camera almost on the point of focus, with a
        /// wider 45-degree view and eye height 1.5. Angle and offset stay zero.
        /// </summary>
        public static ThirdPersonCameraSettings getDefaultForFps()
        {
            var cam = new ThirdPersonCameraSettings();
            cam.distance = 0.1f;
            cam.fov = 45;
            cam.eyeHeight = 1.5f;
            return cam;
        }
    }
}
