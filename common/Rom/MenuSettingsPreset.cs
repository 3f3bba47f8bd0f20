/*
 * Builds the default MenuItem lists for each PresetLayoutType. Create returns fixed window
 * rectangles for the map, member and dictionary layouts, and for any other type a single root item
 * from createRoot. For the main menu, that root gets nine command sub-items in a fixed order plus
 * a Close entry, each made by createSubItem so it stacks after the previous one and takes its size
 * from the parent. Every call builds new objects, so callers may change the result freely.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using static Mellero.Common.Rom.MenuSettings;

namespace Mellero.Common.Rom
{
    // レイアウトのプリセット: 旧データのレイアウトはこれに置き換わる
    internal static class MenuSettingsPreset
    {
        internal static List<MenuItem> Create(PresetLayoutType type)
        {
            // Only these three types get explicit rectangles; any other value falls through to
            // createRoot below.
            switch (type)
            {
                case PresetLayoutType.MapWindow:
                    // The arguments are x, y, width, height, so the map window is 600 by 400 at
                    // (480, 270).
                    return new List<MenuItem> { createWindow("map", 480, 270, 600, 400) };
                case PresetLayoutType.MemberWindow:
                    // The two panes share y, width and height. The second starts at x 680, and the
                    // first ends at 300 + 360 = 660, which leaves a 20-unit gap between them.
                    return new List<MenuItem> { createWindow("party", 300, 270, 360, 420), createWindow("reserve", 680, 270, 360, 420) };
                case PresetLayoutType.DictionaryWindow:
                    return new List<MenuItem> { createWindow("list", 300, 270, 360, 420), createWindow("description", 680, 270, 360, 420) };
            }
            return new List<MenuItem> { createRoot(type) };
        }

        private static MenuItem createWindow(string name, int x, int y, int width, int height)
        {
            var item = new MenuItem();
            item.name = name;
            item.pos = new Vector2(x, y);
            item.size = new Vector2(width, height);
            return item;
        }

        private static MenuItem createRoot(PresetLayoutType type)
        {
            var root = new MenuItem();
            // The enum name is the default root name; the MenuWindow case replaces it with "main".
            root.name = type.ToString();
            switch (type)
            {
                case PresetLayoutType.MenuWindow:
                    root.name = "main";
                    root.itemType = MenuItem.ItemType.Main;
                    root.subItemsLayoutType = MenuItem.SubItemsLayoutType.Vertical;
                    // The order of this array is the order of the commands in the vertical list.
                    foreach (var itemType in new[] { MenuItem.ItemType.Item, MenuItem.ItemType.Skill, MenuItem.ItemType.Equipment, MenuItem.ItemType.Member,
                        MenuItem.ItemType.Dictionary, MenuItem.ItemType.Map, MenuItem.ItemType.Save, MenuItem.ItemType.Config, MenuItem.ItemType.Exit })
                    {
                        root.subItems.Add(createSubItem(itemType));
                    }
                    // Close is an Other item whose action closes the window, added last after the
                    // nine commands.
                    var close = createSubItem(MenuItem.ItemType.Other);
                    close.actionType = MenuItem.ActionType.CloseWindow;
                    close.text = "Close";
                    root.subItems.Add(close);
                    break;
                case PresetLayoutType.MapDiscriptionWindow:
                    // Only the size is set; the position keeps the MenuItem default.
                    root.size = new Vector2(960, 48);
                    break;
                case PresetLayoutType.TitleWindow:
                // Title and game-start roots only switch to a vertical layout; their sub-item list
                // is left as MenuItem creates it.
                case PresetLayoutType.GamestartMenu:
                    root.subItemsLayoutType = MenuItem.SubItemsLayoutType.Vertical;
                    break;
            }
            return root;
        }

        private static MenuItem createSubItem(MenuItem.ItemType itemType)
        {
            var item = new MenuItem();
            item.itemType = itemType;
            // Each sub-item is placed relative to the one before it and sized from its parent, so
            // the order of the list decides the layout.
            item.posType = MenuItem.PosType.RelativeAsPrevious;
            item.sizeType = MenuItem.SizeType.BasedOnParent;
            return item;
        }
    }
}
