/*
 * Skill data stored as XML. Each skill is created with an Option block holding its target, its
 * costs and where it may be used, and may have a FriendEffect describing what it does to allies,
 * which can be null. ConsumptionHitpoint and ConsumptionMagicpoint read their values from option.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Resource;

namespace Mellero.Common.Rom
{
    public partial class NSkill : RomItem
    {
        public class Option
        {
            public TargetType target = TargetType.FriendOnly;
            public int consumptionHitpoint;
            public int consumptionMagicpoint;
            public bool onlyForDown;
            public bool availableInField = true;
            public bool availableInBattle = true;
            public Guid commonExec;
        }

        public class FriendEffect
        {
            public bool down;
            public int hitpoint;
            public int hitpointPercent;
            public int hitpoint_magicParcent;
            public int hitpoint_powerParcent;
            /// <summary>
            /// The formula text starts empty rather than null.
            /// </summary>
            public string hitpointFormula = "";
            public int magicpoint;
            public int magicpointPercent;
            public Guid AttributeGuid;
            [XmlArrayItem("recovery")]
            public List<ConditionRecovery> RecoveryList = new List<ConditionRecovery>();
        }

        public Icon.Ref icon = new Icon.Ref();
        /// <summary>
        /// Created with the skill so the consumption properties can read it; if it is set to null,
        /// those properties throw.
        /// </summary>
        public Option option = new Option();
        public FriendEffect friendEffect;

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
        public int ConsumptionHitpoint
        {
            get
            {
                return option.consumptionHitpoint;
            }
        }

        [XmlIgnore]
        public int ConsumptionMagicpoint
        {
            get
            {
                return option.consumptionMagicpoint;
            }
        }
    }
}
