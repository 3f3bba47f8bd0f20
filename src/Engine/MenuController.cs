/*
 * Drives an in-game menu as a set of states: each state opens its windows in Begin, polls them
 * every frame in Update and returns the state to run next, and restores them in End. The windows
 * are shared objects passed into several states, so a child state's End must undo exactly the
 * locks, DiluteAlpha levels and side-input setting its Begin applied, leaving the parent screen as
 * it was. Most Update methods read the focused window's result: -1 means no choice yet, -2 means
 * cancel, and a value of 0 or more is a selection. Once the focused window reports HIDE_WINDOW,
 * the owner's parent state is returned with true; going deeper passes false. A null return ends
 * the chain, either from the main menu after it hides or when leaving for the title or closing
 * every open level at once.
 */
using System;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using Mellero.Engine;

namespace Mellero.Engine
{
    /// <summary>
    /// Base type for every menu screen; the owner calls Begin on entry, Update and Draw each frame,
    /// and End when leaving, and uses the state returned by Update as the next current state.
    /// </summary>
    abstract class MenuControllerState {

        /// <summary>
        /// Opens and arranges this state's windows and sets locks, DiluteAlpha levels and side
        /// input for this screen.
        /// </summary>
        abstract internal void Begin();

        /// <summary>
        /// Undoes what Begin set on shared windows so the previous screen is usable again; most
        /// states call it themselves on cancel and then wait for the window to hide.
        /// </summary>
        abstract internal void End();

        /// <summary>
        /// Advances every visible window one frame and returns this state to stay, another state to
        /// switch to, or null to end the chain.
        /// </summary>
        abstract internal MenuControllerState Update();

        abstract internal void Draw();

        /// <summary>
        /// Starts false in the constructor; nothing shown here reads or sets it afterwards.
        /// </summary>
        public bool IsBack { get; set; }



        protected MenuControllerState() {
            IsBack = false;
        }
    }
	
    /// <summary>
    /// Overwrite confirmation opened from the save screen; on "yes" it saves to the selected slot
    /// and refreshes the status digest and party icons from the stored data.
    /// </summary>
    class StateAskSave : MenuControllerState {
        private MainMenu mainMenu;
        private SaveFileList saveList;
        private StatusDigest statusDigest;
        private AskWindow ask;

        internal StateAskSave(MainMenu mainMenu, SaveFileList saveList, StatusDigest statusDigest, AskWindow ask) {
            this.mainMenu = mainMenu;
            this.saveList = saveList;
            this.statusDigest = statusDigest;
            this.ask = ask;
        }

        /// <summary>
        /// The main menu gets DiluteAlpha 4, the save list and digest 2, and the question 1, so the
        /// level grows with distance from the focused window; End steps each one back by one level.
        /// </summary>
        internal override void Begin() {
            mainMenu.DiluteAlpha(4);
            statusDigest.DiluteAlpha(2);
            saveList.Lock();
            saveList.DiluteAlpha(2);
            // Clears any earlier slot choice so the save list does not act on it again when
            // control comes back.
            saveList.Result = -1;
            ask.setInfo(mainMenu.p.gs.glossary.askOverwrite,
                mainMenu.p.gs.glossary.yes, mainMenu.p.gs.glossary.no);
            ask.DiluteAlpha(1);
            ask.Show();
            // Side input stays off while the yes/no question is open; End turns it back on for the
            // save screen.
            mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// Called as soon as an answer arrives, before the save itself, so the ask window is
        /// already hiding while DoSave runs.
        /// </summary>
        internal override void End() {
            mainMenu.DiluteAlpha(2);
            statusDigest.DiluteAlpha(1);
            ask.Hide();
            saveList.DiluteAlpha(1);
            saveList.Unlock();
            mainMenu.p.owner.EnableSideInput();
        }



        /// <summary>
        /// All four windows are updated every frame so the background windows keep animating behind
        /// the question.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            saveList.Update();
            statusDigest.Update();
            ask.Update();

            MenuControllerState ret = this;

            int r = ask.result;

            // After End hides the ask window, a later frame sees HIDE_WINDOW here and returns to
            // the SAVE state in its back direction.
            if (ask.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SAVE, true);
                return ret;
            } else if (ask.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                // Result 0 is the first option, which Begin labels "yes"; any other non-negative
                // value plays the cancel sound and leaves the slot untouched.
                if (r != -1) {
                    End();
                    if (r == 0) {
                        Audio.PlaySound(saveList.p.owner.Parent.owner.se.item, 0.0f, 1.0f, 1.0f);
                        saveList.DoSave();
                        //アイコンが上書きされてしまうため、マネージャから取り直す
                        CommonWindow.ImageInstance[] CloneList;
                        GameDataManager gameData = saveList.GetSelectSaveData(out CloneList);
                        statusDigest.ReCreateDegestDataList(gameData, CloneList);
                        // The party character images are rebuilt from the saved party and the
                        // re-fetched icon clones, so the menu shows the images that belong to the
                        // saved data.
                        mainMenu.p.owner.Res.partyChars = this.mainMenu.p.owner.RefreshPartyChr(gameData.party, CloneList);
                    }
                    else {
                        Audio.PlaySound(saveList.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                    }
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            saveList.Draw();
            statusDigest.Draw();
            ask.Draw();
        }
    } // class StateAskSave



    /// <summary>
    /// Same overwrite question as StateAskSave, but it returns to SAVE_DIRECT and its End does not
    /// turn side input back on.
    /// </summary>
    class StateAskSaveDirect : MenuControllerState {
        private MainMenu mainMenu;
        private SaveFileList saveList;
        private StatusDigest statusDigest;
        private AskWindow ask;

        internal StateAskSaveDirect(MainMenu mainMenu, SaveFileList saveList, StatusDigest statusDigest, AskWindow ask) {
            this.mainMenu = mainMenu;
            this.saveList = saveList;
            this.statusDigest = statusDigest;
            this.ask = ask;
        }



        internal override void Begin() {
            mainMenu.DiluteAlpha(4);
            statusDigest.DiluteAlpha(2);
            saveList.Lock();
            saveList.DiluteAlpha(2);
            saveList.Result = -1;
            ask.setInfo(mainMenu.p.gs.glossary.askOverwrite,
                mainMenu.p.gs.glossary.yes, mainMenu.p.gs.glossary.no);
            ask.DiluteAlpha(1);
            ask.Show();
            mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// Unlike StateAskSave.End, side input is left off here.
        /// </summary>
        internal override void End() {
            mainMenu.DiluteAlpha(2);
            statusDigest.DiluteAlpha(1);
            ask.Hide();
            saveList.DiluteAlpha(1);
            saveList.Unlock();
        }



        internal override MenuControllerState Update() {
            mainMenu.Update();
            saveList.Update();
            statusDigest.Update();
            ask.Update();

            MenuControllerState ret = this;

            int r = ask.result;

            if (ask.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                // Goes back to the SAVE_DIRECT state rather than SAVE.
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.SAVE_DIRECT, true);
                return ret;
            } else if (ask.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                if (r != -1) {
                    End();
                    if (r == 0) {
                        Audio.PlaySound(saveList.p.owner.Parent.owner.se.item, 0.0f, 1.0f, 1.0f);
                        saveList.DoSave();
                        //アイコンが上書きされてしまうため、マネージャから取り直す
                        CommonWindow.ImageInstance[] CloneList;
                        GameDataManager gameData = saveList.GetSelectSaveData(out CloneList);
                        statusDigest.ReCreateDegestDataList(gameData, CloneList);
                        mainMenu.p.owner.Res.partyChars = this.mainMenu.p.owner.RefreshPartyChr(gameData.party, CloneList);
                    } else {
                        Audio.PlaySound(saveList.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                    }
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            saveList.Draw();
            statusDigest.Draw();
            ask.Draw();
        }
    } // class StateAskSaveDirect



    /// <summary>
    /// Settings screen opened from the main menu; settings are applied whenever it closes, and a
    /// restore entry resets them to defaults without leaving.
    /// </summary>
    class StateConfig : MenuControllerState {
        private MainMenu mainMenu;
        private ConfigWindow config;

        internal StateConfig(MainMenu mainMenu, ConfigWindow config) {
            this.mainMenu = mainMenu;
            this.config = config;
        }

        /// <summary>
        /// Only the main menu is dimmed (level 2) here, because config is the only window drawn on
        /// top of it.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            config.DiluteAlpha(1);
            config.Show();
            // Side input is turned on for the whole config screen and turned off again in End.
            mainMenu.p.owner.EnableSideInput();
        }



        /// <summary>
        /// Apply runs before Hide on every exit, including cancel, so any change made on screen is
        /// kept.
        /// </summary>
        internal override void End() {
            config.Apply();
            config.Hide();
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            mainMenu.p.owner.DisableSideInput();
        }



        internal override MenuControllerState Update() {
            mainMenu.Update();
            config.Update();

            MenuControllerState ret = this;
            // Result is read once for the cancel check and read again below, because
            // RestoreDefaults resets it to -1.
            int r = config.Result;
            if (config.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
                return ret;
            } else if (config.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                // Cancel (-2) only starts closing; the state changes on a later frame when the
                // window reports HIDE_WINDOW.
                if (r == -2) {
                    End();
                }
                // Choosing the restore entry restores defaults, then resets Result to -1 so the
                // window stays open and does not count it as a final choice.
                if (config.Result == ConfigWindow.RESTORE_INDEX) {
                    Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.item, 0.0f, 1.0f, 1.0f);
                    config.RestoreDefaults();
                    config.Result = -1;
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            config.Draw();
        }

    } // class StateConfig



    /// <summary>
    /// First step of equipping: the status digest picks a hero, while the bust-up image and
    /// equipment preview follow the cursor.
    /// </summary>
    class StateEquipment : MenuControllerState {
        private MainMenu mainMenu;
        private StatusDigest statusDigest;
        private HeroBustUpDrawer heroBustUp;
        private EquipmentPreviewWindow equipmentPreview;
        private ItemList itemList;
        /// <summary>
        /// Last digest index for which the preview and bust-up were built, so they are rebuilt only
        /// when the cursor moves.
        /// </summary>
        int currentSelect;

        internal StateEquipment(MainMenu mainMenu, StatusDigest statusDigest, HeroBustUpDrawer heroBustUp, EquipmentPreviewWindow equipmentPreview, ItemList itemList) {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.equipmentPreview = equipmentPreview;
            this.itemList = itemList;
        }

        /// <summary>
        /// The digest is placed at the first window slot from the owner's window parameters and
        /// shown at the front (level 1) over the dimmed main menu.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            // Allows dead heroes to be chosen; their equipment can still be changed.
            statusDigest.DisableDead = false;
            WindowParameter windowParam = this.mainMenu.p.owner.WindowParameters.FirstWindowParameter;
            statusDigest.SetWindowPosition(windowParam.PositionX, windowParam.PositionY);
            statusDigest.DiluteAlpha(1);
            statusDigest.Show();
          
            // The bust-up image is picked by the digest's current selection, which indexes the
            // party character list.
            heroBustUp.ChangeImage(statusDigest.p.partyChars[statusDigest.Selected].image);
            heroBustUp.Show();

            equipmentPreview.CreatePreviewFromHero(statusDigest.GetSelectHero(), itemList.IconDic);
            equipmentPreview.Show();
            // Recorded after the preview is built, so the first Update does not rebuild it again.
            currentSelect = statusDigest.Selected;
        }

        internal override void End()
        {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            equipmentPreview.Hide();
            statusDigest.Hide();
            heroBustUp.Hide();
        }



        /// <summary>
        /// A confirmed hero (result 0 or more) falls through every branch to the EQUIPLIST
        /// transition at the end.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            statusDigest.Update();
            equipmentPreview.Update();
            heroBustUp.Update();

            MenuControllerState ret = this;

            int r = statusDigest.Result;

            // Any window state other than HIDE_WINDOW or SHOW_WINDOW, such as an opening or
            // closing transition, keeps this state without reading the result.
            if (statusDigest.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
                return ret;
            } else if (statusDigest.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                // Cancel hides the digest, bust-up and preview; returning to MAIN waits until the
                // digest reports HIDE_WINDOW.
                if (r == -2) {
                    End();
                    return ret;
                } else if (r == -1) {
                    // Example: the cursor moves from index 0 to 1, so the preview and bust-up are
                    // rebuilt for hero 1 and currentSelect becomes 1; with no movement nothing is
                    // rebuilt.
                    if (currentSelect != statusDigest.Selected) {
                        equipmentPreview.CreatePreviewFromHero(statusDigest.GetSelectHero(), itemList.IconDic);
                        heroBustUp.ChangeImage(statusDigest.p.partyChars[statusDigest.Selected].image);

                    }
                    currentSelect = statusDigest.Selected;
                    return ret;
                }
            } else {
                return ret;
            }

            // Goes forward to the slot list with the digest still shown; StateEquipmentList then
            // locks the digest and reads its Result as the hero index.
            ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.EQUIPLIST, false);
            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            statusDigest.Draw();
            heroBustUp.Draw();
            equipmentPreview.Draw();
        }

    } // class StateEquipment




    /// <summary>
    /// Candidate list for one equipment slot: hovering a candidate previews its stats, and
    /// confirming it swaps it with the slot's current item, moving items in and out of the party
    /// inventory.
    /// </summary>
    class StateEquipmentItemList : MenuControllerState {
        private MainMenu mainMenu;
        private StatusDigest statusDigest;
        private HeroBustUpDrawer heroBustUp;
        private ItemList itemList;
        private EquipWindow equip;
        private StatusPreviewWindow statusPreview;
        private EquipItemList equipItem;

        internal StateEquipmentItemList(MainMenu mainMenu, StatusDigest statusDigest, HeroBustUpDrawer heroBustUp,
        ItemList itemList, EquipWindow equip, StatusPreviewWindow statusPreview, EquipItemList equipItem) {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.itemList = itemList;
            this.equip = equip;
            this.statusPreview = statusPreview;
            this.equipItem = equipItem;
        }

        /// <summary>
        /// Called after StateEquipmentList has locked the digest, so the slot list's Selected and
        /// HeroIndex are the slot and hero being edited.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            // DiluteAlpha levels: main menu 8, digest 4, slot list 2, candidate list 1, doubling
            // for each level further back; End halves them again.
            mainMenu.DiluteAlpha(2 + 2 + 2 + 2);
            statusDigest.DiluteAlpha(2 + 2);
            equip.Lock();
            equip.DiluteAlpha(1 + 1);

            Hero hero = this.mainMenu.p.owner.Parent.owner.data.party.GetPlayer(equip.HeroIndex);
            // Maps slot index to item type: 0 weapon, 1 shield, 2 protector, 3 helmet, 4 to 6
            // accessory; any other index keeps the WEAPON default.
            ItemType itype = ItemType.WEAPON;
            switch (equip.Selected) {
                case 1: itype = ItemType.SHIELD; break;
                case 2: itype = ItemType.PROTECTOR; break;
                case 3: itype = ItemType.HELMET; break;
                case 4: itype = ItemType.ACCESSORY; break;
                case 5: itype = ItemType.ACCESSORY; break;
                case 6: itype = ItemType.ACCESSORY; break;
            }

            // The icon dictionary and hero data are set before CreateEquipments, which runs after
            // Show and builds the candidate entries for the chosen type.
            equipItem.IconDic = itemList.IconDic;
            equipItem.Hero = hero.rom;
            WindowParameter windowParam = this.mainMenu.p.owner.WindowParameters.ThirdWindowParameter;
            equipItem.SetWindowPosition(windowParam.PositionX, windowParam.PositionY);
            equipItem.DiluteAlpha(1);
            equipItem.Show();
            equipItem.CreateEquipments(itype);
            // Side input is off by default and turned on only when the candidate list has more
            // than one page.
            this.mainMenu.p.owner.DisableSideInput();
            if (equipItem.IsMultiPage()) {
                this.mainMenu.p.owner.EnableSideInput();
            }
        }



        /// <summary>
        /// Restores the slot list as the active window and rebuilds the status preview from the
        /// hero alone, clearing the candidate comparison shown while hovering.
        /// </summary>
        internal override void End() {
            mainMenu.DiluteAlpha(2 + 2);
            statusDigest.DiluteAlpha(2);
            equip.Unlock();
            equip.DiluteAlpha(1);
            equipItem.Hide();
            statusPreview.CreatePreviewFromHero(statusDigest.GetSelectHero());
            // Matches StateEquipmentList.Begin: side input is on only when more than one party
            // member exists.
            if (this.mainMenu.p.owner.Parent.owner.data.party.PlayerCount > 1) {
                this.mainMenu.p.owner.EnableSideInput();
            } else {
                this.mainMenu.p.owner.DisableSideInput();
            }
        }



        /// <summary>
        /// Hero and current slot item are re-read every frame because a confirmed change writes
        /// into hero.equipments.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            statusDigest.Update();
            heroBustUp.Update();
            equip.Update();
            statusPreview.Update();
            equipItem.Update();

            MenuControllerState ret = this;

            int r = equipItem.Result;

            // The hero is looked up by the slot list's HeroIndex, and the item currently in the
            // selected slot is kept for the inventory return below.
            Hero hero = this.mainMenu.p.owner.Parent.owner.data.party.GetPlayer(equip.HeroIndex);
            NItem currentEquip = hero.equipments[equip.Selected];

            if (equipItem.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.EQUIPLIST, true);
                return ret;
            } else if (equipItem.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                if (r == -2) {
                    End();
                    return ret;
                } else if (r == -1) {
                    // While browsing, the stat preview compares the hero with the hovered
                    // candidate in the selected slot.
                    statusPreview.CreatePreviewFromHeroAndItem(hero, equipItem.SelectedEquipment, equip.Selected);
                    return ret;
                } else {
                    // A candidate marked unchangeable plays the cancel sound and resets Result so
                    // the list stays open.
                    if (!equipItem.EquipmentDataList[r].CanChange) {
                        Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                        this.equipItem.Result = -1;
                        return ret;
                    }


                    // Handles only the case where the slot already holds an item that must go back
                    // into the inventory.
                    if (currentEquip != null) {
                        // Returning the old item is refused when its stack is at maxNum (for
                        // example 99 held with maxNum 99), or when none are held and the inventory
                        // has no empty slot, since the item would need a new one.
                        if (this.mainMenu.p.owner.Parent.owner.data.party.GetItemNum(currentEquip.guId,false) >= currentEquip.maxNum ||
                            (this.mainMenu.p.owner.Parent.owner.data.party.GetItemNum(currentEquip.guId, false) == 0 &&
                             this.mainMenu.p.owner.Parent.owner.data.party.checkInventoryEmptyNum() == 0)) {
                            //If you equip the currently equipped unlimited item, there is no slot problem.
                            if (equipItem.SelectedEquipment == null || currentEquip.guId != equipItem.SelectedEquipment.guId)
                            {
                                Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                                this.mainMenu.p.owner.Parent.M.ShowToast(this.mainMenu.p.gs.glossary.inventoryFullRemoveEquip);
                                equip.HeroIndex = equip.HeroIndex;
                                End();
                                return ret;
                            }
                        }
                    }

                    // From here the swap goes ahead; a null SelectedEquipment empties the slot.
                    Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);

                    // The slot is written and effects refreshed before the inventory counts
                    // change.
                    hero.equipments[equip.Selected] = equipItem.SelectedEquipment;
                    hero.refreshEquipmentEffect(true);
                    if (equipItem.SelectedEquipment != null) {
                        // Takes one of the new item out of the inventory, then returns the old
                        // one; with the same guid the count drops by one and comes back, ending
                        // unchanged.
                        this.mainMenu.p.owner.Parent.owner.data.party.AddItem(equipItem.SelectedEquipment.guId, -1);
                    }
                    if (currentEquip != null) {
                        this.mainMenu.p.owner.Parent.owner.data.party.AddItem(currentEquip.guId, 1);
                    }
                    equip.HeroIndex = equip.HeroIndex;
                    End();
                }
            }
            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            statusDigest.Draw();
            heroBustUp.Draw();
            equip.Draw();
            statusPreview.Draw();
            equipItem.Draw();
        }

    } // class EquipmentItemList



    /// <summary>
    /// Second step of equipping: a slot list for the chosen hero, with side input able to switch
    /// heroes and keep the digest, previews and bust-up in step.
    /// </summary>
    class StateEquipmentList : MenuControllerState {
        private MainMenu mainMenu;
        private StatusDigest statusDigest;
        private HeroBustUpDrawer heroBustUp;
        private EquipmentPreviewWindow equipmentPreview;
        private ItemList itemList;
        private EquipWindow equip;
        private StatusPreviewWindow statusPreview;

        /// <summary>
        /// Hero index the previews were last built for, used to detect a hero switch made through
        /// the slot list.
        /// </summary>
        private int currenHeroIndex;

        internal StateEquipmentList(MainMenu mainMenu, StatusDigest statusDigest, HeroBustUpDrawer heroBustUp,
        EquipmentPreviewWindow equipmentPreview, ItemList itemList, EquipWindow equip, StatusPreviewWindow statusPreview) {
            this.mainMenu = mainMenu;
            this.statusDigest = statusDigest;
            this.heroBustUp = heroBustUp;
            this.equipmentPreview = equipmentPreview;
            this.itemList = itemList;
            this.equip = equip;
            this.statusPreview = statusPreview;
        }



        /// <summary>
        /// The hero digest is locked and dimmed to level 2 behind the slot list, and the equipment
        /// preview is hidden in favor of the stat preview.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.DiluteAlpha(2 + 2);
            statusDigest.Lock();
            statusDigest.DiluteAlpha(2);

            equipmentPreview.Hide();
            equip.IconDic = itemList.IconDic;
            // The digest's Result is the hero confirmed in StateEquipment and becomes the slot
            // list's hero.
            equip.HeroIndex = statusDigest.Result;
            currenHeroIndex = statusDigest.Result;
            WindowParameter windowParam = this.mainMenu.p.owner.WindowParameters.SecondWindowParameter;
            equip.SetWindowPosition(windowParam.PositionX, windowParam.PositionY);
            equip.DiluteAlpha(1);
            equip.Show();

            statusPreview.CreatePreviewFromHero(statusDigest.GetSelectHero());
            statusPreview.Show();
            // Side input is turned on only with more than one party member; a single hero has
            // nothing to switch to.
            if (this.mainMenu.p.owner.Parent.owner.data.party.PlayerCount > 1) {
                this.mainMenu.p.owner.EnableSideInput();
            }
        }

        /// <summary>
        /// Shows the equipment preview again and unlocks the digest, bringing back StateEquipment's
        /// layout.
        /// </summary>
        internal override void End() {
            mainMenu.DiluteAlpha(2);
            statusDigest.Unlock();
            statusDigest.DiluteAlpha(1);
            equip.Hide();
            statusPreview.Hide();
            equipmentPreview.Show();
            this.mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// A chosen slot (result 0 or more) passes the fixed-equipment check at the end before
        /// moving on to the candidate list.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            statusDigest.Update();
            heroBustUp.Update();
            equipmentPreview.Update();
            equip.Update();
            statusPreview.Update();

            MenuControllerState ret = this;

            int r = equip.Result;
            Hero hero = this.mainMenu.p.owner.Parent.owner.data.party.GetPlayer(equip.HeroIndex);

            if (equip.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.EQUIP, true);
                return ret;
            } else if (equip.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                // Before cancelling, the equipment preview is rebuilt for the hero last shown
                // here, so the hero selection screen matches a hero switched with side input.
                if (r == -2) {
                    equipmentPreview.CreatePreviewFromHero(hero, itemList.IconDic);
                    End();
                    return ret;
                } else if (r == -1) {
                    // Copies the slot list's hero index into the digest cursor so both windows
                    // point at the same hero; previews and bust-up are rebuilt only when it
                    // changed.
                    statusDigest.Selected = equip.HeroIndex;
                    if (currenHeroIndex != statusDigest.Selected) {
                        equipmentPreview.CreatePreviewFromHero(hero, itemList.IconDic);
                        statusPreview.CreatePreviewFromHero(hero);

                        heroBustUp.ChangeImage(statusDigest.p.partyChars[equip.HeroIndex].image);
                    }
                    currenHeroIndex = statusDigest.Selected;
                    return ret;
                }
            } else {
                return ret;
            }

            // A slot the hero cannot change plays the cancel sound and resets Result, so the list
            // stays open.
            if (hero.IsFixEquipments(equip.Result)) {
                Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                this.equip.Result = -1;
                return ret;
            }

            // Goes forward to the candidate list; StateEquipmentItemList reads equip.Selected as
            // the slot.
            ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.EQUIPITEMLIST, false);
            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            statusDigest.Draw();
            heroBustUp.Draw();
            equip.Draw();
            statusPreview.Draw();
        }

    } // class StateEquipmentList




    /// <summary>
    /// Confirms leaving the game; "yes" closes the menu and schedules the title scene, and any
    /// other answer goes back to the main menu.
    /// </summary>
    class StateExit : MenuControllerState {
        private MainMenu mainMenu;
        private AskWindow ask;

        internal StateExit(MainMenu mainMenu, AskWindow ask) {
            this.mainMenu = mainMenu;
            this.ask = ask;
        }



        internal override void Begin() {
            Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.Lock();
            mainMenu.DiluteAlpha(2);
            ask.setInfo(mainMenu.p.gs.glossary.askExitGame,
                mainMenu.p.gs.glossary.yes, mainMenu.p.gs.glossary.no);
            // Places the cursor on the second option, which is "no", so confirming straight away
            // does not quit.
            ask.selected = 1;
            ask.DiluteAlpha(1);
            ask.Show();
        }



        internal override void End() {
            mainMenu.Unlock();
            mainMenu.DiluteAlpha(1);
            ask.Hide();
        }



        /// <summary>
        /// Only the main menu and the question are updated; no other window is open in this state.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            ask.Update();

            MenuControllerState ret = this;

            int r = ask.result;

            if (ask.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
                return ret;
            } else if (ask.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                if (r != -1) {
                    // Leaving skips End and sets up the main menu directly: hides the question,
                    // unlocks the menu and calls goToClose before the scene change is reserved.
                    if (r == 0) {
                        ask.Hide();
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
                        mainMenu.Unlock();

                        mainMenu.p.owner.goToClose();
                        mainMenu.p.owner.Parent.M.ReservationChangeScene(GameMain.Scenes.TITLE);
                        // Null ends the state chain, just as StateMainMenu does once its window
                        // has hidden.
                        return null;
                    } else {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                        End();
                    }
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            ask.Draw();
        }
    } // class StateExit

    /// <summary>
    /// Item inventory browser; the count window follows the cursor, and confirming a field-usable
    /// item moves on to choosing a target.
    /// </summary>
    class StateItem : MenuControllerState {
        private MainMenu mainMenu;
        private ItemList itemList;
        private ItemNumWindow itemNum;

        internal StateItem(MainMenu mainMenu, ItemList itemList, ItemNumWindow itemNum) {
            this.mainMenu = mainMenu;
            this.itemList = itemList;
            this.itemNum = itemNum;
        }



        /// <summary>
        /// The item list takes the first window slot from the owner's window parameters, in front
        /// of the main menu at level 2.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(this.mainMenu.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.DiluteAlpha(2);
            mainMenu.Lock();

            WindowParameter windowParam = this.mainMenu.p.owner.WindowParameters.FirstWindowParameter;
            itemList.SetWindowPosition(windowParam.PositionX, windowParam.PositionY);

            itemList.DiluteAlpha(1);
            itemList.Show();
            // Side input is turned on only for multi-page lists, and End turns it off.
            if (itemList.IsMultiPage()) {
                this.mainMenu.p.owner.EnableSideInput();
            }
            itemNum.Show();
        }



        internal override void End() {
            mainMenu.DiluteAlpha(1);
            mainMenu.Unlock();
            itemList.Hide();
            itemNum.Hide();
            this.mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// A confirmed index falls through the usability check to the ITEMTARGET transition at the
        /// end.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            itemList.Update();
            itemNum.Update();

            MenuControllerState ret = this;

            int r = itemList.Result;

            if (itemList.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true);
                return ret;
            } else if (itemList.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                if (r == -2) {
                    End();
                    return ret;
                } else if (r == -1) {
                    // The icon is copied from the hovered item each frame; its image id is looked
                    // up in IconDic, and an empty icon guid clears it. A non-empty guid missing
                    // from IconDic leaves the previous image id.
                    if (itemList.SelectedItem != null) {

                        //アイテムの性質によって参照するIconが異なるので参照先を取っておく必要があります
                        itemNum.icon = itemList.SelectedItem.icon;
                        if(itemList.IconDic.ContainsKey(itemNum.icon.guId))
                        {
                            itemNum.imgId = itemList.IconDic[itemNum.icon.guId];
                        }
                        if(itemNum.icon.guId == Guid.Empty)
                        {
                            itemNum.imgId = null;
                        }
                    }
                    // The list's Selected index is used directly as an index into party.Items, so
                    // the list order must match the party item order; with no items the previous
                    // Stack is kept.
                    if (itemList.p.owner.Parent.owner.data.party.Items.Count > 0) {

                        itemNum.Stack = itemList.p.owner.Parent.owner.data.party.Items[itemList.Selected];
                    }

                    return ret;
                }
                else if (itemList.SelectedItem == null ||
                    !itemList.GetUsableOnField(itemList.SelectedItem)) {
                    // Confirming an empty entry or an item not usable on the field plays the
                    // cancel sound and resets Result to -1, so the list stays open.
                    Audio.PlaySound(itemList.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                    itemList.Result = -1;
                    return ret;
                }
            } else {
                return ret;
            }


            // StateItemTarget reads the item from itemNum.Stack, which was set while browsing.
            ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.ITEMTARGET, false);
            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            itemList.Draw();
            itemNum.Draw();
        }

    } // class StateItem



    /// <summary>
    /// Target selection for using an item from the field menu; it uses the stack picked in
    /// StateItem and stays open after each use so the item can be used again.
    /// </summary>
    class StateItemTarget : MenuControllerState {
        private MainMenu mainMenu;
        private ItemList itemList;
        private StatusDigest statusDigest;
        private ItemNumWindow itemNum;

        internal StateItemTarget(MainMenu mainMenu, ItemList itemList, ItemNumWindow itemNum, StatusDigest statusDigest) {
            this.mainMenu = mainMenu;
            this.itemList = itemList;
            this.itemNum = itemNum;
            this.statusDigest = statusDigest;
        }



        /// <summary>
        /// The item list stays visible but locked at level 2, with the main menu at 4 and the
        /// digest in front at the second window slot.
        /// </summary>
        internal override void Begin() {
            Audio.PlaySound(itemList.p.owner.Parent.owner.se.decide, 0.0f, 1.0f, 1.0f);
            mainMenu.DiluteAlpha(2 + 2);
            itemList.DiluteAlpha(1 + 1);
            itemList.Lock();

            WindowParameter windowParam = mainMenu.p.owner.WindowParameters.SecondWindowParameter;
            statusDigest.SetWindowPosition(windowParam.PositionX, windowParam.PositionY);

            // Dead members are selectable, and the digest is rebuilt for the stack, such as
            // showing its count or effect per member.
            statusDigest.Sentence = mainMenu.p.gs.glossary.whoUseItOn;
            statusDigest.DisableDead = false;
            statusDigest.Show();
            statusDigest.ReCreateDegestDataList(itemNum.Stack);

            // Selects the whole party when the item casts a skill that targets FRIEND or ALL, or
            // when its expendable effect is empty but it has a commonExec guid.
            if (itemNum.Stack.item.IsExpandableWithSkill && itemNum.Stack.item.expendableWithSkill != null) {
                NSkill s = mainMenu.p.owner.Parent.owner.catalog.getItemFromGuid(itemNum.Stack.item.expendableWithSkill.skill) as NSkill;
                if (s != null && (s.option.target == TargetType.FRIEND || s.option.target == TargetType.ALL)) {
                    statusDigest.AllSelect = true;
                }
            } else if (itemNum.Stack.item.IsExpandable && itemNum.Stack.item.expendable.isEmptyEffect()
                && itemNum.Stack.item.expendable.commonExec != Guid.Empty) {
                // An item with no direct effect that only runs its commonExec is also used on the
                // whole party.
                statusDigest.AllSelect = true;
            }

            mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// Restores StateItem's layout and its side-input rule, which depends on whether the item
        /// list is multi-page.
        /// </summary>
        internal override void End() {
            mainMenu.DiluteAlpha(2);
            itemList.DiluteAlpha(1);
            itemList.Unlock();
            if (itemList.IsMultiPage()) {
                mainMenu.p.owner.EnableSideInput();
            }
            // Resets DisableDead to true, the value StateEquipment and Begin here set to false.
            statusDigest.DisableDead = true;
            statusDigest.Hide();
        }



        /// <summary>
        /// The result is the chosen party index, or the value the digest reports for the
        /// whole-party case.
        /// </summary>
        internal override MenuControllerState Update() {
            mainMenu.Update();
            itemList.Update();
            itemNum.Update();
            statusDigest.Update();

            MenuControllerState ret = this;

            int r = statusDigest.Result;

            if (statusDigest.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                ret = mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.ITEM, true);
                return ret;
            } else if (statusDigest.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                if (r == -2) {
                    End();
                }else if (r != -1) {
                    // A failed use plays the cancel sound; the digest is still rebuilt and the
                    // state stays open.
                    if (!mainMenu.p.owner.UseItem(r, itemNum.Stack)) {
                        Audio.PlaySound(mainMenu.p.owner.Parent.owner.se.cancel, 0.0f, 1.0f, 1.0f);
                    }
                    statusDigest.ReCreateDegestDataList(itemNum.Stack);
                    statusDigest.Result = -1;

                    // When the owner's isCommonCalled flag is set after a use, it is cleared and
                    // the whole menu is closed here instead of returning to the item list.
                    if (mainMenu.p.owner.isCommonCalled)
                    {
                        mainMenu.p.owner.isCommonCalled = false;
                        // Ends this state, then ITEM, then MAIN, innermost first, so each restores
                        // its windows and MAIN's End hides the menu and calls goToClose; null then
                        // stops the chain.
                        ret.End();
                        mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.ITEM, true).End();
                        mainMenu.p.owner.GetMenuControllerState(MenuControllerBase.State.MAIN, true).End();
                        ret = null;
                        return ret;
                    }
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            itemList.Draw();
            itemNum.Draw();
            statusDigest.Draw();
        }

    } // class itemTarget



    /// <summary>
    /// Root state: opens the main menu with entries from the menu item collection and hands a
    /// confirmed entry on to the state with the same number.
    /// </summary>
    class StateMainMenu : MenuControllerState {
        private MainMenu mainMenu;
        private ItemList itemList;
        private SkillList skillList;
        private HeroBustUpDrawer heroBustUp;
        private MenuItemCollection menuItemCollection;


        internal StateMainMenu(MainMenu mainMenu, ItemList itemList, SkillList skillList, HeroBustUpDrawer heroBustUp, MenuItemCollection menuItemCollection) {
            this.mainMenu = mainMenu;
            this.itemList = itemList;
            this.skillList = skillList;
            this.heroBustUp = heroBustUp;
            this.menuItemCollection = menuItemCollection;
        }



        /// <summary>
        /// The null-conditional calls are skipped when M is null; otherwise control is locked and
        /// every event is excluded while the menu is open.
        /// </summary>
        internal override void Begin() {
            itemList.p.owner.Parent.M?.LockControl();
            itemList.p.owner.Parent.M?.ExclusionAllEvents();
            // The icon dictionaries are rebuilt from the current party items and players, and the
            // skill dictionary from the players, so child lists see the current inventory and
            // party.
            itemList.CreateDic(itemList.p.owner.Parent.owner.data.party.Items);
            itemList.CreateDic(itemList.p.owner.Parent.owner.data.party.Players);
            skillList.CreateDic(itemList.p.owner.Parent.owner.data.party.Players);
            Audio.PlaySound(itemList.p.owner.Parent.owner.se.item, 0.0f, 1.0f, 1.0f);

            // Save-related entries are requested only when the system allows saving and at least
            // one save slot exists.
            List<MenuItem> l = this.menuItemCollection.GetMenuItems(
                mainMenu.p.owner.Parent.owner.data.system.saveAvailable && mainMenu.p.gs.saveSlotNum > 0
                );

            // Draw data is cleared before adding, so each Begin rebuilds the entries instead of
            // appending duplicates.
            this.mainMenu.ClearDrawData();
            foreach (MenuItem m in l) {
                this.mainMenu.AddMenuDrawData(m);
            }
            mainMenu.DiluteAlpha(1);

            mainMenu.Show();

            mainMenu.p.owner.DisableSideInput();
        }



        /// <summary>
        /// Hides the menu and calls goToClose; Update returns null once the window reports
        /// HIDE_WINDOW.
        /// </summary>
        internal override void End() {
            mainMenu.Hide();

            mainMenu.p.owner.goToClose();
            mainMenu.p.owner.DisableSideInput();
        }



        internal override MenuControllerState Update() {
            mainMenu.Update();
            heroBustUp.Update();

            MenuControllerState ret = this;

            int r = mainMenu.result;

            // Null here ends the state chain and leaves the menu.
            if (mainMenu.windowState == CommonWindow.WindowState.HIDE_WINDOW) {
                return null;
            } else if (mainMenu.windowState == CommonWindow.WindowState.SHOW_WINDOW) {
                // The menu result is cast straight to MenuControllerBase.State, so each entry's
                // result value must equal the number of its target state; for example a result
                // that equals State.ITEM opens StateItem.
                if (r > -1) {
                    ret = mainMenu.p.owner.GetMenuControllerState((MenuControllerBase.State)r, false);
                } else if (r == -2) {
                    End();
                }
            }

            return ret;
        }



        internal override void Draw() {
            mainMenu.Draw();
            heroBustUp.Draw();
        }

    } // class StateMainMenu

} // namespace Mellero.Engine
