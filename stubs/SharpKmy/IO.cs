// Stand-in for SharpKmyIO, the maker's input devices: keys come from a text stream, one key name a line, each down for one frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace SharpKmyIO
{
    public enum INPUTID
    {
        NONE,
        STICK,
        STICK_2
    }

    public class Controller
    {
        private readonly List<Tuple<string, int, INPUTID, float>> inputs = new List<Tuple<string, int, INPUTID, float>>();

        public void addInput(string name, int index, INPUTID id, float scale)
        {
            inputs.Add(Tuple.Create(name, index, id, scale));
        }

        public List<Tuple<string, int, INPUTID, float>> getInputs()
        {
            return inputs;
        }
    }

    public static class Keyboard
    {
        public const int IDLE_FRAMES = 40;

        private static TextReader reader = Console.In;
        private static int down = -1;
        private static int idle;
        private static bool ended;

        /// <summary>
        /// Only one key is ever down in a frame, whereas a real keyboard reports every key held.
        /// </summary>
        public static bool isDown(int keyCode)
        {
            return keyCode == down;
        }

        internal static void setInput(TextReader input)
        {
            reader = input;
            down = -1;
            idle = 0;
            ended = false;
        }

        // Moves the device one frame on; false once the input is over and its last idle frames are spent.
        internal static bool nextFrame()
        {
            down = -1;
            while (idle == 0)
            {
                string line = ended ? null : reader.ReadLine();
                if (line == null)
                {
                    ended = true;
                    return false;
                }
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                int n;
                var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                // "wait N" gives N frames with no key, and a negative N counts as 0; "wait 3" then
                // "A" keeps A up for three frames.
                if (words.Length == 2 && words[0].Equals("wait", StringComparison.OrdinalIgnoreCase) && int.TryParse(words[1], out n))
                {
                    idle = Math.Max(n, 0);
                    continue;
                }
                Keys key;
                if (char.IsLetter(line[0]) && line.IndexOf(',') < 0 && Enum.TryParse(line, true, out key))
                {
                    down = (int)key;
                    idle = IDLE_FRAMES;
                    return true;
                }
                Console.Error.WriteLine("warning: unknown key name '" + line + "' skipped");
            }
            idle--;
            return true;
        }
    }
}
