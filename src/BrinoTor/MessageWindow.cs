/*
 * Shows queued map messages one at a time. PushMessage adds to the back, Draw shows the front
 * text, and each DECIDE press seen by Update removes the front. The window counts as visible while
 * any message is queued, and map code uses that to hold back hero input and the menu.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    // マップのメッセージ: 積まれた順に一つずつ出し、決定で次へ進む
    public class MessageWindow
    {
        public enum WindowType
        {
            MESSAGE,
            TELOP,
        }

        class Message
        {
            internal string text;
            internal int speaker;
            internal WindowType type;
        }

        Queue<Message> messages = new Queue<Message>();
        TextDrawer textDrawer = new TextDrawer(0);

        public void PushMessage(string text, int speaker, WindowType type)
        {
            messages.Enqueue(new Message { text = text, speaker = speaker, type = type });
        }

        internal bool isVisible()
        {
            return messages.Count > 0;
        }

        internal string getCurrentText()
        {
            return messages.Count > 0 ? messages.Peek().text : null;
        }

        internal void Update()
        {
            // Removes only one message per press.
            if (messages.Count > 0 && Input.KeyTest(Input.StateType.TRIGGER, Input.KeyStates.DECIDE, Input.GameState.WALK))
                messages.Dequeue();
        }

        internal void Draw()
        {
            if (messages.Count == 0)
                return;
            // The text box starts at x 48 and is 864 wide, so it ends 48 short of the right edge
            // of a 960 screen.
            textDrawer.DrawStringSoloColor(messages.Peek().text, new Vector2(48, 396), 864, TextDrawer.HorizontalAlignment.Left, Color.White);
        }

        // 幅に収まるように文字列を分ける
        internal static string[] SplitStringInnerWidth(string text, int width, TextDrawer textDrawer, float scale, SharpKmyGfx.Font font)
        {
            var result = new List<string>();
            foreach (var line in text.Split('\n'))
            {
                var rest = line;
                // Cuts the longest prefix that fits and repeats on the rest. A prefix never
                // shrinks below one character, so a single character that is too wide still forms
                // its own line. Example: each character 30 wide, scale 1, width 100, text "abcdef"
                // measuring 180; n falls to 3 (90), giving "abc" and then "def".
                while (rest.Length > 1 && textDrawer.MeasureString(font, rest).X * scale > width)
                {
                    int n = rest.Length - 1;
                    while (n > 1 && textDrawer.MeasureString(font, rest.Substring(0, n)).X * scale > width)
                        n--;
                    result.Add(rest.Substring(0, n));
                    rest = rest.Substring(n);
                }
                // Each newline-separated line ends with its remaining text, even when that text is
                // empty.
                result.Add(rest);
            }
            return result.ToArray();
        }
    }
}
