/*
 * Handles the first step of using a skill from the menu: picking a party member. Begin dims and
 * locks the main menu, then shows the status digest at the first window position. It also fills
 * the bust-up image and skill preview for the highlighted member. Update follows the digest's
 * Result: -2 closes it, -1 refreshes the image and preview, and a member index moves on to
 * SKILLLIST. A hidden digest returns to MAIN.
 */
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// スキル処理のキャラクター選択
    /// </summary>
    class StateSkill : MenuControllerState
    {
        MainMenu mainMenu;
        StatusDigest statusDigest;
        HeroBustUpDrawer heroBustUp;
        SkillPreviewWindow skillPreview;
        SkillList skillList;

        internal StateSkill(MainMenu mainMenu, StatusDigest statusDigest, HeroBustUpDrawer heroBustUp, SkillPreviewWindow skillPreview, SkillList skillList)
        {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.skillPreview = skillPreview;
            this.skillList = skillList;
        }

        // 開始処理
        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide);

            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            // Set before Show. StateSkillList.End sets it again when control comes back here.
            statusDigest.DisableDead = true;
            WindowParameter wp = mainMenu.p.owner.WindowParameters.FirstWindowParameter;
            statusDigest.SetWindowPosition(wp.PositionX, wp.PositionY);
            statusDigest.DiluteAlpha(1);
            statusDigest.Show();
            // Selected indexes partyChars directly, so it must be a valid index into that array.
            heroBustUp.ChangeImage(statusDigest.p.partyChars[statusDigest.Selected].image);
            heroBustUp.Show();
            skillPreview.CreatePreviewFromHero(statusDigest.GetSelectHero(), skillList);
            skillPreview.Show();
        }

        // 終了処理
        internal override void End()
        {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            statusDigest.Hide();
            heroBustUp.Hide();
            skillPreview.Hide();
        }

        // 更新
        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            statusDigest.Update();
            heroBustUp.Update();
            skillPreview.Update();
            MenuControllerState nextState = this;
            int tmpResult = statusDigest.Result;
            // HIDE_WINDOW follows the End called for a -2 result, so returning to MAIN happens on
            // a later update.
            if (statusDigest.windowState == CommonWindow.WindowState.HIDE_WINDOW)
            {
                nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
            }
            else if (statusDigest.windowState == CommonWindow.WindowState.SHOW_WINDOW)
            {
                if (tmpResult == -2)
                {
                    End();
                }
                else if (tmpResult == -1)
                {
                    // With no choice made, the preview and image are rebuilt on every update, not
                    // only when the cursor moves.
                    skillPreview.CreatePreviewFromHero(statusDigest.GetSelectHero(), skillList);
                    heroBustUp.ChangeImage(statusDigest.p.partyChars[statusDigest.Selected].image);
                }
                else
                {
                    // End is not called here, so the digest, bust-up and preview stay up under the
                    // skill list. The skill list then reads the digest's Result as its hero index.
                    nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILLLIST, false);
                }
            }
            return nextState;
        }

        // 描画
        internal override void Draw()
        {
            mainMenu.Draw();
            statusDigest.Draw();
            heroBustUp.Draw();
            skillPreview.Draw();
        }
    }
}
