/*
 * Holds the Condition fields used when old status conditions are converted, plus a fixed table of
 * Guids for the predefined conditions. Slip damage has separate battle and map settings; each has
 * a cycle, a type (Fixed or PrecentMax) and a parameter.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    // 旧バージョンの状態異常 (毒・睡眠・麻痺・死亡・混乱・魅了) を作るときに使う項目
    public partial class Condition
    {
        /// <summary>
        /// Each entry is a fixed id rather than a generated one, so the same id comes back on every
        /// run.
        /// </summary>
        public static readonly Guid[] predefinedConditions =
        {
            new Guid("c0000000-0000-0000-0000-000000000001"),
            new Guid("c0000000-0000-0000-0000-000000000002"),
            new Guid("c0000000-0000-0000-0000-000000000003"),
            new Guid("c0000000-0000-0000-0000-000000000004"),
            new Guid("c0000000-0000-0000-0000-000000000005"),
            new Guid("c0000000-0000-0000-0000-000000000006"),
        };

        public enum StackType
        {
            Off,
            OnlyOne,
        }

        public enum SlipDamageType
        {
            Fixed,
            PrecentMax,
        }

        /// <summary>
        /// OnlyOne by default; Off is the only other choice.
        /// </summary>
        public StackType stack = StackType.OnlyOne;
        public bool battleFinished;
        public Color windowColor = Color.White;
        public int slipDamage;
        public int battleSlipDamageCycle;
        public SlipDamageType battleSlipDamageType = SlipDamageType.Fixed;
        public int battleSlipDamageParam;
        public int mapSlipDamageCycle;
        public SlipDamageType mapSlipDamageType = SlipDamageType.Fixed;
        public int mapSlipDamageParam;
        public string messageForContinue = "";
        public string messageForFinished = "";
        public string messageForAlly = "";
        public string motion = "";
        public int actionDisabled;
        public int damageValue;
        public int probabilityRate;
        public int expRate;
        public int attack;
        /// <summary>
        /// None by default, so attack has no target until data sets one.
        /// </summary>
        public TargetType attackTarget = TargetType.None;
        public Guid effect;
        /// <summary>
        /// Each Guid is written as a guid element.
        /// </summary>
        [XmlArrayItem("guid")]
        public List<Guid> releaseConditions = new List<Guid>();
    }
}
