/*
 * Runs the top-level menu list. The owner clears and refills the items with ClearDrawData and
 * AddMenuDrawData, and Show clamps the cursor into the new list. Each UpdateCallback moves the
 * cursor past disabled entries, then writes into result the chosen item's select state, -2 for
 * closing, or -1 when nothing was chosen.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// メニューのメイン項目 (アイテム、スキル、装備...) を選ぶウインドウ
    /// </summary>
    internal class MainMenu : CommonWindow
    {
        private List<MenuItem> menuItems = new List<MenuItem>();
        private int selected;

        internal int result = -1;

        internal void ClearDrawData()
        {
            menuItems.Clear();
            // With the KEEP cursor setting, the previous position survives a refill, and Show
            // clamps it if the list got shorter.
            if (p.owner.Parent.owner.data.system.cursorPosition != Common.GameData.SystemData.CursorPosition.KEEP)
            {
                selected = 0;
            }
        }

        internal void AddMenuDrawData(MenuItem menuItem)
        {
            menuItems.Add(menuItem);
        }

        internal override void Show()
        {
            base.Show();
            result = -1;
            // Clamps the cursor to 0..Count-1; for example, selected 6 with 4 items becomes 3, and
            // an empty list gives 0.
            selected = System.Math.Min(selected, System.Math.Max(0, menuItems.Count - 1));
        }

        internal override void Unlock()
        {
            base.Unlock();
            result = -1;
        }

        internal override void UpdateCallback()
        {
            result = -1;
            if (menuItems.Count == 0)
            {
                return;
            }

            int prevSelected = selected;
            int step = 0;
            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
            {
                // Adding Count-1 modulo Count steps back one with wrap-around; for example, with 5
                // items, 0 becomes 4.
                step = menuItems.Count - 1;
            }
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
            {
                step = 1;
            }
            // 無効な項目は飛ばす
            for (int i = 0; step != 0 && i < menuItems.Count; i++)
            {
                // At most Count steps are tried. If every item is disabled, the cursor goes all
                // the way round and ends where it started.
                selected = (selected + step) % menuItems.Count;
                if (menuItems[selected].Enabled)
                {
                    break;
                }
            }
            if (prevSelected != selected)
            {
                Audio.PlaySound(p.owner.Parent.owner.se.select);
            }

            // Decide is checked after movement in the same frame, so it applies to the item the
            // cursor just landed on.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
            {
                var item = menuItems[selected];
                // A disabled or Unknown item only plays the cancel sound and leaves result at -1.
                if (!item.Enabled || item.Select.State == MenuItem.SelectTypeBase.Unknown)
                {
                    Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                }
                else if (item.Select.State == (int)MenuControllerBase.State.HIDE)
                {
                    // 閉じる項目はキャンセルと同じ
                    result = -2;
                }
                else
                {
                    StateChangeVariable.lastSelected = item;
                    result = item.Select.State;
                }
            }
            else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU))
            {
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                result = -2;
            }
        }

        internal override void DrawCallback()
        {
            var origin = windowPos - maxWindowSize / 2 + new Vector2(p.window.paddingLeft, p.window.paddingTop);
            for (int i = 0; i < menuItems.Count; i++)
            {
                var item = menuItems[i];
                var pos = origin + new Vector2(item.PosX, item.PosY);
                (i == selected ? p.selBox : p.unselBox).Draw(pos, new Vector2(item.Width, item.Height), color);
                // Disabled text halves the red, green and blue of the window color and keeps its
                // alpha; for example, opaque white becomes (127, 127, 127, 255).
                var textColor = item.Enabled ? color : new Color(color.R / 2, color.G / 2, color.B / 2, (int)color.A);
                p.textDrawer.DrawStringSoloColor(item.Text, pos, item.Width, TextDrawer.HorizontalAlignment.Left, textColor);
            }
        }
    }
}
