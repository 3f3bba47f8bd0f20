/*
 * Gives Condition, a RomItem, its icon reference, a model id, a text color that defaults to white,
 * and a knocked-out marker.
 */
using System;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    public partial class Condition : RomItem
    {
        public Icon.Ref icon = new Icon.Ref();
        public Guid model;
        public Color textColor = Color.White;
        // the knocked-out condition (Hero.IsDeadCondition)
        public int deadCondition;
    }
}
