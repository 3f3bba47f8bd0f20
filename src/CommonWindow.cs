/*
 * Base class for the menu windows. It holds the shared ParamSet, a position given as the window
 * centre, a maximum size, and a fade state. Show makes the window visible, and each Update moves
 * the alpha by 32 toward 255 / alphaDivisor. Hide fades the alpha to 0 and then returns the window
 * to HIDE_WINDOW. Subclasses override UpdateCallback for input and DrawCallback for content.
 * Update calls UpdateCallback only while the window is neither locked nor fading out, and Draw
 * paints the frame before DrawCallback. The list helpers UpdateListSelection and DrawListRows are
 * shared by the list windows. Initialize must run first, since nearly everything reads p.
 */
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// メニュー画面のウインドウの親クラス
    /// </summary>
    internal class CommonWindow
    {
        internal enum WindowState
        {
            HIDE_WINDOW,
            SHOW_WINDOW,
        }

        internal class ImageInstance
        {
            internal Texture image;
            internal GfxResourceBase graphic;

            internal void ChangeGraphic(Texture image, GfxResourceBase graphic)
            {
                this.image = image;
                this.graphic = graphic;
            }
        }

        internal class ParamSet
        {
            internal GameSettings gs;
            internal MenuControllerBase owner;
            internal WindowDrawer window;
            internal WindowDrawer unselBox;
            internal WindowDrawer selBox;
            internal WindowDrawer subWindow;
            internal WindowDrawer msgWindow;
            internal WindowDrawer choicesWindow;
            internal TextDrawer textDrawer;
            internal Texture pageImgId;
            internal Texture msgPauseImgId;
            internal Character msgPauseRes;
            internal ImageInstance[] partyChars;
            internal ImageInstance[] reserveChars;
            internal MapCharacter detailChr;
            internal MenuSettings.MenuItem def;

            internal ParamSet clone()
            {
                // MemberwiseClone makes a shallow copy: the clone shares the same drawers,
                // settings and character arrays.
                return (ParamSet)MemberwiseClone();
            }
        }

        /// <summary>
        /// With a step of 32, a fade from 0 to 255 takes 8 updates.
        /// </summary>
        const int FADE_STEP = 32;

        internal ParamSet p;
        internal int innerWidth;
        internal int innerHeight;
        internal Vector2 maxWindowSize;
        internal Vector2 windowPos;
        /// <summary>
        /// The alpha starts at 0, so the first Show fades the window in.
        /// </summary>
        internal Color color = new Color(255, 255, 255, 0);
        internal bool locked;
        internal WindowState windowState = WindowState.HIDE_WINDOW;
        bool hiding;
        int alphaDivisor = 1;

        public virtual void Initialize(ParamSet pset, int x, int y, int maxWidth, int maxHeight)
        {
            p = pset;
            windowPos = new Vector2(x, y);
            maxWindowSize = new Vector2(maxWidth, maxHeight);
            // Resize reads p.window's padding, so p must be assigned before it.
            Resize();
        }

        internal virtual void Resize()
        {
            // The inner size is the maximum size minus the paddings. For example, a width of 400
            // with padding 16 + 16 gives 368.
            innerWidth = (int)maxWindowSize.X - p.window.paddingLeft - p.window.paddingRight;
            innerHeight = (int)maxWindowSize.Y - p.window.paddingTop - p.window.paddingBottom;
        }

        internal virtual void Show()
        {
            windowState = WindowState.SHOW_WINDOW;
            hiding = false;
            locked = false;
            // Show resets the divisor but not color, so the fade continues from the current alpha.
            alphaDivisor = 1;
        }

        internal virtual void Hide()
        {
            // The window stays in SHOW_WINDOW until Update has faded the alpha to 0.
            hiding = true;
        }

        internal void Lock()
        {
            locked = true;
        }

        internal virtual void Unlock()
        {
            locked = false;
            // Unlocking also restores the full-opacity target that DiluteAlpha lowered.
            alphaDivisor = 1;
        }

        // 後ろに回ったウインドウを薄くする
        internal void DiluteAlpha(int divisor)
        {
            // The divisor must not be zero, because Update computes 255 / divisor. For example, a
            // divisor of 2 makes the target 127.
            alphaDivisor = divisor;
        }

        internal void SetWindowPosition(int x, int y)
        {
            windowPos = new Vector2(x, y);
        }

        internal void Update()
        {
            if (windowState == WindowState.HIDE_WINDOW)
                return;
            // An integer target of 0 when hiding, otherwise 255 divided by the current divisor.
            int target = hiding ? 0 : 255 / alphaDivisor;
            int alpha = color.A;
            // The alpha steps toward the target without overshooting. For example, 250 with target
            // 127 goes 218, 186, 154, then 127.
            alpha = alpha < target ? System.Math.Min(target, alpha + FADE_STEP) : System.Math.Max(target, alpha - FADE_STEP);
            color = new Color(255, 255, 255, alpha);
            // The state changes only once the alpha has reached exactly 0. That frame neither
            // handles input nor keeps the hiding flag.
            if (hiding && alpha == 0)
            {
                windowState = WindowState.HIDE_WINDOW;
                hiding = false;
                return;
            }
            // Input is handled only by a window that is active and visible.
            if (!locked && !hiding)
                UpdateCallback();
        }

        internal void Draw()
        {
            if (windowState == WindowState.HIDE_WINDOW)
                return;
            // windowPos is the centre, so half the size is subtracted to get the top-left corner.
            p.window.Draw(windowPos - maxWindowSize / 2, maxWindowSize, color);
            DrawCallback();
        }

        // 一覧の選択: カーソルを動かし、決定で選択番号、キャンセルで -2、それ以外は -1 を返す
        internal int UpdateListSelection(SingleColumnPageSelector selector)
        {
            // The old index is kept so the select sound plays only when the cursor really moved.
            int prevSelected = selector.Selected;
            // Only one direction is taken per frame, checked in the order up, down, left, right.
            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
                selector.MoveUp();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
                selector.MoveDown();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
                selector.MoveLeft();
            else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
                selector.MoveRight();
            if (prevSelected != selector.Selected)
                Audio.PlaySound(p.owner.Parent.owner.se.select);

            // On an empty list, decide is ignored and falls through to the cancel check or to -1.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU) && selector.ItemAmount > 0)
                return selector.Selected;
            // Decide is checked first, so if both keys trigger in the same frame, the selection
            // wins.
            if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU))
            {
                Audio.PlaySound(p.owner.Parent.owner.se.cancel);
                return -2;
            }
            return -1;
        }

        // 一覧の今のページの行を描く
        internal void DrawListRows(SingleColumnPageSelector selector, System.Func<int, string> rowText)
        {
            var origin = windowPos - maxWindowSize / 2 + new Vector2(p.window.paddingLeft, p.window.paddingTop);
            // The inner height is split evenly among the page rows. For example, 368 / 8 gives 46
            // pixels per row. Max(1, …) avoids dividing by zero.
            int rowHeight = innerHeight / System.Math.Max(1, selector.Row);
            // This is the first index of the page that holds the cursor. For example, Selected 11
            // with Row 8 gives 8, and rows 8 up to min(16, ItemAmount) - 1 are drawn.
            int first = selector.Selected / System.Math.Max(1, selector.Row) * selector.Row;
            for (int i = first; i < System.Math.Min(first + selector.Row, selector.ItemAmount); i++)
            {
                var pos = origin + new Vector2(0, rowHeight * (i - first));
                (i == selector.Selected ? p.selBox : p.unselBox).Draw(pos, new Vector2(innerWidth, rowHeight), color);
                p.textDrawer.DrawStringSoloColor(rowText(i), pos, innerWidth, TextDrawer.HorizontalAlignment.Left, color);
            }
        }

        internal virtual void UpdateCallback()
        {
        }

        internal virtual void DrawCallback()
        {
        }
    }
}
