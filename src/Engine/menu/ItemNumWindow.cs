/*
 * Shows the selected stack's item name and count on one line, inset from the window corner by the
 * window padding. For example, a stack of 3 named Potion is drawn as "Potion x3".
 */
using Mellero.Common.GameData;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// 選んでいるアイテムの所持数を表示するウインドウ
    /// </summary>
    internal class ItemNumWindow : CommonWindow
    {
        internal Party.ItemStack Stack;
        internal Icon.Ref icon;
        internal Texture imgId;
        internal bool restMp;   // スキルのコストが足りない

        internal override void DrawCallback()
        {
            // Nothing is drawn until a stack that holds an item is assigned.
            if (Stack == null || Stack.item == null)
            {
                return;
            }
            var origin = windowPos - maxWindowSize / 2 + new Vector2(p.window.paddingLeft, p.window.paddingTop);
            p.textDrawer.DrawStringSoloColor(Stack.item.name + " x" + Stack.num, origin, innerWidth, TextDrawer.HorizontalAlignment.Left, color);
        }
    }
}
