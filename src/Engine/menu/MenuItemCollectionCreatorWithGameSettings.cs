/*
 * Builds the in-game menu's item collection from the menu settings in the game settings catalog.
 * Create walks the top-level settings items, keeps only those of Main type, and hands each one to
 * parseMainMenuItems. That method turns every visible sub-item into a positioned, sized MenuItem
 * and appends it to one shared collection. Each item's behaviour comes from getSelectType, which
 * maps the settings item type to a select-type object carrying its label text; for other item
 * types it uses the action type instead.
 */
using SharpKmyMath;
using Mellero.Common;
using Mellero.Common.Rom;
using RomMenuItem = Mellero.Common.Rom.MenuSettings.MenuItem;

namespace Mellero.Engine
{
    /// <summary>
    /// ゲームの設定にしたがったメニューアイテム群を作成するクラス。
    /// </summary>
    public class MenuItemCollectionCreatorWithGameSettings : IMenuItemCollectionCreator
    {
        /// <summary>
        /// Every Main item adds to the same collection, so sub-items of several Main items are
        /// appended one after another in settings order.
        /// </summary>
        public MenuItemCollectionReadResult Create()
        {
            var menuItemCollection = new MenuItemCollection();

            var menuSettings = Catalog.sInstance.getGameSettings().menuSettings;

            // Nothing below sets this to false, so every call returns a success status.
            bool status = true;

            foreach (RomMenuItem item in menuSettings.items)
            {
                // メインメニューのみ
                if (item.itemType != RomMenuItem.ItemType.Main)
                {
                    continue;
                }
                parseMainMenuItems(item, menuItemCollection);
            }

            return new MenuItemCollectionReadResult(menuItemCollection, status);
        }

        /// <summary>
        /// Positions are computed in one pass. Each sub-item is placed from its own absolute
        /// position or, failing that, from the last sub-item marked RelativeAsPrevious, which is
        /// held in reference.
        /// </summary>
        private void parseMainMenuItems(RomMenuItem main, MenuItemCollection result)
        {
            MenuItem reference = null;
            // 項目を作る
            foreach (RomMenuItem subItem in main.subItems)
            {
                // Hidden sub-items are skipped before layout, so they take no space and can never
                // become the reference for a later item.
                if (!subItem.visible)
                {
                    continue;
                }
                int x, y, width, height;

                MenuItem.SelectTypeBase selectType = getSelectType(subItem);


                // Both coordinates start at zero. A relative item keeps zero on the axis its
                // layout doesn't advance, and a relative item met before any reference sits at
                // 0,0.
                x = 0;
                y = 0;
                // BasedOnParent takes the Main item's shared base size; otherwise the item's own
                // size is truncated to int, so 120.9 becomes 120.
                if (subItem.sizeType == RomMenuItem.SizeType.BasedOnParent)
                {
                    width = main.subItemsBaseWidth;
                    height = main.subItemsBaseHeight;
                }
                else
                {
                    width = (int)subItem.size.X;
                    height = (int)subItem.size.Y;
                }
                if (subItem.posType == RomMenuItem.PosType.Absolute)
                {
                    x = (int)subItem.pos.X;
                    y = (int)subItem.pos.Y;
                }
                else if (reference != null)
                {
                    // Example, horizontal: a reference at PosX 0 with Width 100 puts this item at
                    // x 100, y 0. Vertical does the same on y using PosY and Height.
                    switch (main.subItemsLayoutType)
                    {
                        case RomMenuItem.SubItemsLayoutType.Horizontal:
                            x = reference.PosX + reference.Width;
                            break;
                        case RomMenuItem.SubItemsLayoutType.Vertical:
                            y = reference.PosY + reference.Height;
                            break;
                        // O_or_X and X_or_O leave the item at 0,0.
                        case RomMenuItem.SubItemsLayoutType.O_or_X:
                            break;
                        case RomMenuItem.SubItemsLayoutType.X_or_O:
                            break;
                    }
                }
                var menuItem = new MenuItem(x, y, width, height, selectType, subItem);

                result.Add(menuItem);

                // １つ前のアイテムの配置基準になる場合だけ記憶する
                if (subItem.posType == RomMenuItem.PosType.RelativeAsPrevious)
                {
                    reference = menuItem;
                }
            }
        }

        /// <summary>
        /// Returns a non-null select type in every case. The listed item types get the matching
        /// glossary term as their label. Every other item type falls through to a switch on
        /// actionType that uses the item's own text, and Nop or any unlisted action yields
        /// SelectTypeUnknown. With useText off, the label is an empty string.
        /// </summary>
        private MenuItem.SelectTypeBase getSelectType(RomMenuItem item)
        {
            MenuItem.SelectTypeBase selectType = null;
            // Fetched on each call; only its glossary terms are read.
            var gameSettings = Catalog.sInstance.getGameSettings();

            switch (item.itemType)
            {
                case RomMenuItem.ItemType.Item: // 所持品メニュー
                    {
                        selectType = new MenuItem.SelectTypeItem(item.useText ? gameSettings.glossary.item : "");
                        break;
                    }
                case RomMenuItem.ItemType.Skill: // 特技メニュー
                    {
                        selectType = new MenuItem.SelectTypeSkill(item.useText ? gameSettings.glossary.skill : "");
                        break;
                    }
                case RomMenuItem.ItemType.Equipment: // 装備メニュー
                    {
                        selectType = new MenuItem.SelectTypeEquipment(item.useText ? gameSettings.glossary.equipment : "");
                        break;
                    }
                case RomMenuItem.ItemType.Save: // セーブメニュー
                    {
                        selectType = new MenuItem.SelectTypeSave(item.useText ? gameSettings.glossary.save : "");
                        break;
                    }
                case RomMenuItem.ItemType.Exit: // タイトルへ戻るメニュー
                    {
                        selectType = new MenuItem.SelectTypeExit(item.useText ? gameSettings.glossary.exit : "");
                        break;
                    }
                case RomMenuItem.ItemType.Config: // 環境設定メニュー
                    {
                        selectType = new MenuItem.SelectTypeConfig(item.useText ? gameSettings.glossary.config : "");
                        break;
                    }
                case RomMenuItem.ItemType.Member: // メンバーメニュー
                    {
                        selectType = new MenuItem.SelectTypeMember(item.useText ? gameSettings.glossary.member : "");
                        break;
                    }
                case RomMenuItem.ItemType.Dictionary: // 図鑑メニュー
                    {
                        selectType = new MenuItem.SelectTypeDictionary(item.useText ? gameSettings.glossary.dictionary : "");
                        break;
                    }
                case RomMenuItem.ItemType.Map: // マップメニュー
                    {
                        selectType = new MenuItem.SelectTypeMap(item.useText ? gameSettings.glossary.map : "");
                        break;
                    }
                default:
                    {
                        // Reached for item types without a built-in case, so the action decides
                        // the behaviour and the label comes from item.text rather than the
                        // glossary.
                        switch (item.actionType)
                        {
                            case RomMenuItem.ActionType.Item: // 所持品メニューを開く
                                {
                                    selectType = new MenuItem.SelectTypeItem(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Skill: // 特技メニューを開く
                                {
                                    selectType = new MenuItem.SelectTypeSkill(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Equipment: // 装備メニューを開く
                                {
                                    selectType = new MenuItem.SelectTypeEquipment(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Save: // セーブメニューを開く
                                {
                                    selectType = new MenuItem.SelectTypeSave(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Exit: // タイトルへ戻る
                                {
                                    selectType = new MenuItem.SelectTypeExit(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Config: // 環境設定メニューを開く
                                {
                                    selectType = new MenuItem.SelectTypeConfig(item.useText ? item.text : "");
                                    break;
                                }
                            // CloseWindow and Var have no counterpart among the item-type cases
                            // above, so they are reachable only through actionType.
                            case RomMenuItem.ActionType.CloseWindow: // ウィンドウを閉じる
                                {
                                    selectType = new MenuItem.SelectTypeClose(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Var:
                                {
                                    selectType = new MenuItem.SelectTypeVariable(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Member: // メンバーメニュー
                                {
                                    selectType = new MenuItem.SelectTypeMember(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Dictionary: // 図鑑メニュー
                                {
                                    selectType = new MenuItem.SelectTypeDictionary(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Map: // マップメニュー
                                {
                                    selectType = new MenuItem.SelectTypeMap(item.useText ? item.text : "");
                                    break;
                                }
                            case RomMenuItem.ActionType.Nop: // 何もしない
                            default:
                                {
                                    selectType = new MenuItem.SelectTypeUnknown(item.useText ? item.text : "");
                                    break;
                                }
                        }
                        break;
                    }
            }
            return selectType;
        }
    }
}
