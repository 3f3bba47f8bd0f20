/*
 * Runs the in-game menu as a stack of screens whose drawers come from the game's layout settings.
 * Initialize builds the main menu and one screen per supported action type. Show puts the main
 * menu alone on the stack. Update then runs only the top screen each frame and acts on the screen
 * it returns: the same one stays, null closes everything, one lower on the stack pops back to it,
 * and any other is pushed. Draw paints the stack from the bottom up. The Select properties carry
 * the chosen hero, item type, category and item for the screens, which each hold this controller.
 */
using System.Collections.Generic;
using System.Linq;
using Mellero.Common;
using Mellero.Common.GameData;
using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// ゲーム設定のレイアウトで描くメニュー．画面は StateLayout* のステート，
    /// 各ステートの LayoutDrawer は用途（LayoutNode.Usage）の合うレイアウトから作る．
    /// </summary>
    internal class LayoutMenuController : MenuControllerBase
    {
        LayoutMenuControllerState mainMenu;
        /// <summary>
        /// Holds only action types whose layout was found, so GetMenuControllerState(action) gives
        /// null for the rest, e.g. CONFIG when no layout has the config usage.
        /// </summary>
        Dictionary<MenuSettings.MenuItem.ActionTypes, LayoutMenuControllerState> states;
        // 開いている画面（先頭がメインメニュー，末尾が操作中）
        List<LayoutMenuControllerState> openStates = new List<LayoutMenuControllerState>();

        internal GameMain GameMain { get { return Parent.owner; } }
        internal Cast SelectCast { get; set; }
        internal Hero SelectHero { get; set; }
        internal ItemType SelectItemType { get; set; }
        internal int SelectEquipmentCategoryIndex { get; set; }
        internal Party.ItemStack SelectItem { get; set; }

        internal override void Initialize()
        {
            // Unlike the other screens, the main menu is kept even when no layout has the mainMenu
            // usage; its drawer is then null and the state's calls skip it through ?.
            mainMenu = new StateLayoutMainMenu(this, CreateLayoutDrawer(LayoutProperties.LayoutNode.UsageInGame.mainMenu));
            states = new Dictionary<MenuSettings.MenuItem.ActionTypes, LayoutMenuControllerState>();
            AddState(MenuSettings.MenuItem.ActionTypes.EQUIPMENT_CATEGORY, new StateLayoutEquipmentSelectCategory(this), LayoutProperties.LayoutNode.UsageInGame.equipmentCategory);
            AddState(MenuSettings.MenuItem.ActionTypes.EQUIPMENT_ITEM, new StateLayoutEquipmentSelectItem(this), LayoutProperties.LayoutNode.UsageInGame.equipmentItem);
            AddState(MenuSettings.MenuItem.ActionTypes.DICTIONARY, new StateLayoutDictionary(this), LayoutProperties.LayoutNode.UsageInGame.dictionary);
            AddState(MenuSettings.MenuItem.ActionTypes.CONFIG, new StateLayoutConfig(this), LayoutProperties.LayoutNode.UsageInGame.config);
            SelectItemType = ItemType.MAX;
            SelectEquipmentCategoryIndex = -1;
        }

        /// <summary>
        /// Attaches the drawer first and registers the state only if a drawer was made, so a screen
        /// with no layout is dropped. The indexer lets a later call for the same action replace an
        /// earlier one.
        /// </summary>
        void AddState(MenuSettings.MenuItem.ActionTypes action, LayoutMenuControllerState state, LayoutProperties.LayoutNode.UsageInGame usage)
        {
            state.LayoutDrawer = CreateLayoutDrawer(usage);
            if (state.LayoutDrawer != null)
            {
                states[action] = state;
            }
        }

        /// <summary>
        /// Prefers the first layout with this usage that is marked UseInGame, else the first of
        /// any. With A (not in game) and B (in game) it picks B; with only A it picks A; with none
        /// it returns null.
        /// </summary>
        LayoutDrawer CreateLayoutDrawer(LayoutProperties.LayoutNode.UsageInGame usage)
        {
            var nodes = GameMain.catalog.getLayoutProperties().FindAllLayoutsWithUsage(usage);
            var node = nodes.FirstOrDefault(x => x.UseInGame) ?? nodes.FirstOrDefault();
            return node == null ? null : new LayoutDrawer(GameMain, GameMain.catalog, node.MenuSettings, false);
        }

        internal LayoutMenuControllerState GetMenuControllerState(MenuSettings.MenuItem.ActionTypes action)
        {
            LayoutMenuControllerState state;
            return states.TryGetValue(action, out state) ? state : null;
        }

        internal override MenuControllerState GetMenuControllerState(State state, bool isBack)
        {
            return null;
        }

        internal override void Update()
        {
            if (openStates.Count == 0)
            {
                return;
            }
            var current = openStates[openStates.Count - 1];
            var next = current.Update();
            if (next == current)
            {
                return;
            }
            // Closing from any screen empties the stack at once, main menu included, so isVisible
            // turns false.
            if (next == null)
            {
                openStates.Clear();
                return;
            }
            // A screen already on the stack means going back, and all screens above it are
            // removed. For example, [main, category, item] with next = main gives index 0 and
            // RemoveRange(1, 2).
            int index = openStates.IndexOf(next);
            if (index >= 0)
            {
                // 戻る（戻り先のロックはステートが外す）
                openStates.RemoveRange(index + 1, openStates.Count - index - 1);
                return;
            }
            // A new screen links back to the current one, which UpdateGameContent follows
            // downward. The current one is locked before the new one begins.
            next.PreviousState = current;
            current.Lock();
            openStates.Add(next);
            next.Begin();
        }

        internal override void Draw()
        {
            foreach (var state in openStates)
            {
                state.Draw();
            }
        }

        internal override void Show()
        {
            Parent.M?.LockControl();
            Parent.M?.ExclusionAllEvents();
            var party = GameMain.data.party;
            SelectHero = party.PlayerCount > 0 ? party.Players[0] : null;
            mainMenu.PreviousState = null;
            openStates.Clear();
            openStates.Add(mainMenu);
            // Needed because a main menu that was covered when the menu last closed is still
            // locked: closing clears the stack without unlocking it.
            mainMenu.UnLock();
            mainMenu.Begin();
        }

        internal override void goToClose()
        {
            Parent.M?.UnlockControl();
            Parent.M?.ExclusionAllEvents(null, false);
        }

        internal override void ShowSaveScreen()
        {
        }

        internal override bool IsClosing()
        {
            return openStates.Count > 0;
        }

        internal override bool isVisible()
        {
            return openStates.Count > 0;
        }

        internal override void UseSkill(Hero user, int target, NSkill skill)
        {
        }

        internal override bool UseItem(int target, Party.ItemStack itemStack)
        {
            return false;
        }

        internal override void ShowBottomWindows()
        {
        }

        internal override void HideBottomWindows()
        {
        }

        internal override void EnableSideInput()
        {
        }

        internal override void DisableSideInput()
        {
        }

        internal override void UpdateCloseAndSideInput()
        {
        }

        internal override void DrawCloseAndSideInput()
        {
        }

        internal override void ResetCloseAndSideInput()
        {
        }

        internal override bool IsTouchedClose()
        {
            return false;
        }

        internal override bool IsTouchedLeft()
        {
            return false;
        }

        internal override bool IsTouchedRight()
        {
            return false;
        }
    }
}
