/*
 * Defines menu controller states. In each one, Begin sets up its windows, Update runs one frame
 * and returns the state to use next, and End restores the main menu. StateChangeVariable does all
 * its work in a single Update: it writes a number into a game variable from the last selected
 * item, then closes the menu. The dictionary, map and member states share one pattern. Begin plays
 * the decide sound, locks the main menu, dims it with DiluteAlpha(2) and shows a sub-window.
 * Update hands back the MAIN state once that window reports it is hidden. End unlocks, restores
 * alpha 1 and hides the window.
 */
using SharpKmyMath;

namespace Mellero.Engine
{
    #region ステートクラス定義
    internal class StateChangeVariable : MenuControllerState
    {
        MainMenu mainMenu;

        /// <summary>
        /// Static, so it is shared by every instance. Update dereferences it without a null check,
        /// so it must be assigned before this state's Update runs.
        /// </summary>
        internal static MenuItem lastSelected = null; // 直前に選択したアイテム（ステート引数として使いたいが、仕組みを作ってられない）

        internal StateChangeVariable(MainMenu mainMenu)
        {
            this.mainMenu = mainMenu;
        }

        internal override void Begin()
        {
        }

        /// <summary>
        /// Undoes a lock and dim that this state's own Begin does not apply.
        /// </summary>
        internal override void End()
        {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
        }

        /// <summary>
        /// In one frame, writes the item's actionInputNumber into its actionTargetVariable, plays
        /// the decide sound, unlocks, asks the owner to close the menu and returns null instead of
        /// this state.
        /// </summary>
        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            mainMenu.p.owner.Parent.owner.data.system.SetVariable(lastSelected.Def.actionTargetVariable, lastSelected.Def.actionInputNumber);
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0);
            mainMenu.Unlock();
            mainMenu.p.owner.goToClose();
            return null;
        }

        internal override void Draw() {
            mainMenu.Draw();
        }

    }
    internal class StateDictionary : MenuControllerState
    {
        MainMenu mainMenu;
        DictionarySelectWindow dictionarySelectWindow;
        DictionaryDescriptionWindow dictionaryDescriptionWindow;

        internal StateDictionary(MainMenu mainMenu, DictionarySelectWindow dictionarySelectWindow, DictionaryDescriptionWindow dictionaryDescriptionWindow)
        {
            this.mainMenu = mainMenu;
            this.dictionarySelectWindow = dictionarySelectWindow;
            this.dictionaryDescriptionWindow = dictionaryDescriptionWindow;
        }

        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0.0f);
            mainMenu.Lock();
            // End reverses this dim with DiluteAlpha(1), so Begin and End must stay paired.
            mainMenu.DiluteAlpha(2);
            mainMenu.p.owner.EnableSideInput();
            dictionarySelectWindow.DiluteAlpha(1);
            dictionarySelectWindow.Show();

            dictionaryDescriptionWindow.DiluteAlpha(1);
            dictionaryDescriptionWindow.Show();

            // Builds the description for the initial selection so that the window is filled before
            // the first Update.
            dictionaryDescriptionWindow.ReCreateDictionryDescription(dictionarySelectWindow.GetSelectCast());
        }

        internal override void End()
        {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            mainMenu.p.owner.DisableSideInput();

            dictionarySelectWindow.Hide();
            dictionaryDescriptionWindow.Hide();
        }

        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            dictionarySelectWindow.Update();
            // Rebuilt every frame from the current selection, so the description follows cursor
            // moves without extra change tracking.
            dictionaryDescriptionWindow.ReCreateDictionryDescription(dictionarySelectWindow.GetSelectCast());
            dictionaryDescriptionWindow.Update();
            MenuControllerState state = this;

            int result = dictionarySelectWindow.Result;

            // Once the select window is hidden, control returns to the MAIN state. A result of -2
            // while it is still shown calls End directly, which hides both windows, yet this state
            // is still returned for the current frame.
            if (dictionarySelectWindow.windowState == DictionarySelectWindow.WindowState.HIDE_WINDOW)
            {
                state = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
            }
            else if (dictionarySelectWindow.windowState == DictionarySelectWindow.WindowState.SHOW_WINDOW)
            {
                if (result == -2)
                {
                    End();
                }
            }

            return state;
        }

        internal override void Draw() {
            mainMenu.Draw();
            dictionarySelectWindow.Draw();
            dictionaryDescriptionWindow.Draw();
        }
    }
    internal class StateMap : MenuControllerState
    {
        GameMain gameMain;
        MainMenu mainMenu;
        MapWindow mapWindow;

        internal StateMap(GameMain gameMain, MainMenu mainMenu, MapWindow mapWindow)
        {
            this.gameMain = gameMain;
            this.mainMenu = mainMenu;
            this.mapWindow = mapWindow;
        }

        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0.0f);
            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            mainMenu.p.owner.EnableSideInput();
            mapWindow.DiluteAlpha(1);
            mapWindow.Show();
            // Passes the catalog and map scene after Show, so the window gets its world-map data
            // each time the state begins.
            mapWindow.SetWorldMapData(gameMain.catalog, gameMain.mapScene);
            // Side input is enabled and then disabled within this Begin, so it ends up disabled
            // while the map window is open.
            mainMenu.p.owner.DisableSideInput();
        }

        internal override void End()
        {
            mapWindow.Hide();
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            mainMenu.p.owner.DisableSideInput();
        }

        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            mapWindow.Update();
            MenuControllerState state = this;

            int result = mapWindow.Result;

            // Same exit rule as the dictionary state: a hidden window returns MAIN, and -2 while
            // shown runs End but keeps this state for the frame.
            if (mapWindow.windowState == MapWindow.WindowState.HIDE_WINDOW)
            {
                state = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
            }
            else if (mapWindow.windowState == MapWindow.WindowState.SHOW_WINDOW)
            {
                if (result == -2)
                {
                    End();
                }
            }
            
            return state;
        }

        internal override void Draw()
        {
            mainMenu.Draw();
            mapWindow.Draw();
        }
    }
    internal class StateMember : MenuControllerState
    {
        MainMenu mainMenu;
        ChangeMemberWindow changeMemberWindow;

        internal StateMember(MainMenu mainMenu, ChangeMemberWindow changeMemberWindow)
        {
            this.mainMenu = mainMenu;
            this.changeMemberWindow = changeMemberWindow;
        }

        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0.0f);
            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            mainMenu.p.owner.EnableSideInput();
            changeMemberWindow.DiluteAlpha(1);
            changeMemberWindow.Show();
        }

        internal override void End()
        {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            mainMenu.p.owner.DisableSideInput();
            changeMemberWindow.Hide();
        }

        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            changeMemberWindow.Update();
            MenuControllerState state = this;

            var result = changeMemberWindow.Result;

            // Reads the WindowState property with the CommonWindow enum, not the windowState field
            // the other two states use.
            if (changeMemberWindow.WindowState == CommonWindow.WindowState.HIDE_WINDOW)
            {
                state = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
            }
            else if (changeMemberWindow.WindowState == CommonWindow.WindowState.SHOW_WINDOW)
            {
                if (result == -2)
                {
                    // Returns early with the same value the fall-through would return, so the -2
                    // case differs only by calling End.
                    End();
                    return state;
                }
            }
            return state;
        }

        internal override void Draw() {
            mainMenu.Draw();
            changeMemberWindow.Draw();
        }

    }
    #endregion
}
