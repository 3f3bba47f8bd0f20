/*
 * Runs a two-choice prompt on top of CommonWindow. setInfo loads the message and both labels and
 * puts the cursor on the first choice. Show clears the answer, UpdateCallback reads the menu keys
 * each frame, and DrawCallback lays out the message with one boxed row per choice below it.
 */
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// はい/いいえを尋ねるウインドウ (result: 0 はい, 1 いいえ, -1 未決定)
    /// </summary>
    internal class AskWindow : CommonWindow
    {
        private string message = "";
        private string[] choices = new string[2];

        internal int result = -1;
        internal int selected;

        internal void setInfo(string message, string yes, string no)
        {
            this.message = message;
            choices[0] = yes;
            choices[1] = no;
            selected = 0;
        }

        internal override void Show()
        {
            base.Show();
            result = -1;
        }

        internal override void UpdateCallback()
        {
            // The answer is cleared every frame, so a decided value is visible to the caller only
            // during the frame in which the key fired.
            result = -1;
            if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU) ||
                Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
            {
                // Up and down both flip the cursor between 0 and 1, because there are exactly two
                // choices.
                selected = 1 - selected;
                Audio.PlaySound(p.owner.Parent.owner.se.select);
            }
            else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.MENU))
            {
                result = selected;
            }
            else if (Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.CANCEL, Input.GameState.MENU))
            {
                // Cancel counts as choosing the second option, whatever the cursor is on.
                result = 1;
            }
        }

        internal override void DrawCallback()
        {
            var origin = windowPos - maxWindowSize / 2 + new Vector2(p.window.paddingLeft, p.window.paddingTop);
            p.textDrawer.DrawStringSoloColor(message, origin, innerWidth, TextDrawer.HorizontalAlignment.Left, color);
            // Each choice row is one text height plus 8 pixels tall, and the rows are stacked
            // starting one row below the message.
            int lineHeight = (int)p.textDrawer.MeasureString(message).Y + 8;
            for (int i = 0; i < choices.Length; i++)
            {
                var pos = origin + new Vector2(0, lineHeight * (i + 1));
                (i == selected ? p.selBox : p.unselBox).Draw(pos, new Vector2(innerWidth, lineHeight), color);
                p.textDrawer.DrawStringSoloColor(choices[i], pos, innerWidth, TextDrawer.HorizontalAlignment.Center, color);
            }
        }
    }
}
