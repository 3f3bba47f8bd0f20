/*
 * Extends Cast with battle values kept for XML serialization, plus read-only accessors that expose
 * stored values under other names. The accessors are XmlIgnore, so those values are not written
 * twice.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    // 戦闘で使う値: 命中と回避、属性と状態異常への耐性、毒の強さ、攻撃のエフェクト
    public partial class Cast
    {
        public int Dexterity = GameData.Hero.DEFAULT_DEXTERITY;
        public int Recovery = GameData.Hero.DEFAULT_EVASION;
        public int poisonDamagePercent = 10;
        public Guid attackEffect;
        /// <summary>
        /// Each list entry is written as an attribute element, and each entry of the list below as
        /// a condition element.
        /// </summary>
        [XmlArrayItem("attribute")]
        public List<AttributeInfo> AttrDefenceList = new List<AttributeInfo>();
        [XmlArrayItem("condition")]
        public List<ConditionInfo> ResistantList = new List<ConditionInfo>();

        /// <summary>
        /// Widens the stored int to float, so 10 reads as 10.0. Only the int field is saved.
        /// </summary>
        [XmlIgnore]
        public float PoisonDamagePercent
        {
            get
            {
                return poisonDamagePercent;
            }
        }

        [XmlIgnore]
        public int exp
        {
            get
            {
                return EXP;
            }
        }

        [XmlIgnore]
        public int money
        {
            get
            {
                return Money;
            }
        }
    }

    public class AttributeInfo
    {
        public Guid attribute;
        public int value;
    }

    public class ConditionInfo
    {
        public Guid condition;
        public int value;
    }
}
