/*
 * Title-screen wrappers around LayoutDrawer. Each class takes the first layout node marked for
 * in-game use with its usage (config, save or title); with no such node layoutDrawer stays null
 * and most calls do nothing. The config drawer reads controls 0 to 3 as BGM volume, SE volume,
 * message speed and cursor position, previews volume live, writes settings back on cancel, and
 * restores defaults on item 4. The save drawer previews the highlighted slot's save and reports
 * decide and cancel. Callers read the flags after each Update, since every Update clears them
 * first.
 */
using System;
using Mellero.Common;
using Mellero.Common.Rom;
using Microsoft.Xna.Framework;
using System.Linq;
using Mellero.Engine;

namespace Mellero.Engine {
    internal class TitleConfigDrawerWithLayout {
        LayoutDrawer layoutDrawer;
        GameMain gameMain;
        bool canceled;

        internal TitleConfigDrawerWithLayout(GameMain gameMain, Catalog catalog)
        {
            this.gameMain = gameMain;
            LayoutProperties layoutProperties = catalog.getLayoutProperties();
            Guid titleLayerGuid = layoutProperties.TitleGuid;
            var layoutNodes = layoutProperties.FindAllLayoutsWithUsage(LayoutProperties.LayoutNode.UsageInGame.config);
            // The first node with UseInGame wins and the loop stops there; later nodes are
            // ignored.
            foreach(var layoutNode in layoutNodes) {
                if(layoutNode.UseInGame) {
                    if(layoutDrawer != null) {
                        break;
                    }
                    layoutDrawer = new LayoutDrawer(gameMain, catalog, layoutNode.MenuSettings, false);
                    break;
                }
            }
            canceled = false;
        }

        internal void Update()
        {
            // The flag is reset every frame and set from the cancel key before the null check, so
            // cancel is reported even without a layout.
            canceled = false;
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU)) {
                canceled = true;
            }
            if(layoutDrawer == null) { return; }
            layoutDrawer?.Update();
            // While nothing is visible or an in/out animation runs, no values are read or applied.
            if(!layoutDrawer.IsAnytingVisible() || layoutDrawer.IsAnytingInOutAnimating()) { return; }
            float next_bgmVolume = layoutDrawer.GetSliderValueWithIndex(0);
            float next_seVolume = layoutDrawer.GetSliderValueWithIndex(1);
            float bgmMax = layoutDrawer.GetSliderMamixmumValueWithIndex(0);
            // The maximum is raised to at least 1 so the divisions below never divide by zero.
            // Example: slider 50 of 100 gives a master volume of 0.5.
            bgmMax = System.Math.Max(bgmMax, 1f);
            float seMax = layoutDrawer.GetSliderMamixmumValueWithIndex(1);
            seMax = System.Math.Max(seMax, 1f);

            int next_messageSpeed = layoutDrawer.GetSpinValueWithIndex(2);
            int next_cursorPosition = layoutDrawer.GetSpinValueWithIndex(3);

            var currentSelectItem = layoutDrawer.GetSelectIndex();
            // Volume is previewed live only while one of the two volume sliders is focused.
            if (currentSelectItem == 0 || currentSelectItem == 1) {
                Audio.setMasterVolume(next_bgmVolume / bgmMax, next_seVolume / seMax);
            }
            // Cancel is the point where settings are committed: slider values are truncated to int
            // and spin values are cast to their enums.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && layoutDrawer.IsAnytingVisible() && !layoutDrawer.IsAnytingInOutAnimating()) {
                var gameData = this.gameMain.data.system;
                gameData.bgmVolume = (int)next_bgmVolume;
                gameData.seVolume = (int)next_seVolume;
                gameData.messageSpeed = (Common.GameData.SystemData.MessageSpeed)next_messageSpeed;
                gameData.cursorPosition = (Common.GameData.SystemData.CursorPosition)next_cursorPosition;
                Audio.PlaySound(this.gameMain.se.cancel, 0.0f, 1.0f, 1.0f);
                return;
            }
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || layoutDrawer.HaveDecidedByTouch()) {
                if (layoutDrawer.IsAnytingVisible() && !layoutDrawer.IsAnytingInOutAnimating())
                {
                    // Item 4 restores the defaults and pushes them back into the controls and the
                    // audio; deciding on any other item does nothing here.
                    if (currentSelectItem == 4)
                    {
                        Audio.PlaySound(this.gameMain.se.item, 0.0f, 1.0f, 1.0f);
                        var gameData = this.gameMain.data.system;
                        gameData.restoreDefaults();
                        layoutDrawer.SetSliderValueWithIndex(gameData.bgmVolume, 0);
                        layoutDrawer.SetSliderValueWithIndex(gameData.seVolume, 1);
                        layoutDrawer.SetSpinValueWithIndex((int)gameData.messageSpeed, 2);
                        layoutDrawer.SetSpinValueWithIndex((int)gameData.cursorPosition, 3);
                        Audio.setMasterVolume(gameData.bgmVolume / bgmMax, gameData.seVolume / seMax);
                    }
                    return;
                }
            }
            return;
        }

        internal void Draw()
        {
            layoutDrawer?.Draw();
        }

        internal void Release() {
            layoutDrawer?.Release();
        }

        internal void Show()
        {
            layoutDrawer?.Show();
        }

        internal void Hide()
        {
            layoutDrawer?.Hide();
        }

        internal bool SelectCancel() {
            return canceled;
        }
    }

    internal class TitleSaveDrawerWithLayout {
        LayoutDrawer layoutDrawer;
        GameMain gameMain;
        AbstractRenderObject.GameContent gameContent;
        int currentSelectSaveIndex;
        bool decided;
        bool canceled;

        internal TitleSaveDrawerWithLayout(GameMain gameMain, Catalog catalog)
        {
            this.gameMain = gameMain;
            LayoutProperties layoutProperties = catalog.getLayoutProperties();
            Guid titleLayerGuid = layoutProperties.TitleGuid;
            var layoutNodes = layoutProperties.FindAllLayoutsWithUsage(LayoutProperties.LayoutNode.UsageInGame.save);
            foreach(var layoutNode in layoutNodes) {
                if(layoutNode.UseInGame) {
                    if(layoutDrawer != null) {
                        break;
                    }
                    layoutDrawer = new LayoutDrawer(gameMain, catalog, layoutNode.MenuSettings, false);
                    break;
                }
            }
            gameContent = new AbstractRenderObject.GameContent();
            this.currentSelectSaveIndex = 0;
            decided = false;
            canceled = false;
        }

        /// <summary>
        /// The decided and canceled flags describe only this frame; both are cleared before input
        /// is checked.
        /// </summary>
        internal void Update()
        {
            decided = false;
            canceled = false;
            // Escapeキーチェック
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU)) {
                canceled = true;
            }
            if(layoutDrawer == null) {
                return;
            }
            layoutDrawer?.Update();
            if (!layoutDrawer.IsAnytingVisible() || layoutDrawer.IsAnytingInOutAnimating()) { return; }
            var nextSelectIndex = layoutDrawer.GetSelectIndex();
            // The preview reloads only when the highlight changes. An empty save date means an
            // empty slot, which gets a player count of 0.
            if(currentSelectSaveIndex != nextSelectIndex) {
                string saveDate = Util.getSaveDate(nextSelectIndex, false);
                gameContent.SaveData = null;
                if(!string.IsNullOrEmpty(saveDate)) {
                    var nextGamedataManager = GameDataManager.Load(gameMain.catalog, nextSelectIndex);
                    gameContent.SaveData = new AbstractRenderObject.GameContent.SaveProperty(saveDate, nextGamedataManager);
                    layoutDrawer.ConfigureContentProperty(nextGamedataManager.party.PlayerCount, 1);
                } else {
                    layoutDrawer.ConfigureContentProperty(0, 1);
                }
                layoutDrawer.UpdateGameContent(gameContent);
            }
            // Stored after the comparison, so the next frame reloads only on a further change.
            currentSelectSaveIndex = nextSelectIndex;
            // Escapeキーでキャンセル
            if ((Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU) && layoutDrawer.IsAnytingVisible() && !layoutDrawer.IsAnytingInOutAnimating())) {
                Audio.PlaySound(gameMain.se.cancel, 0.0f, 1.0f, 1.0f);
                return;
            }
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) || layoutDrawer.HaveDecidedByTouch()) {
                if (layoutDrawer.IsAnytingVisible() && !layoutDrawer.IsAnytingInOutAnimating())
                {
                    // Decided is set even for an empty slot, which plays the cancel sound; callers
                    // check SelectSaveDataExist before loading.
                    decided = true;
                    string saveDate = Util.getSaveDate(nextSelectIndex, false);
                    if(string.IsNullOrEmpty(saveDate)) {
                        Audio.PlaySound(gameMain.se.cancel, 0.0f, 1.0f, 1.0f);
                        return;
                    }
                    Audio.PlaySound(gameMain.se.decide, 0.0f, 1.0f, 1.0f);
                    return;
                }
            }
        }

        internal void Draw()
        {
            layoutDrawer?.Draw();
        }

        internal void Release() {
            layoutDrawer?.Release();
        }

        /// <summary>
        /// Loads slot 0 as soon as the panel is shown, because Update reloads the preview only when
        /// the highlight moves away from the stored index.
        /// </summary>
        internal void Show()
        {
            // 0番けいのセーブデータを読み込んでプロパティをセットしておく
            layoutDrawer?.Show();
            if(layoutDrawer == null) { return; }
            layoutDrawer.ConfigureContentProperty(40, 0);
            var saveDate = Util.getSaveDate(0, false);
            if (!string.IsNullOrEmpty(saveDate)) {
                var nextGamedataManager = GameDataManager.Load(gameMain.catalog, 0);
                gameContent.SaveData = new AbstractRenderObject.GameContent.SaveProperty(saveDate, nextGamedataManager);
                layoutDrawer.ConfigureContentProperty(nextGamedataManager.party.PlayerCount, 1);
            } else {
                layoutDrawer.ConfigureContentProperty(0, 1);
            }
            layoutDrawer.UpdateGameContent(gameContent);
        }

        internal void Hide()
        {
            layoutDrawer?.Hide();
        }

        /// <summary>
        /// Falls back to slot 0 when there is no layout.
        /// </summary>
        internal int GetSelectIndex() {
            if(layoutDrawer == null) { return 0; }
            return layoutDrawer.GetSelectIndex();
        }

        internal bool SelectSaveDataExist() {
            if(layoutDrawer == null) { return false; }
            var selectIndex = layoutDrawer.GetSelectIndex();
            return !string.IsNullOrEmpty(Util.getSaveDate(selectIndex, false));
        }

        internal bool Decided() {
            return decided;
        }

        internal bool Canceled() {
            return canceled;
        }
    }

    internal class TitleDrawerWithLayout
    {
        /// <summary>
        /// Values 0 to 2 match the title menu indices, which CurrentSelectItemKind relies on.
        /// </summary>
        internal enum SelectItemKind {
            NewGame,
            Continue,
            Option
        }
        internal struct TouchResult {
            internal bool Touched { get; set; }
            internal int Index { get; set; }
            internal bool Decided { get; set; }

            internal TouchResult(bool touched, int index, bool decide) {
                Touched = touched;
                Index = index;
                Decided = decide;
            }
        }

        LayoutDrawer layoutDrawer;
        bool shown;
        /// <summary>
        /// Gray render status; its index list names the menu item drawn as disabled.
        /// </summary>
        AbstractRenderObject.RenderStatus renderStatus;

        internal TitleDrawerWithLayout(GameMain gameMain, Catalog catalog) {
            LayoutProperties layoutProperties = catalog.getLayoutProperties();
            Guid titleLayerGuid = layoutProperties.TitleGuid;
            foreach(var layoutNode in layoutProperties.AllLayoutNodes) {
                if(layoutNode.Usage == LayoutProperties.LayoutNode.UsageInGame.title && layoutNode.UseInGame) {
                    if(layoutDrawer != null) {
                        break;
                    }
                    layoutDrawer = new LayoutDrawer(gameMain, catalog, layoutNode.MenuSettings, false);
                    break;
                }
            }
            shown = false;
            renderStatus = new AbstractRenderObject.RenderStatus(Color.Gray);
        }

        internal void Initialize()
        {
            renderStatus = new AbstractRenderObject.RenderStatus(Color.Gray);
        }

        internal void Update()
        {
            // Show is deferred to the first Update and happens once per instance, since nothing
            // here sets shown back to false.
            if(shown == false) {
                layoutDrawer?.Show();
                shown = true;
            }
            layoutDrawer?.Update();
        }
        internal void Draw()
        {
            layoutDrawer?.Draw();
        }

        internal void Release() {
            layoutDrawer?.Release();
        }

        internal void Lock()
        {
            layoutDrawer?.Lock();
        }

        internal void Unlock()
        {
            layoutDrawer?.UnLock();
        }
        
        public bool IsEnableCurrentSelectItem()
        {
            // Only indices 0 to 2, the three SelectItemKind values, count as enabled.
            return layoutDrawer.GetSelectIndex() < (int)SelectItemKind.Option + 1;
        }
        internal SelectItemKind CurrentSelectItemKind()
        {
            int selectItem = layoutDrawer.GetSelectIndex();
            // Any index above Option is reported as Option.
            if(selectItem > (int)SelectItemKind.Option) { selectItem = (int)SelectItemKind.Option; }
            return (SelectItemKind)selectItem;
        }

        internal bool IsPlayAnimation()
        {
            return layoutDrawer != null && layoutDrawer.IsAnytingInOutAnimating();
        }

        internal void MoveCursorNextItem(AbstractRenderObject.NextObjectTypes nextObjectTypes)
        {
            layoutDrawer?.GoNextSubPanel(0, nextObjectTypes);
        }

        internal void MoveCursorPrevItem()
        {
            layoutDrawer?.GoPreviousSubPanel(0);
        }

        internal void SetSelectItem(int index) {
            layoutDrawer?.SetSelectIndex(index);
        }

        internal void SetSelectItemEnable(int index, bool enable)
        {
            layoutDrawer?.EnableSubPanel(enable, index);
            // The list is cleared on every call, so it holds at most the one index just disabled;
            // enabling any item clears it.
            renderStatus.indices.Clear();
            if(!enable && !renderStatus.indices.Contains(index)) {
                renderStatus.indices.Add(index);
            }
            layoutDrawer?.ChangeSubMenuContainerRenderStatus(renderStatus, false);
        }

        internal int GetSelectIndex()
        {
            // -1 signals that there is no layout.
            int selectIndex = -1;
            if (layoutDrawer != null)
            {
                selectIndex = layoutDrawer.GetSelectIndex();
            }
            return selectIndex;
        }

        internal bool HaveDecidedByTouch() {
            if(layoutDrawer == null) { return false; }
            return layoutDrawer.HaveDecidedByTouch();
        }

        internal TouchResult UpdateTouch() {
            TouchResult touchResult = new TouchResult(false, 0, false);
            // Only a touch held down is examined; otherwise the result is not touched, index 0,
            // not decided.
            if(!Touch.IsDown()) { return touchResult; }
            if(layoutDrawer == null) { return touchResult; }
            var subPanelTouchResult = layoutDrawer.ForceUpdateSubContainerTouch();
            touchResult.Touched = subPanelTouchResult.Item1;
            touchResult.Index = subPanelTouchResult.Item2;
            touchResult.Decided = layoutDrawer.HaveDecidedByTouch();
            return touchResult;
        }
    }
}
