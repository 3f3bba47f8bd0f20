/*
 * Gives each layout-menu screen a common life cycle around its optional LayoutDrawer. Begin,
 * Update, Draw and End pass the call to the drawer, if there is one, and then run a hook that
 * subclasses override. Update returns the screen to show next. PreviousState links each screen to
 * the one it was opened over.
 */
namespace Mellero.Engine
{
    /// <summary>
    /// レイアウトメニューの画面ひとつ分のステート．描画は LayoutDrawer が行う．
    /// </summary>
    internal abstract class LayoutMenuControllerState
    {
        protected LayoutMenuController menuController;

        internal LayoutDrawer LayoutDrawer { get; set; }
        internal LayoutMenuControllerState PreviousState { get; set; }

        internal LayoutMenuControllerState(LayoutMenuController menuController)
        {
            this.menuController = menuController;
        }

        internal LayoutMenuControllerState(LayoutMenuController menuController, LayoutDrawer layoutDrawer)
            : this(menuController)
        {
            LayoutDrawer = layoutDrawer;
        }

        internal void Begin()
        {
            LayoutDrawer?.Show();
            BeginCallback();
        }

        internal LayoutMenuControllerState Update()
        {
            LayoutDrawer?.Update();
            return UpdateCallback();
        }

        internal void Draw()
        {
            LayoutDrawer?.Draw();
            DrawCallback();
        }

        internal void End()
        {
            LayoutDrawer?.Hide();
            EndCallBack();
        }

        internal void Lock()
        {
            LayoutDrawer?.Lock();
        }

        internal void UnLock()
        {
            LayoutDrawer?.UnLock();
        }

        // この画面と，その下に開いている画面の内容を描き直す
        internal void UpdateGameContent(AbstractRenderObject.GameContent gameContent)
        {
            // Walks down the chain, e.g. item, category, main menu. It stops after the main menu,
            // whose PreviousState Show sets to null.
            for (var state = this; state != null; state = state.PreviousState)
            {
                state.LayoutDrawer?.UpdateGameContent(gameContent);
            }
        }

        protected virtual void BeginCallback()
        {
        }

        protected virtual void EndCallBack()
        {
        }

        /// <summary>
        /// Return this to stay, a screen already open to go back, null to close the menu, or a new
        /// screen to open it.
        /// </summary>
        protected abstract LayoutMenuControllerState UpdateCallback();

        protected virtual void DrawCallback()
        {
        }
    }
}
