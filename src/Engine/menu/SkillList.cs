using System;
using System.Collections.Generic;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// 一人のメンバーのスキル一覧
    /// </summary>
    internal class SkillList : CommonWindow
    {
        internal class SkillData
        {
            internal NSkill skill;
            internal bool CanUse;
        }

        private const int ROW = 8;
        private SingleColumnPageSelector selector = new SingleColumnPageSelector(0, ROW);
        private int heroIndex;

        internal Dictionary<Guid, Texture> IconDic = new Dictionary<Guid, Texture>();
        internal List<SkillData> SkillDataList = new List<SkillData>();
        internal int Result = -1;

        internal int HeroIndex
        {
            get { return heroIndex; }
            set
            {
                heroIndex = value;
                CreateSkillDataList();
            }
        }

        internal NSkill SelectedSkill
        {
            get { return selector.Selected < SkillDataList.Count ? SkillDataList[selector.Selected].skill : null; }
        }

        internal void CreateDic(List<Hero> heroes)
        {
            foreach (var hero in heroes)
            {
                foreach (var skill in hero.skills)
                {
                    if (skill.icon.guId != Guid.Empty && !IconDic.ContainsKey(skill.icon.guId))
                    {
                        IconDic[skill.icon.guId] = Graphics.GetIconImgId(skill.icon.guId);
                    }
                }
            }
        }

        internal void ClearDic()
        {
            IconDic.Clear();
        }

        internal bool IsMultiPage()
        {
            return selector.IsMultiPage();
        }

        private void CreateSkillDataList()
        {
            SkillDataList.Clear();
            var hero = p.owner.Parent.owner.data.party.GetPlayer(heroIndex);
            if (hero != null)
            {
                foreach (var skill in hero.skills)
                {
                    SkillDataList.Add(new SkillData
                    {
                        skill = skill,
                        CanUse = skill.option.availableInField && (skill.friendEffect != null || skill.option.commonExec != Guid.Empty) &&
                            hero.hitpoint > skill.option.consumptionHitpoint && hero.magicpoint >= skill.option.consumptionMagicpoint,
                    });
                }
            }
            selector.Initialize(SkillDataList.Count, ROW);
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;
            if (p.owner.Parent.owner.data.system.cursorPosition != SystemData.CursorPosition.KEEP)
            {
                selector.Selected = 0;
            }
        }

        internal override void Unlock()
        {
            base.Unlock();
            Result = -1;
            CreateSkillDataList();
        }

        internal override void UpdateCallback()
        {
            Result = UpdateListSelection(selector);
        }

        internal override void DrawCallback()
        {
            if (SkillDataList.Count == 0)
            {
                p.textDrawer.DrawStringSoloColor(p.gs.glossary.noSkill, windowPos, innerWidth, TextDrawer.HorizontalAlignment.Center, color);
                return;
            }
            DrawListRows(selector, i => SkillDataList[i].skill.name + " " + p.gs.glossary.mp + SkillDataList[i].skill.option.consumptionMagicpoint);
        }
    }
}
