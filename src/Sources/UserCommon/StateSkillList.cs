/*
 * Second step of using a skill: choosing a skill for the member picked in StateSkill. Begin pushes
 * the earlier windows further back, locks the digest and copies its confirmed Result into
 * skillList.HeroIndex. It also swaps the skill preview for a description of the highlighted skill;
 * End restores that layout. Update reads the list's Result: -2 closes the list, and -1 refreshes
 * the description when the highlighted skill changes. A confirmed index moves on to SKILLTARGET
 * only when a skill is there and CanUse is true; otherwise the choice is refused.
 */
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// スキル処理のスキル選択
    /// </summary>
    class StateSkillList : MenuControllerState
    {
        MainMenu mainMenu;
        StatusDigest statusDigest;
        HeroBustUpDrawer heroBustUp;
        SkillPreviewWindow skillPreview;
        SkillList skillList;
        SkillDescriptionWindow skillDescription;

        internal StateSkillList(MainMenu mainMenu, StatusDigest statusDigest, HeroBustUpDrawer heroBustUp, SkillPreviewWindow skillPreview, SkillList skillList, SkillDescriptionWindow skillDescription)
        {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.skillPreview = skillPreview;
            this.skillList = skillList;
            this.skillDescription = skillDescription;
        }

        // 開始処理
        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide);

            // Each deeper state passes larger values to the windows behind. The main menu gets 2
            // under the member list, 4 here and 8 under the target list.
            mainMenu.DiluteAlpha(4);
            statusDigest.Lock();
            statusDigest.DiluteAlpha(2);
            // statusDigest.Result still holds the member index confirmed in StateSkill.
            skillList.HeroIndex = statusDigest.Result;
            WindowParameter sw = mainMenu.p.owner.WindowParameters.SecondWindowParameter;
            skillList.SetWindowPosition(sw.PositionX, sw.PositionY);
            skillList.DiluteAlpha(1);
            skillList.Show();
            // Side input is turned on only when IsMultiPage is true. StateSkillTarget.End uses the
            // same check when it turns side input back on.
            if (skillList.IsMultiPage())
            {
                mainMenu.p.owner.EnableSideInput();
            }
            // The preview is hidden while the description is shown; End reverses both.
            skillPreview.Hide();
            skillDescription.CreateDescriptionFromHeroAndSkill(statusDigest.GetSelectHero(), skillList.SelectedSkill, skillList, true);
            skillDescription.Show();
        }

        // 終了処理
        internal override void End()
        {
            mainMenu.DiluteAlpha(2);
            skillList.Hide();
            statusDigest.Unlock();
            statusDigest.DiluteAlpha(1);
            // Set to true again, as in StateSkill.Begin, before the member list takes input again.
            statusDigest.DisableDead = true;
            skillPreview.Show();
            skillDescription.Hide();
            mainMenu.p.owner.DisableSideInput();
        }

        // 更新
        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            statusDigest.Update();
            heroBustUp.Update();
            skillPreview.Update();
            skillList.Update();
            skillDescription.Update();
            MenuControllerState nextState = this;
            int tmpResult = skillList.Result;
            // The list is hidden by End after a -2 result, so the move back to SKILL comes on a
            // later update.
            if (skillList.windowState == CommonWindow.WindowState.HIDE_WINDOW)
            {
                nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILL, true);
            }
            else if (skillList.windowState == CommonWindow.WindowState.SHOW_WINDOW)
            {
                if (tmpResult == -2)
                {
                    End();
                }
                else if (tmpResult == -1)
                {
                    // The description is rebuilt only when the highlighted skill's guId differs
                    // from the one described. A null entry skips the rebuild.
                    if (skillList.SelectedSkill != null && skillDescription.CurrentSkillGuid != skillList.SelectedSkill.guId)
                    {
                        skillDescription.CreateDescriptionFromHeroAndSkill(statusDigest.GetSelectHero(), skillList.SelectedSkill, skillList, true);
                    }
                }
                else
                {
                    // An empty entry plays the cancel sound and sets Result back to -1, so the
                    // list waits for another choice.
                    if (skillList.SelectedSkill == null)
                    {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.cancel);

                        skillList.Result = -1;
                    }
                    else if (!skillList.SkillDataList[tmpResult].CanUse)
                    {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.cancel);

                        skillList.Result = -1;
                    }
                    else
                    {
                        // The list stays shown; StateSkillTarget.Begin locks and dims it.
                        nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILLTARGET, false);
                    }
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
            skillList.Draw();
            skillDescription.Draw();
        }
    }
}
