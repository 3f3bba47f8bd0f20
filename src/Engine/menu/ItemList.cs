using System;
using System.Collections.Generic;
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// 所持アイテムの一覧 (並びはパーティのアイテムの並び)
    /// </summary>
    internal class ItemList : CommonWindow
    {
        private const int ROW = 8;
        private SingleColumnPageSelector selector = new SingleColumnPageSelector(0, ROW);

        internal Dictionary<Guid, Texture> IconDic = new Dictionary<Guid, Texture>();
        internal int Result = -1;

        internal int Selected
        {
            get { return selector.Selected; }
            set { selector.Selected = value; }
        }

        private List<Party.ItemStack> Items
        {
            get { return p.owner.Parent.owner.data.party.Items; }
        }

        internal NItem SelectedItem
        {
            get { return Selected < Items.Count ? Items[Selected].item : null; }
        }

        internal void CreateDic(List<Party.ItemStack> items)
        {
            foreach (var stack in items)
            {
                AddIcon(stack.item.icon);
            }
        }

        internal void CreateDic(List<Hero> heroes)
        {
            foreach (var hero in heroes)
            {
                foreach (var equipment in hero.equipments)
                {
                    if (equipment != null)
                    {
                        AddIcon(equipment.icon);
                    }
                }
            }
        }

        private void AddIcon(Icon.Ref icon)
        {
            if (icon != null && icon.guId != Guid.Empty && !IconDic.ContainsKey(icon.guId))
            {
                IconDic[icon.guId] = Graphics.GetIconImgId(icon.guId);
            }
        }

        internal void ClearDic()
        {
            IconDic.Clear();
        }

        internal bool GetUsableOnField(NItem item)
        {
            return item.availableInField && (item.IsExpandable || item.IsExpandableWithSkill);
        }

        internal bool IsMultiPage()
        {
            return selector.IsMultiPage();
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;
            selector.Initialize(Items.Count, ROW);
            if (p.owner.Parent.owner.data.system.cursorPosition != SystemData.CursorPosition.KEEP)
            {
                Selected = 0;
            }
        }

        internal override void Unlock()
        {
            base.Unlock();
            Result = -1;
            selector.Initialize(Items.Count, ROW);
        }

        internal override void UpdateCallback()
        {
            selector.Initialize(Items.Count, ROW);
            Result = UpdateListSelection(selector);
        }

        internal override void DrawCallback()
        {
            if (Items.Count == 0)
            {
                p.textDrawer.DrawStringSoloColor(p.gs.glossary.noItem, windowPos, innerWidth, TextDrawer.HorizontalAlignment.Center, color);
                return;
            }
            DrawListRows(selector, i => Items[i].item.name + " x" + Items[i].num);
        }
    }
}
