/*
 * Final step of using a skill from the menu: choosing whom it acts on. Begin dims the earlier
 * windows, locks the skill list and shows a second status digest at the third window position. It
 * sets that digest to all-select for area target types and limits which rows can be picked. Each
 * Update checks whether the caster can pay the skill's HP and MP cost. When the caster can pay, a
 * confirmed target gets the skill and the windows are refreshed. If the owner's isCommonCalled
 * flag is set, Update ends this state and each earlier skill and menu state, then returns null.
 */
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// スキル処理のターゲット選択
    /// </summary>
    class StateSkillTarget : MenuControllerState
    {
        MainMenu mainMenu;
        StatusDigest statusDigest;
        HeroBustUpDrawer heroBustUp;
        SkillList skillList;
        SkillDescriptionWindow skillDescription;
        /// <summary>
        /// Target list, kept apart from statusDigest, which still shows the caster.
        /// </summary>
        StatusDigest secondStatusDigest;
        /// <summary>
        /// Only its restMp flag is used here, to hold whether the caster cannot pay the cost.
        /// </summary>
        ItemNumWindow itemNum;

        internal StateSkillTarget(
            MainMenu mainMenu, 
            StatusDigest statusDigest, 
            HeroBustUpDrawer heroBustUp, 
            SkillPreviewWindow skillPreview, 
            SkillList skillList, 
            SkillDescriptionWindow skillDescription,
            StatusDigest secondStatusDigest,
            ItemNumWindow itemNum)
        {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.skillList = skillList;
            this.skillDescription = skillDescription;
            this.secondStatusDigest = secondStatusDigest;
            this.itemNum = itemNum;
        }

        // 開始処理
        internal override void Begin()
        {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide);

            mainMenu.DiluteAlpha(8);
            statusDigest.DiluteAlpha(4);
            skillList.Lock();
            skillList.DiluteAlpha(2);
            WindowParameter sw = mainMenu.p.owner.WindowParameters.ThirdWindowParameter;
            secondStatusDigest.SetWindowPosition(sw.PositionX, sw.PositionY);
            // Rebuilt on each entry so the target rows show current values.
            secondStatusDigest.ReCreateDegestDataList();
            secondStatusDigest.Sentence = mainMenu.p.gs.glossary.whoUseItOn;
            secondStatusDigest.DiluteAlpha(1);
            secondStatusDigest.Show();
            // AllSelect is true for nine target types. MyAlive, MyDead and EnemyDead among them
            // are also narrowed by the next check.
            secondStatusDigest.AllSelect = 
                skillList.SelectedSkill.option.target == TargetType.All ||
                skillList.SelectedSkill.option.target == TargetType.MyAll ||
                skillList.SelectedSkill.option.target == TargetType.EnemyRandomAll ||
                skillList.SelectedSkill.option.target == TargetType.EnemyAll ||
                skillList.SelectedSkill.option.target == TargetType.ArenaAll ||
                skillList.SelectedSkill.option.target == TargetType.ArenaRandomAll ||
                skillList.SelectedSkill.option.target == TargetType.MyAlive ||
                skillList.SelectedSkill.option.target == TargetType.MyDead ||
                skillList.SelectedSkill.option.target == TargetType.EnemyDead;
            if (skillList.SelectedSkill.option.target == TargetType.MyAlive ||
                skillList.SelectedSkill.option.target == TargetType.MyDead ||
                skillList.SelectedSkill.option.target == TargetType.EnemyDead)
            {
                // A fresh array of eight false entries leaves only the caster's row selectable.
                // HeroIndex must be below 8 or the assignment throws.
                secondStatusDigest.SelectableStates = new bool[8];
                secondStatusDigest.SelectableStates[skillList.HeroIndex] = true;
            }
            else if (skillList.SelectedSkill.option.target == TargetType.EnemyAll ||
                skillList.SelectedSkill.option.target == TargetType.ArenaAll ||
                skillList.SelectedSkill.option.target == TargetType.ArenaRandomAll)
            {
                // For these types the existing SelectableStates array is kept, and only the
                // caster's row is turned off.
                secondStatusDigest.SelectableStates[skillList.HeroIndex] = false;
            }
            // Side input is off while a target is chosen. End turns it back on for multi-page
            // skill lists.
            mainMenu.p.owner.DisableSideInput();
        }

        // 終了処理
        internal override void End()
        {
            mainMenu.DiluteAlpha(4);
            statusDigest.DiluteAlpha(2);
            secondStatusDigest.Hide();
            skillList.Unlock();
            skillList.DiluteAlpha(1);
            if (skillList.IsMultiPage())
            {
                mainMenu.p.owner.EnableSideInput();
            }
        }

        // 更新
        internal override MenuControllerState Update()
        {
            mainMenu.Update();
            statusDigest.Update();
            skillList.Update();
            heroBustUp.Update();
            skillDescription.Update();
            secondStatusDigest.Update();
            MenuControllerState nextState = this;
            int tmpResult = secondStatusDigest.Result;
            if (secondStatusDigest.windowState == CommonWindow.WindowState.HIDE_WINDOW)
            {
                nextState = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILLLIST, true);
            }
            else if (secondStatusDigest.windowState == CommonWindow.WindowState.SHOW_WINDOW)
            {
                // The caster is looked up by HeroIndex on every update while the list is shown.
                Hero hero = mainMenu.p.owner.Parent.owner.data.party.GetPlayer(skillList.HeroIndex);
                // restMp is true when the caster cannot pay. The HP cost may not bring hitpoint to
                // zero or below, but MP may reach exactly zero. For example, hitpoint 10 with a
                // cost of 10 gives true; magicpoint 6 with a cost of 6 gives false, and 5 with a
                // cost of 6 gives true.
                itemNum.restMp = hero.hitpoint <= skillList.SelectedSkill.option.consumptionHitpoint
                    || hero.magicpoint < skillList.SelectedSkill.option.consumptionMagicpoint;

                if (tmpResult == -2)
                {
                    End();
                }
                else if (tmpResult != -1)
                {
                    if (!itemNum.restMp)
                    {
                        // tmpResult is the confirmed target row, passed as the target of the
                        // skill.
                        mainMenu.p.owner.UseSkill(hero, tmpResult, skillList.SelectedSkill);
                        // The rows are rebuilt to show values after the skill. Result goes back to
                        // -1 so the same confirmation is not applied twice.
                        secondStatusDigest.ReCreateDegestDataList();
                        secondStatusDigest.Result = -1;
                        // Recomputed after paying. The description is then rebuilt with !restMp,
                        // where StateSkillList always passes true.
                        itemNum.restMp = hero.hitpoint <= skillList.SelectedSkill.option.consumptionHitpoint
                            || hero.magicpoint < skillList.SelectedSkill.option.consumptionMagicpoint;
                        skillDescription.CreateDescriptionFromHeroAndSkill(statusDigest.GetSelectHero(), skillList.SelectedSkill, skillList, !itemNum.restMp);
                    }
                    else
                    {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.cancel);

                        // A refused use clears Result so the target list waits for another choice.
                        secondStatusDigest.Result = -1;
                    }
                    // Checked after every confirmed target, whether the skill was used or refused.
                    // The flag is cleared first.
                    if (mainMenu.p.owner.isCommonCalled)
                    {
                        mainMenu.p.owner.isCommonCalled = false;
                        // End runs from the innermost state outward: this one, then SKILLLIST,
                        // SKILL and MAIN. That takes down the windows each one opened, and the
                        // null return leaves no next state.
                        this.End();
                        mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILLLIST, true).End();
                        mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SKILL, true).End();
                        mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true).End();
                        nextState = null;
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
            // The target list is drawn last, after the windows it sits in front of.
            secondStatusDigest.Draw();
        }
    }
}
