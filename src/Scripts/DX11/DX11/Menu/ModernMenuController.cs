/*
 * Builds and runs the game's in-game menu. Initialize loads window textures named in the game
 * settings and sizes each sub-window from WindowParameters. It also builds one set of layout
 * containers per settings object and fills a table of state objects indexed by State. Each frame,
 * Update ticks the layouts and the bottom widgets, then asks the current state for its successor;
 * ChangeState swaps it in and calls Begin only on forward moves. UseItem and UseSkill change party
 * members directly, with canUseSkillEffect acting as a side-effect-free check run before any skill
 * cost is paid.
 */
using System;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Rom;
using Mellero.Common.Resource;
using static Mellero.Common.Rom.Map;

namespace Mellero.Engine
{
    /// <summary>
    /// One instance of each window made in Initialize is handed to several state objects, so
    /// whatever a shared window such as itemList or firstDigest holds carries over when the menu
    /// moves between those states.
    /// </summary>
    class ModernMenuController : MenuControllerBase
    {
        /// <summary>
        /// Keys are the settings objects gathered in Initialize. Show, Hide and Restart index this
        /// dictionary, so passing a settings object that was not added throws KeyNotFoundException.
        /// </summary>
        private Dictionary<MenuSettings, List<MenuGuiContainer>> layouts = new Dictionary<MenuSettings, List<MenuGuiContainer>>();

        GameSettings gs;
        ItemList itemList;
        /// <summary>
        /// Used as the target picker when a skill is aimed at a party member; UseSkill reads its
        /// AllSelect flag and SelectableStates array.
        /// </summary>
        StatusDigest firstDigest;
        StatusDigest secondDigest;
        SkillList skillList;
        MenuGuiContainer detail;
        ItemNumWindow itemNum;
        CloseImageDrawer close;
        SideInputImageDrawer sideInput;
        /// <summary>
        /// Null means no menu screen is active. Update then skips state logic, Draw falls back to
        /// drawing the layouts, and isVisible returns false.
        /// </summary>
        MenuControllerState state;
        /// <summary>
        /// Indexed by (int)State. Slots 0, 13, 14 and 19 are null, so those State values have no
        /// state object.
        /// </summary>
        MenuControllerState[] states;
        /// <summary>
        /// The six texture fields keep the images loaded for the main and bottom windows so they
        /// can be unloaded when those windows are rebuilt and in Release.
        /// </summary>
        Texture mainWinRes;
        Texture mainSelRes;
        Texture mainUnselRes;
        Texture bottomWinRes;
        Texture bottomSelRes;
        Texture bottomUnselRes;
        EquipWindow equip;
        EquipmentPreviewWindow equipmentPreview;
        ChangeMemberWindow changeMemberWindow;

        /// <summary>
        /// Must run before Update or Draw, because detail, close, sideInput and the state table are
        /// created here. Repeated calls rebuild the windows and layouts but keep the existing
        /// WindowParameters.
        /// </summary>
        internal override void Initialize()
        {
            Catalog cat = this.Parent.owner.catalog;
            gs = cat.getGameSettings();
            MenuSettings ms = gs.menuSettings;

            loadDefaultWindowResources(gs);

            // ウィンドウ描画設定

            CommonWindow.ParamSet mainRes = Res.clone();
            // Only mainRes receives the root-window definition and drawers. Every other window
            // except the item-number and preview windows is initialized from Res itself.
            initializeMainRes(mainRes);
            CommonWindow.ParamSet itemListRes = Res.clone();
            itemListRes.gs = gs;
            itemListRes.owner = this;
            itemListRes.window = Res.subWindow;
            itemListRes.textDrawer = new TextDrawer(1);
            // Falls back to the built-in page icon when the guid finds nothing or finds something
            // that is not a Texture, since the as cast yields null in both cases.
            itemListRes.pageImgId = cat.getItemFromGuid(cat.getGameSettings().pageIcon) as Texture;
            if (itemListRes.pageImgId == null)
            {
                itemListRes.pageImgId = Texture.getDefaultCommonTexture(Texture.CommonTexture.ItemPageIcon);
            }
            CommonWindow.ParamSet bottomRes = Res.clone();
            initializeBottomRes(bottomRes);
            // ウィンドウはここまで



            RefreshPartyChr();

            // Res and itemListRes each get their own MapCharacter. The equipment-effect icon is
            // applied to both only when the guid resolves to a GfxResourceBase; otherwise they
            // keep no graphic.
            Res.detailChr = new MapCharacter();
            itemListRes.detailChr = new MapCharacter();
            GfxResourceBase equipEffIcon = cat.getItemFromGuid(gs.equipEffectIcon) as GfxResourceBase;
            if (equipEffIcon != null)
            {
                Res.detailChr.ChangeGraphic(equipEffIcon, null);
                itemListRes.detailChr.ChangeGraphic(equipEffIcon, null);
            }

            var paramStorage = new WindowParameterXmlStorage();
            // Built only once: the XML defaults are read, then overlaid with the menu settings,
            // and later Initialize calls reuse the result.
            if (WindowParameters == null)
            {
                WindowParameters = this.getWindowParametersFromGameSettings(paramStorage.GetWindowParamters());
            }

            var main = new MainMenu();
            main.Initialize(mainRes, WindowParameters.MenuWindowParameter.PositionX, WindowParameters.MenuWindowParameter.PositionY, WindowParameters.MenuWindowParameter.Width, WindowParameters.MenuWindowParameter.Height);

            itemList = new ItemList();
            // The item list, both status digests, the skill list and both equipment lists all take
            // the same rectangle from FirstWindowParameter, so they occupy one screen area and the
            // active state decides what is shown there.
            itemList.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            firstDigest = new StatusDigest();
            firstDigest.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            secondDigest = new StatusDigest();
            secondDigest.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            skillList = new SkillList();
            skillList.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            equip = new EquipWindow();
            equip.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            var equipItemList = new EquipItemList();
            equipItemList.Initialize(Res, WindowParameters.FirstWindowParameter.PositionX, WindowParameters.FirstWindowParameter.PositionY, WindowParameters.FirstWindowParameter.Width, WindowParameters.FirstWindowParameter.Height);

            var saveFileList = new SaveFileList();
            saveFileList.Initialize(Res, WindowParameters.SaveWindowParameter.PositionX, WindowParameters.SaveWindowParameter.PositionY, WindowParameters.SaveWindowParameter.Width, WindowParameters.SaveWindowParameter.Height);

            var configWindow = new ConfigWindow();
            configWindow.Initialize(Res, WindowParameters.ConfigWindowParameter.PositionX, WindowParameters.ConfigWindowParameter.PositionY, WindowParameters.ConfigWindowParameter.Width, WindowParameters.ConfigWindowParameter.Height);

            var mapWindow = new MapWindow();
            // The map window takes its position and size from the first item of mapWindowSettings,
            // so that list must have at least one entry.
            Mellero.Common.Rom.MenuSettings.MenuItem mapDef = cat.getGameSettings().mapWindowSettings.items[0];
            mapWindow.Initialize(Res, (int)mapDef.pos.X, (int)mapDef.pos.Y, (int)mapDef.size.X, (int)mapDef.size.Y);

            // Unlike the other windows, the member window receives the catalog and its own
            // settings and works out its layout from them.
            MenuSettings memberWindowSettings = cat.getGameSettings().memberWindowSettings;
            changeMemberWindow = new ChangeMemberWindow();
            changeMemberWindow.Initialize(Res, cat, memberWindowSettings);

            MenuSettings dictionarySettings = cat.getGameSettings().dictionaryWindowSettings;
            var dicsel = new DictionarySelectWindow();
            // The dictionary settings need at least two items: the first sets the selection
            // window's rectangle and the second sets the description window's.
            MenuSettings.MenuItem dicsetting = dictionarySettings.items[0];
            dicsel.Initialize(Res, (int)dicsetting.pos.X, (int)dicsetting.pos.Y, (int)dicsetting.size.X, (int)dicsetting.size.Y);
            var dicdes = new DictionaryDescriptionWindow();
            MenuSettings.MenuItem dicsetting2 = dictionarySettings.items[1];
            dicdes.Initialize(Res, (int)dicsetting2.pos.X, (int)dicsetting2.pos.Y, (int)dicsetting2.size.X, (int)dicsetting2.size.Y);

            var askWindow = new AskWindow();
            askWindow.Initialize(Res, WindowParameters.AskWindowParameter.PositionX, WindowParameters.AskWindowParameter.PositionY, WindowParameters.AskWindowParameter.Width, WindowParameters.AskWindowParameter.Height);

            itemNum = new ItemNumWindow();
            // The quantity window and the three preview windows use itemListRes, which carries the
            // sub-window frame, the page icon and the extra MapCharacter.
            itemNum.Initialize(itemListRes, WindowParameters.ItemNumWindowParameter.PositionX, WindowParameters.ItemNumWindowParameter.PositionY, WindowParameters.ItemNumWindowParameter.Width, WindowParameters.ItemNumWindowParameter.Height);

            var skillPreview = new SkillPreviewWindow();
            skillPreview.Initialize(itemListRes, WindowParameters.SkillPreviewWindowParameter.PositionX, WindowParameters.SkillPreviewWindowParameter.PositionY, WindowParameters.SkillPreviewWindowParameter.Width, WindowParameters.SkillPreviewWindowParameter.Height);

            var skillDescription = new SkillDescriptionWindow();
            skillDescription.Initialize(itemListRes, WindowParameters.SkillDescriptionWindowParameter.PositionX, WindowParameters.SkillDescriptionWindowParameter.PositionY, WindowParameters.SkillDescriptionWindowParameter.Width, WindowParameters.SkillDescriptionWindowParameter.Height);

            equipmentPreview = new EquipmentPreviewWindow();
            equipmentPreview.Initialize(itemListRes, WindowParameters.EquipmentPreviewWindowParameter.PositionX, WindowParameters.EquipmentPreviewWindowParameter.PositionY, WindowParameters.EquipmentPreviewWindowParameter.Width, WindowParameters.EquipmentPreviewWindowParameter.Height);

            var statusPreview = new StatusPreviewWindow();
            statusPreview.Initialize(itemListRes, WindowParameters.StatusWindowParameter.PositionX, WindowParameters.StatusWindowParameter.PositionY, WindowParameters.StatusWindowParameter.Width, WindowParameters.StatusWindowParameter.Height);

            var heroBustUp = new HeroBustUpDrawer(WindowParameters.CharacterBustUpDrawer.MovedPositionX, WindowParameters.CharacterBustUpDrawer.MovedPositionY, WindowParameters.CharacterBustUpDrawer.DefaultPositionX, WindowParameters.CharacterBustUpDrawer.DefaultPositionY, WindowParameters.CharacterBustUpDrawer.Width, WindowParameters.CharacterBustUpDrawer.Height);

            detail = new MenuGuiContainer();
            // The bottom explanation window is the only window built from bottomRes.
            detail.Initialize(bottomRes);
            detail.setContents();

            close = new CloseImageDrawer();
            // The close image gets the glossary's close text. Its moved and default positions come
            // from CloseImageParameter, which getWindowParametersFromGameSettings fills from the
            // CloseButton item.
            close.Initialize(WindowParameters.CloseImageParameter.MovedPositionX, WindowParameters.CloseImageParameter.MovedPositionY, WindowParameters.CloseImageParameter.DefaultPositionX, WindowParameters.CloseImageParameter.DefaultPositionY, gs.glossary.close, cat, this.Res.gs);

            sideInput = new SideInputImageDrawer();
            sideInput.Initialize(WindowParameters.SideInputParameter.MovedPositionX, WindowParameters.SideInputParameter.MovedPositionY, WindowParameters.SideInputParameter.DefaultPositionX, WindowParameters.SideInputParameter.DefaultPositionY, cat, this.Res.gs);

            var menuItemCollectionCreatorWithGameSettings = new MenuItemCollectionCreatorWithGameSettings();
            // The main-menu entries come from this creator's Create result and are handed only to
            // the main-menu state below.
            var result = menuItemCollectionCreatorWithGameSettings.Create();
            var mainMenuItemCollection = result.MenuItemCollection;

            // Cleared first so a repeated Initialize can add the same settings keys again; Add
            // would throw on a duplicate key.
            layouts.Clear();
            GameSettings settings = this.Parent.owner.catalog.getGameSettings();
            // gs.menuSettings is not in this array, so it gets no layout entry and cannot be
            // passed to Show, Hide or Restart.
            var set = new[] { settings.loadingScreen, settings.mapNameSettings, settings.gameoverSettings, settings.gamestartSettings, settings.gameclearSettings, settings.messageWindowSettings, settings.openingDemoSettings, settings.endingDemoSettings, settings.staffRollSettings, settings.virtualControllerSettings, settings.choicesWindowSettings, settings.shopWindowSettings, settings.battle2dSettings, settings.battle3dSettings, settings.mapWindowSettings, settings.memberWindowSettings, settings.dictionaryWindowSettings, settings.scoreBoardSettings, settings.titleSplashSettings, settings.titleSettings, settings.newControlMenuSettiings };
            foreach (var item in set)
            {
                var list = new List<MenuGuiContainer>();

                foreach (var def in item.items)
                {
                    // Each item definition in a settings object becomes its own container, built
                    // from a fresh Res.clone() whose def is that item.
                    var layout = new MenuGuiContainer();
                    var paramSet = this.Res.clone();
                    paramSet.def = def;
                    layout.Initialize(paramSet);
                    list.Add(layout);
                }

                // After this loop, the code in Initialize fills the states table (not shown as a
                // separate line). Several states share main, firstDigest and heroBustUp, and the
                // two save states share saveFileList and askWindow.
                layouts.Add(item, list);
            }

            // initialize states
            states = new MenuControllerState[] {
                null,
                new StateMainMenu(main, itemList, skillList, heroBustUp, mainMenuItemCollection),
                new StateItem(main, itemList, itemNum),
                new StateItemTarget(main, itemList, itemNum, firstDigest),
                new StateSkill(main, firstDigest, heroBustUp, skillPreview, skillList),
                new StateSkillList(main, firstDigest, heroBustUp, skillPreview, skillList, skillDescription),
                new StateSkillTarget(main, firstDigest, heroBustUp, skillPreview, skillList, skillDescription, secondDigest, itemNum),
                new StateEquipment(main, firstDigest, heroBustUp, equipmentPreview, itemList),
                new StateEquipmentList(main, firstDigest, heroBustUp, equipmentPreview, itemList, equip, statusPreview),
                new StateEquipmentItemList(main, firstDigest, heroBustUp, itemList, equip, statusPreview, equipItemList),
                new StateMember(main, changeMemberWindow),
                new StateDictionary(main, dicsel, dicdes),
                new StateMap(this.Parent.owner, main, mapWindow),
                null,
                null,
                new StateSave(main, saveFileList, firstDigest),
                new StateSaveDirect(main, saveFileList, firstDigest),
                new StateAskSave(main, saveFileList, firstDigest, askWindow),
                new StateAskSaveDirect(main, saveFileList, firstDigest, askWindow),
                null,
                new StateExit(main, askWindow),
                new StateConfig(main, configWindow),
                new StateChangeVariable(main),
            };
        }

        /// <summary>
        /// Unloads any previously loaded root-window textures, then scans the menu items. Because
        /// the loop never breaks, the last RootWindow item wins. For example, with two RootWindow
        /// items, only the second item's textures are loaded and its definition ends up in
        /// mainRes.def.
        /// </summary>
        private void initializeMainRes(CommonWindow.ParamSet mainRes)
        {
            var catalog = this.Parent.owner.catalog;
            var menuSettings = this.gs.menuSettings;
            // Relese texture
            if (mainWinRes != null) { Graphics.UnloadImage(mainWinRes); mainWinRes = null; }
            if (mainSelRes != null) { Graphics.UnloadImage(mainSelRes); mainSelRes = null; }
            if (mainUnselRes != null) { Graphics.UnloadImage(mainUnselRes); mainUnselRes = null; }

            foreach (var item in menuSettings.items)
            {
                var type = item.itemType;
                if (type == MenuSettings.MenuItem.ItemType.RootWindow)
                {
                    mainRes.def = item;
                    mainWinRes = catalog.getItemFromGuid<Texture>(item.window);
                    mainSelRes = catalog.getItemFromGuid<Texture>(item.subItemSelectedBackground);
                    mainUnselRes = catalog.getItemFromGuid<Texture>(item.subItemBaseBackground);
                }
            }
            // Loading happens after the scan, so only the final chosen textures are loaded.
            // Textures that were looked up and then replaced by a later match are never loaded.
            if (mainWinRes != null) { Graphics.LoadImage(mainWinRes); }
            if (mainSelRes != null) { Graphics.LoadImage(mainSelRes); }
            if (mainUnselRes != null) { Graphics.LoadImage(mainUnselRes); }
            // Drawers are created even when a texture is null, so a missing guid yields a drawer
            // with no image rather than a null drawer.
            mainRes.window = new WindowDrawer(mainWinRes);
            mainRes.unselBox = new WindowDrawer(mainUnselRes);
            mainRes.selBox = new WindowDrawer(mainSelRes);
        }
        /// <summary>
        /// Same pattern as initializeMainRes, but for the LongExplanationWindow item, again taking
        /// the last match.
        /// </summary>
        private void initializeBottomRes(CommonWindow.ParamSet bottomRes)
        {
            var catalog = this.Parent.owner.catalog;
            var menuSettings = this.gs.menuSettings;
            // Relese texture
            if (bottomWinRes != null) { Graphics.UnloadImage(bottomWinRes); bottomWinRes = null; }
            if (bottomSelRes != null) { Graphics.UnloadImage(bottomSelRes); bottomSelRes = null; }
            if (bottomUnselRes != null) { Graphics.UnloadImage(bottomUnselRes); bottomUnselRes = null; }

            foreach (var item in menuSettings.items)
            {
                var type = item.itemType;
                if (type == MenuSettings.MenuItem.ItemType.LongExplanationWindow)
                {
                    bottomRes.def = item;
                    bottomWinRes = catalog.getItemFromGuid<Texture>(item.window);
                    bottomSelRes = catalog.getItemFromGuid(item.subItemSelectedBackground) as Texture;
                    bottomUnselRes = catalog.getItemFromGuid(item.subItemBaseBackground) as Texture;
                }
            }
            if (bottomWinRes != null) { Graphics.LoadImage(bottomWinRes); }
            if (bottomSelRes != null) { Graphics.LoadImage(bottomSelRes); }
            if (bottomUnselRes != null) { Graphics.LoadImage(bottomUnselRes); }
            bottomRes.window = new WindowDrawer(bottomWinRes);
            bottomRes.unselBox = new WindowDrawer(bottomSelRes);
            bottomRes.selBox = new WindowDrawer(bottomUnselRes);
        }

        /// <summary>
        /// Every member is null-checked and every texture field is reset to null, so Release can
        /// run before Initialize or twice in a row without unloading an image a second time.
        /// </summary>
        protected override void Release()
        {
            // Textureの解放
            if (mainWinRes != null) { Graphics.UnloadImage(mainWinRes); mainWinRes = null; }
            if (mainSelRes != null) { Graphics.UnloadImage(mainSelRes); mainSelRes = null; }
            if (mainUnselRes != null) { Graphics.UnloadImage(mainUnselRes); mainUnselRes = null; }
            if (bottomWinRes != null) { Graphics.UnloadImage(bottomWinRes); bottomWinRes = null; }
            if (bottomSelRes != null) { Graphics.UnloadImage(bottomSelRes); bottomSelRes = null; }
            if (bottomUnselRes != null) { Graphics.UnloadImage(bottomUnselRes); bottomUnselRes = null; }

            // Each layout container unloads the textures it loaded for itself. The containers stay
            // in the dictionary until the next Initialize clears it.
            foreach (var item in this.layouts)
            {
                foreach (var value in item.Value)
                {
                    value.UnLoadTextures();
                }
            }
            if (detail != null) detail.UnLoadTextures();
            // Clears the cached entries held by the two list windows; goToClose does the same when
            // the menu closes.
            if (itemList != null) itemList.ClearDic();
            if (skillList != null) skillList.ClearDic();
            if (equip != null) equip.Release();
            if (equipmentPreview != null) equipmentPreview.Release();
            if (changeMemberWindow != null) changeMemberWindow.Release();

            if (close != null) close.Release();

            if (sideInput != null) sideInput.Release();
        }

        /// <summary>
        /// Overlays four item types from the menu settings onto the XML-read parameters, changing
        /// the passed object in place and returning it. Any other item type, and any parameter
        /// group not named here, keeps its XML value. The setParameters overload is chosen by each
        /// property's declared type.
        /// </summary>
        private WindowParameters getWindowParametersFromGameSettings(WindowParameters windowParameters)
        {
            var gameSettings = this.Parent.owner.catalog.getGameSettings();
            var menuSettings = gameSettings.menuSettings;
            foreach (var item in menuSettings.items)
            {
                switch (item.itemType)
                {
                    case MenuSettings.MenuItem.ItemType.RootWindow:
                        this.setParameters(windowParameters.MenuWindowParameter, item);
                        break;
                    case MenuSettings.MenuItem.ItemType.LongExplanationWindow:
                        this.setParameters(windowParameters.SimpleExplanationWindowParameter, item);
                        break;
                    case MenuSettings.MenuItem.ItemType.CloseButton:
                        this.setParameters(windowParameters.CloseImageParameter, item);
                        break;
                    case MenuSettings.MenuItem.ItemType.SideInput:
                        this.setParameters(windowParameters.SideInputParameter, item);
                        break;
                }
            }

            return windowParameters;
        }

        /// <summary>
        /// Image parameters carry only visibility and the two positions: pos becomes the moved
        /// position and startPos the default one. Any fractional part is dropped by the int casts.
        /// </summary>
        private void setParameters(MovingImageParameter param, MenuSettings.MenuItem item)
        {
            param.Hide = !item.visible;
            param.MovedPositionX = (int)item.pos.X;
            param.MovedPositionY = (int)item.pos.Y;
            param.DefaultPositionX = (int)item.startPos.X;
            param.DefaultPositionY = (int)item.startPos.Y;
        }

        /// <summary>
        /// Like the image overload, plus size. For example, a Fix item sized 320.7 by 96 sets Width
        /// 320 and Height 96, while a non-Fix item leaves the XML width and height as they were.
        /// </summary>
        private void setParameters(MovingWindowParameter param, MenuSettings.MenuItem item)
        {
            param.Hide = !item.visible;
            param.MovedPositionX = (int)item.pos.X;
            param.MovedPositionY = (int)item.pos.Y;
            param.DefaultPositionX = (int)item.startPos.X;
            param.DefaultPositionY = (int)item.startPos.Y;
            if (item.sizeType == MenuSettings.MenuItem.SizeType.Fix)
            {
                param.Width = (int)item.size.X;
                param.Height = (int)item.size.Y;
            }
        }

        /// <summary>
        /// Static windows keep a single position taken from pos; startPos is ignored. Size is
        /// copied only for Fix items.
        /// </summary>
        private void setParameters(WindowParameter param, MenuSettings.MenuItem item)
        {
            param.Hide = !item.visible;
            param.PositionX = (int)item.pos.X;
            param.PositionY = (int)item.pos.Y;
            if (item.sizeType == MenuSettings.MenuItem.SizeType.Fix)
            {
                param.Width = (int)item.size.X;
                param.Height = (int)item.size.Y;
            }
        }

        /// <summary>
        /// Layouts and the bottom widgets are updated every frame, even when no state is active, so
        /// their animations keep running while the menu is closed.
        /// </summary>
        internal override void Update()
        {
            foreach (var item in this.layouts)
            {
                foreach (var layout in item.Value)
                {
                    layout.Update();
                }
            }
            this.detail.Update();

            this.close.Update();
            this.sideInput.Update();
            // Actions
            if (this.state == null) return;

            // A state returns itself to stay where it is. Returning another state object, or null,
            // makes ChangeState switch to it; null closes the screen.
            var nextState = this.state.Update();

            if (nextState == this.state) return;
            this.ChangeState(nextState);
        }

        /// <summary>
        /// With no active state, every layout container is drawn. With an active state, the layouts
        /// are not drawn at all and the state draws its own windows. In both cases detail, close
        /// and sideInput are drawn last.
        /// </summary>
        internal override void Draw()
        {
            if (this.state == null)
            {
                foreach (var item in this.layouts)
                {
                    foreach (var layout in item.Value)
                    {
                        layout.Draw();
                    }
                }
                this.detail.Draw();
                this.close.Draw();
                this.sideInput.Draw();
                return;
            }
            // Base
            state.Draw();

            // Detail
            this.detail.Draw();
            this.close.Draw();
            this.sideInput.Draw();
        }

        /// <summary>
        /// Works in two passes: first it checks, with canUseSkillEffect, whether any target would
        /// be affected, and only then pays the costs and applies the effect with SkillEffect. That
        /// way a skill that would do nothing costs nothing.
        /// </summary>
        internal override void UseSkill(Hero user, int target, NSkill skill)
        {
            var hero = this.Parent.owner.data.party.GetPlayer(target);
            bool used = false;

            // In all-target mode the target index is not used. Every party player is visited, and
            // i advances for unselectable players as well, so SelectableStates[i] stays lined up
            // with the order of Players.
            if (secondDigest.AllSelect)
            {
                int i = 0;
                foreach (Hero h in this.Parent.owner.data.party.Players)
                {
                    if (secondDigest.SelectableStates[i])
                    {
                        if (canUseSkillEffect(user, h, skill))
                            used = true;
                    }
                    i++;
                }
            }
            else
            {
                if (canUseSkillEffect(user, hero, skill))
                    used = true;
            }

            // No target would be affected, so a cancel sound plays and neither HP nor MP is spent.
            if (!used)
            {
                Audio.PlaySound(this.Parent.owner.se.cancel, 0f, 1f, 1f);
                return;
            }

            // The HP and MP costs are subtracted once per use, however many targets are hit.
            user.hitpoint -= skill.option.consumptionHitpoint;
            user.magicpoint -= skill.option.consumptionMagicpoint;
            Audio.PlaySound(this.Parent.owner.se.skill, 0f, 1f, 1f);

            // The apply pass repeats the selection logic of the check pass so that exactly the
            // same targets are changed.
            if (secondDigest.AllSelect)
            {
                int i = 0;
                foreach (Hero h in this.Parent.owner.data.party.Players)
                {
                    if (secondDigest.SelectableStates[i])
                    {
                        if (SkillEffect(user, h, skill))
                            used = true;
                    }
                    i++;
                }
            }
            else
            {
                if (SkillEffect(user, hero, skill))
                    used = true;
            }
        }

        /// <summary>
        /// Returns true only when the item had some effect, in which case one unit of the stack is
        /// used up. False means nothing was consumed.
        /// </summary>
        internal override bool UseItem(int target, Party.ItemStack itemStack)
        {
            var hero = this.Parent.owner.data.party.GetPlayer(target);
            // Step1 消費数チェック
            if (this.itemNum.Stack.num == 0)
            {
                // The count checked here comes from the quantity window's stack, not from
                // itemStack. When it is zero, the call ends with no sound and nothing consumed.
                return false;
            }

            // Step2 誰でも使えるか
            if (!hero.isAvailableItem(itemStack.item))
            {
                // Fails silently as well: no cancel sound plays for the two early exits, only for
                // the final not-used case.
                return false;
            }

            bool used = false;

            if (itemStack.item.IsExpandable)
            {
                // 拡張アイテムの場合

                NItem.Expendable exp = itemStack.item.expendable;

                // 戦闘不能回復
                if (exp.recoveryDown)
                {
                    // An item that revives a downed member cannot be used at all on a living
                    // member. The method returns at this point, even if the item would also
                    // restore HP or boost stats.
                    if (hero.IsDeadCondition() == true)
                    {
                        hero.Resurrection(true);
                        // A revived member starts at exactly 1 HP before any healing is added.
                        hero.hitpoint = 1;
                        used = true;
                    }
                    else
                    {
                        return false;
                    }
                }

                // HP/MP回復
                if (hero.IsDeadCondition() == false)
                {
                    int sumAddHP = 0;
                    sumAddHP += exp.hitpoint;
                    // The percentage is applied with integer division. For example, max HP 250
                    // with 10% gives 25; adding a flat 30 makes 55.
                    sumAddHP += (hero.maxHitpoint * exp.hitpointPercent / 100);
                    // After a revival, one point is taken off the heal so that the total counts
                    // the 1 HP already given. For example, revive plus a 50-point heal leaves the
                    // member at 1 + 49 = 50.
                    if (sumAddHP > 0 & used) sumAddHP--;
                    // Healing is added only when the member is below maximum HP, and this addition
                    // itself does not stop at the maximum.
                    if (sumAddHP > 0 && hero.hitpoint < hero.maxHitpoint)
                    {
                        hero.hitpoint += sumAddHP;
                        used = true;
                    }

                    // MP
                    int sumAddMP = 0;
                    sumAddMP += exp.magicpoint;
                    sumAddMP += (hero.maxMagicpoint * exp.magicpointPercent / 100);

                    // MP follows the same rule as HP, without the revival adjustment.
                    if (sumAddMP > 0 && hero.magicpoint < hero.maxMagicpoint)
                    {
                        hero.magicpoint += sumAddMP;
                        used = true;
                    }
                }

                // 力
                if (exp.power > 0)
                {
                    // Each stat change counts as a use only when it is positive; zero or negative
                    // values in the item are ignored.
                    used = true;
                    hero.power += exp.power;
                }

                // 体力
                if (exp.vitality > 0)
                {
                    used = true;
                    hero.vitality += exp.vitality;
                }

                // 魔力
                if (exp.magic > 0)
                {
                    used = true;
                    hero.magic += exp.magic;
                }

                // 素早さ
                if (exp.speed > 0)
                {
                    used = true;
                    hero.speed += exp.speed;
                }

                // 最大HP増減
                if (exp.maxHitpoint > 0)
                {
                    used = true;
                    hero.maxHitpoint += exp.maxHitpoint;
                }

                if (exp.maxMagitpoint > 0)
                {
                    used = true;
                    hero.maxMagicpoint += exp.maxMagitpoint;
                }

                // コンディショ回復
                foreach (var condition in exp.RecoveryList)
                {
                    // A recovery entry counts only when its value is nonzero and the member
                    // actually has that condition, so the item is not used up to cure a condition
                    // the member does not have.
                    if (condition.value != 0)
                    {
                        if (hero.conditionInfoDic.ContainsKey(condition.condition))
                        {
                            hero.RecoveryCondition(condition.condition);
                            used = true;
                        }
                    }
                }

                // These two calls run for every expandable item once it gets past the revive
                // check, even when nothing above changed the member.
                hero.consistency();
                hero.refreshEquipmentEffect(true);

                if (exp.commonExec != Guid.Empty)
                {
                    // The item counts as used when ExecCommon returns non-null. isCommonCalled is
                    // also set, which makes SkillEffect skip its own common event while the flag
                    // stays set.
                    if (this.Parent.M.ExecCommon(exp.commonExec) != null)
                    {
                        this.isCommonCalled = true;
                        used = true;
                    }
                }
            }
            else if (itemStack.item.IsExpandableWithSkill)
            {
                // 拡張アイテムの場合
                var skill = this.Parent.owner.catalog.getItemFromGuid(
                    itemStack.item.expendableWithSkill.skill) as NSkill;

                // If the skill guid does not resolve to an NSkill, this branch does nothing, and
                // the item is used only if the evolution check below applies.
                if (skill != null)
                {
                    // Friend-only and friend-all skills hit every party player; any other target
                    // type hits only the chosen member.
                    if (skill.option.target == TargetType.FriendOnly || skill.option.target == TargetType.FriendAll)
                    {
                        foreach (Hero h in this.Parent.owner.data.party.Players)
                        {
                            // A null user means SkillEffect skips the caster-based terms: the
                            // magic and power percentages and the formula.
                            if (SkillEffect(null, h, skill))
                                used = true;
                        }
                    }
                    else
                    {
                        if (SkillEffect(null, hero, skill))
                            used = true;
                    }
                }
            }

            // 進化アイテムかのチェック
            if (hero.rom.EvolutionItem == itemStack.item.guId &&
            hero.rom.level >= hero.rom.EvolutionLevel &&
            hero.rom.EvolutionVisual != Guid.Empty &&
            hero.rom.guId != hero.rom.EvolutionVisual)
            {
                // Evolution needs this exact item, the required level, and an evolution visual
                // that is set and differs from the current one. It runs after the item's other
                // effects, so a single item can both heal and evolve. The party and map characters
                // are refreshed so the new visual appears.
                hero.Evolution(this.Parent.owner.catalog, this.Parent.owner.data);
                RefreshPartyChr();
                this.Parent.owner.mapScene.RefreshHeroMapChr(true);
                used = true;
            }

            if (used)
            {
                Audio.PlaySound(this.Parent.owner.se.item, 0f, 1f, 1f);

                // The stack is reduced by one per use and removed from the party once it reaches
                // zero.
                itemStack.num--;
                if (itemStack.num == 0)
                {
                    this.Parent.owner.data.party.RemoveItem(itemStack);
                }
            }
            else
            {
                Audio.PlaySound(this.Parent.owner.se.cancel, 0f, 1f, 1f);
            }

            return used;
        }

        /// <summary>
        /// A side-effect-free copy of SkillEffect's decisions. The two methods must stay in step,
        /// or UseSkill could charge for a skill that then does nothing, or refuse one that would
        /// work.
        /// </summary>
        private bool canUseSkillEffect(Hero user, Hero hero, NSkill skill)
        {
            bool ret = false;

            if (skill.friendEffect != null)
            {
                var sef = skill.friendEffect;

                // 戦闘不能回復
                if (sef.down)
                {
                    if (hero.IsDeadCondition() == true)
                    {
                        ret = true;
                    }
                    else if (skill.option.onlyForDown)
                    {
                        // A downed-only skill aimed at a living member fails outright, skipping
                        // the HP, MP, condition and common-event checks.
                        return false;
                    }
                }

                // HP/MP回復
                if (hero.IsDeadCondition() == false)
                {
                    int sumAddHP = 0;
                    sumAddHP += sef.hitpoint;
                    sumAddHP += (hero.maxHitpoint * sef.hitpointPercent / 100);
                    if (user != null)
                    {
                        // Each caster term is truncated on its own. For example, magic 37 at 50%
                        // adds 18, and power 25 at 10% adds 2.
                        sumAddHP += user.magic * sef.hitpoint_magicParcent / 100;
                        sumAddHP += user.power * sef.hitpoint_powerParcent / 100;
                        sumAddHP += (int)EvalFormula(sef.hitpointFormula, user, hero, skill.friendEffect.AttributeGuid);
                    }
                    // Mirrors the one-point revival adjustment in SkillEffect, so a heal of
                    // exactly 1 after a revival counts as no heal.
                    if (sumAddHP > 0 & ret) sumAddHP--;
                    if (sumAddHP > 0 && hero.hitpoint < hero.maxHitpoint)
                        ret = true;

                    int sumAddMP = 0;
                    sumAddMP += sef.magicpoint;
                    sumAddMP += (hero.maxMagicpoint * sef.magicpointPercent / 100);

                    if (sumAddMP > 0 && hero.magicpoint < hero.maxMagicpoint)
                        ret = true;
                }

                // コンディショ回復
                foreach (var condition in sef.RecoveryList)
                {
                    if (condition.value != 0)
                    {
                        if (hero.conditionInfoDic.ContainsKey(condition.condition))
                        {
                            ret = true;
                            // One curable condition is enough to make the skill usable, so the
                            // loop stops at the first match.
                            break;
                        }
                    }
                }
            }

            // Only checks that a script runner exists for the common event; nothing is run here.
            if (skill.option.commonExec != Guid.Empty)
                if (this.Parent.M.GetScriptRunner(skill.option.commonExec) != null)
                    ret = true;

            return ret;
        }

        /// <summary>
        /// Applies a friendly skill to one member and returns whether anything changed. Damage-type
        /// fields are not read here.
        /// </summary>
        private bool SkillEffect(Hero user, Hero hero, NSkill skill)
        {
            bool ret = false;

            if (skill.friendEffect != null)
            {
                var sef = skill.friendEffect;

                // 戦闘不能回復
                if (sef.down)
                {
                    if (hero.IsDeadCondition() == true)
                    {
                        // Revival sets HP to 1, so the heal below starts counting from there.
                        hero.Resurrection(true);
                        hero.hitpoint = 1;
                        ret = true;
                    }
                    else if (skill.option.onlyForDown)
                    {
                        return false;
                    }
                }

                // HP/MP回復
                if (hero.IsDeadCondition() == false)
                {
                    int sumAddHP = 0;
                    sumAddHP += sef.hitpoint;
                    sumAddHP += (hero.maxHitpoint * sef.hitpointPercent / 100);
                    if (user != null)
                    {
                        sumAddHP += user.magic * sef.hitpoint_magicParcent / 100;
                        sumAddHP += user.power * sef.hitpoint_powerParcent / 100;
                        sumAddHP += (int)EvalFormula(sef.hitpointFormula, user, hero, skill.friendEffect.AttributeGuid);
                    }

                    // Takes one point off the heal after a revival, as in UseItem. For example,
                    // revive plus a 40-point heal leaves the member at 40.
                    if (sumAddHP > 0 & ret) sumAddHP--;
                    if (sumAddHP > 0 && hero.hitpoint < hero.maxHitpoint)
                    {
                        hero.hitpoint += sumAddHP;
                        ret = true;
                    }

                    int sumAddMP = 0;
                    sumAddMP += sef.magicpoint;
                    sumAddMP += (hero.maxMagicpoint * sef.magicpointPercent / 100);

                    if (sumAddMP > 0 && hero.magicpoint < hero.maxMagicpoint)
                    {
                        hero.magicpoint += sumAddMP;
                        ret = true;
                    }
                }

                // コンディショ回復
                foreach (var condition in sef.RecoveryList)
                {
                    if (condition.value != 0)
                    {
                        if (hero.conditionInfoDic.ContainsKey(condition.condition))
                        {
                            hero.RecoveryCondition(condition.condition);
                            ret = true;
                        }
                    }
                }

                // Runs only when the skill has a friendly effect; a skill that only calls a common
                // event skips it.
                hero.consistency();
            }

            // The common event runs at most once while isCommonCalled is set. In an all-target
            // use, the first target runs it and later targets skip it, returning true only if some
            // other effect applied to them.
            if (skill.option.commonExec != Guid.Empty && !this.isCommonCalled)
            {
                if (this.Parent.M.ExecCommon(skill.option.commonExec) != null)
                {
                    this.isCommonCalled = true;
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// Enters the main menu as a forward move, so its Begin runs. The bottom widgets are shown
        /// only when their parameter is not marked hidden in the settings.
        /// </summary>
        private void goToMain()
        {
            this.ChangeState(this.GetMenuControllerState(State.MAIN, false));
            if (!this.WindowParameters.SimpleExplanationWindowParameter.Hide)
            {
                this.detail.Show();
            }
            if (!this.WindowParameters.CloseImageParameter.Hide)
            {
                this.close.Show();
            }
            if (!this.WindowParameters.SideInputParameter.Hide)
            {
                this.sideInput.Show();
            }
        }

        /// <summary>
        /// Does not change state itself. It hides the bottom widgets, clears the list caches and
        /// hands control back to the map side by unlocking it and clearing event exclusion.
        /// </summary>
        internal override void goToClose()
        {
            this.detail.Hide();
            this.close.Hide();
            this.sideInput.Hide();
            this.itemList.ClearDic();
            this.skillList.ClearDic();
            this.Parent.M.UnlockControl();
            this.Parent.M.ExclusionAllEvents(null, false);
        }

        /// <summary>
        /// Shows every container built for that settings object.
        /// </summary>
        internal void Show(MenuSettings layout)
        {
            foreach (var gui in layouts[layout])
            {
                gui.Show();
            }
        }
        internal void Hide(MenuSettings layout)
        {
            foreach (var gui in layouts[layout])
            {
                gui.Hide();
            }
        }

        /// <summary>
        /// Restarts every container built for that settings object.
        /// </summary>
        internal void Restart(MenuSettings layout)
        {
            foreach (var gui in layouts[layout])
            {
                gui.Restart();
            }
        }

        /// <summary>
        /// Opening the menu always lands on the main menu.
        /// </summary>
        internal override void Show()
        {
            this.goToMain();
        }

        /// <summary>
        /// Jumps straight to the direct save state with Begin run, without showing the bottom
        /// widgets that goToMain shows.
        /// </summary>
        internal override void ShowSaveScreen()
        {
            this.ChangeState(this.GetMenuControllerState(State.SAVE_DIRECT, false));
        }

        /// <summary>
        /// Returns true whenever any state is active, exactly like isVisible.
        /// </summary>
        internal override bool IsClosing()
        {
            if (this.state == null)
            {
                return false;
            }
            return true;
        }

        internal override bool isVisible()
        {
            if (this.state != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows all three bottom widgets whatever their Hide parameters say, unlike goToMain.
        /// </summary>
        internal override void ShowBottomWindows()
        {
            this.detail.Show();
            this.close.Show();
            this.sideInput.Show();
        }

        internal override void HideBottomWindows()
        {
            this.detail.Hide();
            this.close.Hide();
            this.sideInput.Hide();
        }

        /// <summary>
        /// The index must lie within Res.partyChars.
        /// </summary>
        private Texture GetHeroImageId(int index)
        {
            return this.Res.partyChars[index].image;
        }

        /// <summary>
        /// A null state closes the screen at once. A state reached as a return (IsBack) skips
        /// Begin, so it keeps whatever it held from before.
        /// </summary>
        private void ChangeState(MenuControllerState nextState)
        {
            // 1. To hide state..
            if (nextState == null)
            {
                // Just do it
                this.state = nextState;
                return;
            }

            if (!nextState.IsBack)
            {
                // 2. Go to one of main menu items..
                // Initialize it..
                nextState.Begin();
            }
            this.state = nextState;
        }

        /// <summary>
        /// Sets IsBack on the shared state object itself, so the flag stays until the next lookup
        /// of that state. The null slots in the table make this throw NullReferenceException.
        /// </summary>
        internal override MenuControllerState GetMenuControllerState(State state, bool isBack)
        {
            var ret = states[(int)state];
            ret.IsBack = isBack;
            return ret;
        }

        /// <summary>
        /// Only the Enabled flag changes here; IsTouchedLeft and IsTouchedRight still go to the
        /// drawer.
        /// </summary>
        internal override void EnableSideInput()
        {
            this.sideInput.Enabled = true;
        }

        internal override void DisableSideInput()
        {
            this.sideInput.Enabled = false;
        }

        /// <summary>
        /// Lets a state update the close and side-input images on their own, outside the main
        /// Update.
        /// </summary>
        internal override void UpdateCloseAndSideInput()
        {
            this.close.Update();
            this.sideInput.Update();
        }

        internal override void DrawCloseAndSideInput()
        {
            this.close.Draw();
            this.sideInput.Draw();
        }

        /// <summary>
        /// Returns both images to their default positions and also turns side input back on.
        /// </summary>
        internal override void ResetCloseAndSideInput()
        {
            this.close.ResetPosition();
            this.sideInput.ResetPosition();
            this.EnableSideInput();
        }

        /// <summary>
        /// Returns false before Initialize has created the close image. The left and right checks
        /// below have no such guard.
        /// </summary>
        internal override bool IsTouchedClose()
        {
            if (this.close == null) return false;
            return this.close.IsTouchedImage();
        }

        internal override bool IsTouchedLeft()
        {
            return this.sideInput.IsTouchedLeft();
        }

        internal override bool IsTouchedRight()
        {
            return this.sideInput.IsTouchedRight();
        }
    }
}
