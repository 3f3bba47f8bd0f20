using System;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    public class Condition : RomItem
    {
        public Icon.Ref icon = new Icon.Ref();
        public Guid model;
        public Color textColor = Color.White;
        // the knocked-out condition (Hero.IsDeadCondition)
        public bool deadCondition;
    }
}
