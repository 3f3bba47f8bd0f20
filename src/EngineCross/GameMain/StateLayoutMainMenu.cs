/*
 * Runs the main menu state. On entry it sets content properties, refreshes the shared game
 * content, plays a sound, and enables or greys the save entry depending on whether saving is
 * available. On each update it does one of three things: it leaves the state when nothing is
 * visible or animating, closes the menu on cancel, or switches to the state the controller maps to
 * the selected action when a key or touch decision is made. Input is acted on only while something
 * is visible and no in/out animation is running.
 */
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// メインメニュー表示中ステート．メニューを閉じる操作や，各サブメニューへの遷移条件のチェックを行う．
    /// </summary>
    class StateLayoutMainMenu : LayoutMenuControllerState
    {
        /// <summary>
        /// Created once per state instance and refreshed on every entry, rather than rebuilt each
        /// time.
        /// </summary>
        AbstractRenderObject.GameContent gameContent;

        public StateLayoutMainMenu(LayoutMenuController menuController, LayoutDrawer mainMenu) : base(menuController, mainMenu)
        {
            gameContent = new AbstractRenderObject.GameContent();
        }

        protected override void BeginCallback()
        {
            if (LayoutDrawer == null)
                return;
            LayoutDrawer.ConfigureContentProperty(-1);
            LayoutDrawer.ConfigureContentProperty(menuController.Parent.owner.data.party.PlayerCount, 1);
            LayoutDrawer.UpdateGameContent(gameContent);
            Audio.PlaySound(menuController.GameMain.se.item);

            var aros = LayoutDrawer.getRenderObjects();
            // セーブメニュー
            foreach (var aro in aros)
            {
                // Only render objects whose action, checked together with their children, is SAVE
                // are processed here.
                if (aro.GetActionWithChildern() != MenuSettings.MenuItem.ActionTypes.SAVE)
                    continue;

                var menuContainer = aro.Parent as MenuContainer;
                if (menuContainer == null)
                    continue;

                {
                    var pageEnable = GameMain.instance.data.system.saveAvailable;
                    var index = aro.Index;
                    // The save entry's sub-panel is toggled at its own index within the parent
                    // container.
                    menuContainer.EnableSubPanelWithChildern(pageEnable, index);
                    {
                        var rs = new AbstractRenderObject.RenderStatus(Microsoft.Xna.Framework.Color.Gray);
                        // When saving is unavailable, this index is added to the grey render
                        // status, so only that entry is drawn greyed. When saving is available,
                        // the list stays empty.
                        if (!pageEnable)
                            rs.indices.Add(index);
                        menuContainer.ChangeSubMenuContainerRenderStatus(rs, false);
                    }
                }
            }
        }

        protected override void EndCallBack()
        {
        }

        protected override LayoutMenuControllerState UpdateCallback()
        {
            // With no qualifying input the state returns itself and stays active.
            LayoutMenuControllerState result = this;

            if (LayoutDrawer == null)
                return result;

            if (!LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
            {
                // Returning null and clearing PreviousState leaves the main menu state entirely
                // instead of falling back to an earlier one.
                result = null;
                PreviousState = null;
            }
            else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
            {
                Audio.PlaySound(menuController.GameMain.se.cancel);

                End();
                menuController.goToClose();
            }
            else if ((Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || LayoutDrawer.HaveDecidedByTouch()) && LayoutDrawer.IsAnytingVisible() && !LayoutDrawer.IsAnytingInOutAnimating())
            {
                result = menuController.GetMenuControllerState(LayoutDrawer.GetSelectAction());
                // If the selected action maps to no state, the menu stays as it is and no decide
                // sound plays.
                if (result == null)
                    return this;
                Audio.PlaySound(menuController.GameMain.se.decide);
            }
            return result;
        }

        protected override void DrawCallback()
        {
        }
    }
}
