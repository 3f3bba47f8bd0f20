/*
 * Runs the same save-slot flow without the main menu in front. Begin locks control and excludes
 * all events through Parent.M, then shows the bottom windows, the slot list and its status digest.
 * End releases those, plays the cancel sound and hides the windows. Update acts on the list's
 * Result the same way as the menu save state, with two differences. An occupied slot leads to
 * ASKSAVE_DIRECT instead of ASKSAVE. A hidden list makes Update return null instead of the MAIN
 * state.
 */
namespace Mellero.Engine
{
    /// <summary>
    /// セーブ処理
    /// </summary>
    class StateSaveDirect : MenuControllerState
    {
        private const int DISTANCE_FROM_STATUS_2_SAVE = 40;

        MainMenu mainMenu;
        SaveFileList saveList;
        StatusDigest statusDigest;

        internal StateSaveDirect(MainMenu mainMenu, SaveFileList saveList, StatusDigest statusDigest)
        {
            this.mainMenu = mainMenu;
            this.saveList = saveList;
            this.statusDigest = statusDigest;
        }

        // 開始処理
        internal override void Begin()
        {
            // This opening plays the item sound. The main menu is neither locked nor dimmed here,
            // though Update and Draw still call it.
            Audio.PlaySound(saveList.p.owner.Parent.owner.se.item);

            // Paired with UnlockControl and ExclusionAllEvents(null, false) in End.
            mainMenu.p.owner.Parent.M.LockControl();
            mainMenu.p.owner.Parent.M.ExclusionAllEvents();
            saveList.DiluteAlpha(1);
            saveList.Show();
            WindowParameter sw = mainMenu.p.owner.WindowParameters.SaveWindowParameter;
            int swHalfWidth = sw.Width / 2;
            int fwHelfWidth = mainMenu.p.owner.WindowParameters.FirstWindowParameter.Width / 2;
            // Same placement as the menu save state: X is the save window's X minus half its
            // width, half the first window's width, and 40.
            statusDigest.SetWindowPosition(sw.PositionX - swHalfWidth - fwHelfWidth - DISTANCE_FROM_STATUS_2_SAVE, sw.PositionY);
            statusDigest.Show();
            CommonWindow.ImageInstance[] images;
            Mellero.Common.GameDataManager gameData = saveList.GetSelectSaveData(out images);
            statusDigest.ReCreateDegestDataList(gameData, images);
            statusDigest.Lock();
            mainMenu.p.owner.ShowBottomWindows();
            mainMenu.p.owner.EnableSideInput();
        }

        // 終了処理
        internal override void End()
        {
            // The cancel sound plays on every End, including the one reached through a -2 result.
            Audio.PlaySound(saveList.p.owner.Parent.owner.se.cancel);

            mainMenu.p.owner.Parent.M.UnlockControl();
            mainMenu.p.owner.Parent.M.ExclusionAllEvents(null, false);
            saveList.Hide();
            statusDigest.Unlock();
            statusDigest.Hide();
            mainMenu.p.owner.DisableSideInput();
            mainMenu.p.owner.HideBottomWindows();
        }

        // 更新
        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            saveList.Update();
            statusDigest.Update();
            MenuControllerState nextState = this;
            int index = saveList.Result;
            // Once End has hidden the list, Update returns null instead of a MAIN state.
            if (saveList.windowState == CommonWindow.WindowState.HIDE_WINDOW)
            {
                nextState = null;
            }
            else if (saveList.windowState == CommonWindow.WindowState.SHOW_WINDOW)
            {
                if (index == -2)
                {
                    End();
                }
                else if (index == -1)
                {
                    // The digest is refreshed only when the cursor has moved.
                    if (saveList.CurrentSelected != saveList.Selected)
                    {
                        CommonWindow.ImageInstance[] images;
                        Mellero.Common.GameDataManager gameData = saveList.GetSelectSaveData(out images);
                        statusDigest.ReCreateDegestDataList(gameData, images);
                    }
                }
                else
                {
                    if (saveList.SaveDataExist())
                    {
                        // An occupied slot goes to ASKSAVE_DIRECT rather than being overwritten
                        // here.
                        nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.ASKSAVE_DIRECT, false);
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide);
                    }
                    else
                    {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.item);
                        saveList.DoSave();
                        // Result goes back to -1 so the next update does not repeat the save.
                        saveList.Result = -1;
                        CommonWindow.ImageInstance[] images;
                        Mellero.Common.GameDataManager gameData = saveList.GetSelectSaveData(out images);
                        statusDigest.ReCreateDegestDataList(gameData, images);
                        // The party characters are rebuilt from the party in the slot just
                        // written.
                        mainMenu.p.owner.Res.partyChars = mainMenu.p.owner.RefreshPartyChr(gameData.party, images);
                    }
                }
            }
            return nextState;
        }

        // 描画
        internal override void Draw()
        {
            mainMenu.Draw();
            saveList.Draw();
            statusDigest.Draw();
        }
    }
}
