/*
 * Runs the pause menu and short toast messages on top of the map. UpdateMenu runs before the map
 * each frame; by returning true it stops MapScene.Update from updating the map while the menu is
 * open or being opened. It also gives events and items the hooks they call: control locking,
 * starting common events and refreshing the hero's graphic.
 */
using System;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // マップ画面のポーズメニューまわり
    public partial class MapScene
    {
        /// <summary>
        /// A toast stays on screen for this many Update frames.
        /// </summary>
        const int TOAST_FRAMES = 90;

        internal MenuControllerBase menuWindow;
        bool controlLocked;
        string toastText;
        int toastFrames;

        void InitializeMenu()
        {
            // ゲームデータのメインメニューのレイアウトが使われていればレイアウトメニュー
            var mainMenus = owner.catalog.getLayoutProperties().FindAllLayoutsWithUsage(Mellero.Common.Rom.LayoutProperties.LayoutNode.UsageInGame.mainMenu);
            // Any main menu layout marked for in-game use selects the layout menu; otherwise the
            // modern menu is used.
            menuWindow = mainMenus.Exists(x => x.UseInGame) ? (MenuControllerBase)new LayoutMenuController() : new ModernMenuController();
            menuWindow.Parent = this;
            menuWindow.Initialize();
        }

        // メニューが開いていれば true (マップは動かさない)
        bool UpdateMenu()
        {
            if (toastFrames > 0)
            {
                // The toast counts down even while the menu is open.
                toastFrames--;
            }
            if (menuWindow.isVisible())
            {
                menuWindow.Update();
                return true;
            }
            // Opening needs no control lock, no battle, no running event, no visible message and a
            // fresh MENU press.
            if (!controlLocked && !isBattle && !eventRunner.isRunning() && !messageWindow.isVisible() && Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.MENU, Input.GameState.WALK))
            {
                // The frame that opens the menu also returns true, so the map does not update on
                // that frame.
                menuWindow.Show();
                return true;
            }
            return false;
        }

        void DrawMenu()
        {
            if (menuWindow.isVisible())
            {
                menuWindow.Draw();
            }
            if (toastFrames > 0)
            {
                // Centred at x 480, half of the 960 screen width.
                textDrawer.DrawStringSoloColor(toastText, new Vector2(480, 32), 0, TextDrawer.HorizontalAlignment.Center, Color.White);
            }
        }

        internal void LockControl()
        {
            controlLocked = true;
        }

        internal void UnlockControl()
        {
            controlLocked = false;
        }

        // メニューが開いている間はマップを更新しない (UpdateMenu) ので、イベントはそれで止まっている
        internal void ExclusionAllEvents(MapCharacter except = null, bool exclusion = true)
        {
        }

        internal void ShowToast(string text)
        {
            toastText = text;
            // A new toast replaces the current one and restarts the full count.
            toastFrames = TOAST_FRAMES;
        }

        // アイテムやスキルから呼ばれるコモンイベント (カタログのイベント) を始める: 始まれば実行するものを返す
        internal EventRunner ExecCommon(Guid commonEvent)
        {
            var ev = owner.catalog.getItemFromGuid<Mellero.Common.Rom.Event>(commonEvent);
            // Returns null without starting anything when the event is missing from the catalog or
            // another event is already running.
            if (ev == null || eventRunner.isRunning())
            {
                return null;
            }
            // The common event runs with the hero as its character.
            eventRunner.Start(hero, ev);
            return eventRunner;
        }

        // そのコモンイベントがあれば、それを実行するもの
        internal EventRunner GetScriptRunner(Guid commonEvent)
        {
            // Hands back the shared runner without starting it and without checking whether it is
            // busy.
            return owner.catalog.getItemFromGuid<Mellero.Common.Rom.Event>(commonEvent) == null ? null : eventRunner;
        }

        // 先頭のメンバーが変わった (進化した) ときに主人公の見た目を取り直す
        internal void RefreshHeroMapChr(bool changeGraphic)
        {
            var graphic = owner.catalog.getItemFromGuid<Mellero.Common.Resource.GfxResourceBase>(owner.data.party.getPlayerGraphic(0));
            // With changeGraphic false, or no graphic for the first party slot, the hero keeps its
            // current look.
            if (changeGraphic && graphic != null)
            {
                hero.ChangeGraphic(graphic);
            }
        }
    }
}
