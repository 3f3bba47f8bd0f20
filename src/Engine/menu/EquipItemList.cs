/*
 * Builds and shows the held items that fit one equipment slot for Hero. CreateEquipments rebuilds
 * EquipmentDataList from the party's items, resizes the page selector, and resets the cursor and
 * Result. UpdateCallback then reports the chosen row through Result using the shared
 * list-selection helper. Both p and Hero must be set before CreateEquipments runs.
 */
using System;
using System.Collections.Generic;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// 装備欄に入れられる所持品の一覧 (先頭は「外す」)
    /// </summary>
    internal class EquipItemList : CommonWindow
    {
        internal class EquipmentData
        {
            internal NItem item;
            /// <summary>
            /// True when the item lists no allowed casts, or when its list includes this hero.
            /// </summary>
            internal bool CanChange;
        }

        private const int ROW = 8;
        private SingleColumnPageSelector selector = new SingleColumnPageSelector(0, ROW);

        internal Dictionary<Guid, Texture> IconDic;
        internal Cast Hero;
        internal List<EquipmentData> EquipmentDataList = new List<EquipmentData>();
        internal int Result = -1;

        internal NItem SelectedEquipment
        {
            // Returns null both for the remove entry at index 0 and when the cursor is past the
            // end of the list.
            get { return selector.Selected < EquipmentDataList.Count ? EquipmentDataList[selector.Selected].item : null; }
        }

        internal void CreateEquipments(ItemType itemType)
        {
            EquipmentDataList.Clear();
            // Row 0 is a null item with CanChange true, drawn using the glossary's remove-item
            // label.
            EquipmentDataList.Add(new EquipmentData { item = null, CanChange = true });
            foreach (var stack in p.owner.Parent.owner.data.party.Items)
            {
                // Fitting stacks keep the order of the party's item list, shifted down one row by
                // the remove entry.
                if (stack.item.FitsSlot((int)itemType))
                {
                    EquipmentDataList.Add(new EquipmentData
                    {
                        item = stack.item,
                        CanChange = stack.item.availableCasts.Count == 0 || stack.item.availableCasts.Contains(Hero.guId),
                    });
                }
            }
            selector.Initialize(EquipmentDataList.Count, ROW);
            selector.Selected = 0;
            Result = -1;
        }

        internal bool IsMultiPage()
        {
            return selector.IsMultiPage();
        }

        internal override void Show()
        {
            base.Show();
            Result = -1;
        }

        // 消えていく間に同じ選択をもう一度装備させない
        internal override void Hide()
        {
            base.Hide();
            Result = -1;
        }

        internal override void UpdateCallback()
        {
            Result = UpdateListSelection(selector);
        }

        internal override void DrawCallback()
        {
            DrawListRows(selector, i => EquipmentDataList[i].item == null ? p.gs.glossary.removeItem : EquipmentDataList[i].item.name);
        }
    }
}
