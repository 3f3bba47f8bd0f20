/*
 * Runs the title screen as a small state machine. TITLE waits for a choice, SAVE shows the slot
 * list to load from, and CONFIG shows the options. Choosing Continue or Option locks the title
 * drawer and shows the matching drawer, and Back unlocks it and returns to TITLE. Loading a slot
 * replaces or merges into the owner's game data and then reserves the map scene.
 */
using Mellero.Common;

namespace Mellero.Engine
{
    internal class TitleScene : SceneBase
    {
        enum State
        {
            TITLE,
            SAVE,
            CONFIG,
        }

        /// <summary>
        /// Continue is enabled only if at least one of these slots has a save date.
        /// </summary>
        const int SAVE_SLOTS = 40;

        TitleDrawerWithLayout titleDrawer;
        TitleSaveDrawerWithLayout saveDrawer;
        TitleConfigDrawerWithLayout configDrawer;
        State state;
        // タイトルのオプションで設定を変えたか（変えたときはロードしたデータにも引き継ぐ）
        bool configured;

        public override void initialize()
        {
            titleDrawer = new TitleDrawerWithLayout(owner, owner.catalog);
            saveDrawer = new TitleSaveDrawerWithLayout(owner, owner.catalog);
            configDrawer = new TitleConfigDrawerWithLayout(owner, owner.catalog);
            titleDrawer.SetSelectItemEnable((int)TitleDrawerWithLayout.SelectItemKind.Continue, SaveExists());
            state = State.TITLE;
        }

        static bool SaveExists()
        {
            for (int i = 0; i < SAVE_SLOTS; i++)
            {
                // A slot counts as used when its save date text is not empty.
                if (!string.IsNullOrEmpty(Util.getSaveDate(i, false)))
                {
                    return true;
                }
            }
            return false;
        }

        public override void finalize()
        {
            // Releases all three drawers created in initialize.
            titleDrawer.Release();
            saveDrawer.Release();
            configDrawer.Release();
        }

        public override void Update()
        {
            // The title drawer keeps being updated while a sub-drawer is shown.
            titleDrawer.Update();
            switch (state)
            {
                case State.TITLE:
                    UpdateTitle();
                    break;
                case State.SAVE:
                    saveDrawer.Update();
                    if (saveDrawer.Canceled())
                    {
                        saveDrawer.Hide();
                        Back();
                    }
                    else if (saveDrawer.Decided() && saveDrawer.SelectSaveDataExist())
                    {
                        // Reached only when the chosen slot holds data; deciding on an empty slot
                        // is ignored.
                        var data = GameDataManager.Load(owner.catalog, saveDrawer.GetSelectIndex());
                        // After the options screen was visited, the loaded data goes to
                        // TakeOverSettings; otherwise it simply becomes the owner's data.
                        if (configured)
                        {
                            owner.TakeOverSettings(data);
                        }
                        else
                        {
                            owner.data = data;
                        }
                        // The state stays SAVE; the scene change is only reserved here.
                        owner.ReservationChangeScene(GameMain.Scenes.MAP);
                    }
                    break;
                case State.CONFIG:
                    configDrawer.Update();
                    if (configDrawer.SelectCancel())
                    {
                        configDrawer.Hide();
                        // Set on every exit from the options screen, whether or not a value was
                        // changed.
                        configured = true;
                        Back();
                    }
                    break;
            }
        }

        void UpdateTitle()
        {
            // No choice is taken while the title animation plays.
            if (titleDrawer.IsPlayAnimation())
            {
                return;
            }
            // A choice needs a DECIDE press in the MENU input state or a touch decision.
            if (!Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) && !titleDrawer.HaveDecidedByTouch())
            {
                return;
            }
            // タイトルのレイアウトがないゲームでは New Game のみ
            var kind = titleDrawer.GetSelectIndex() < 0 ? TitleDrawerWithLayout.SelectItemKind.NewGame : titleDrawer.CurrentSelectItemKind();
            switch (kind)
            {
                case TitleDrawerWithLayout.SelectItemKind.NewGame:
                    Audio.PlaySound(owner.se.decide);
                    owner.StartNewGame();
                    break;
                case TitleDrawerWithLayout.SelectItemKind.Continue:
                    Audio.PlaySound(owner.se.decide);
                    // The title drawer is locked while a sub-drawer is shown; Back unlocks it.
                    titleDrawer.Lock();
                    saveDrawer.Show();
                    state = State.SAVE;
                    break;
                case TitleDrawerWithLayout.SelectItemKind.Option:
                    Audio.PlaySound(owner.se.decide);
                    titleDrawer.Lock();
                    configDrawer.Show();
                    state = State.CONFIG;
                    break;
            }
        }

        void Back()
        {
            titleDrawer.Unlock();
            state = State.TITLE;
        }

        public override void Draw()
        {
            titleDrawer.Draw();
            // Sub-drawers are drawn after the title so they appear over it.
            if (state == State.SAVE)
            {
                saveDrawer.Draw();
            }
            if (state == State.CONFIG)
            {
                configDrawer.Draw();
            }
        }
    }
}
