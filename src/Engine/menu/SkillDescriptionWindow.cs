using System;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// 選んでいるスキルの説明
    /// </summary>
    internal class SkillDescriptionWindow : CommonWindow
    {
        private string description = "";

        internal Guid CurrentSkillGuid { get; private set; }

        internal void CreateDescriptionFromHeroAndSkill(Hero hero, NSkill skill, SkillList skillList, bool canUse)
        {
            CurrentSkillGuid = skill == null ? Guid.Empty : skill.guId;
            description = skill == null ? "" : skill.description;
        }

        internal override void DrawCallback()
        {
            var origin = windowPos - maxWindowSize / 2 + new Vector2(p.window.paddingLeft, p.window.paddingTop);
            p.textDrawer.DrawStringSoloColor(description, origin, innerWidth, TextDrawer.HorizontalAlignment.Left, color);
        }
    }
}
