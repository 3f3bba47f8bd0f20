// Stand-in for SharpKmy.Entry, the maker's native main loop: frames follow the input lines, and the text drawn in a frame goes to the output when it changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SharpKmy
{
    public static class Entry
    {
        private static TextWriter output = Console.Out;
        private static List<string> frameTexts = new List<string>();
        private static List<string> printedTexts = new List<string>();

        public static void initialize()
        {
        }

        public static void setInput(TextReader reader)
        {
            SharpKmyIO.Keyboard.setInput(reader);
            frameTexts = new List<string>();
            printedTexts = new List<string>();
        }

        public static void setOutput(TextWriter writer)
        {
            output = writer;
        }

        public static bool update()
        {
            return SharpKmyIO.Keyboard.nextFrame();
        }

        public static void endFrame()
        {
            if (!frameTexts.SequenceEqual(printedTexts))
            {
                foreach (var text in frameTexts)
                {
                    output.WriteLine(text);
                }
                output.WriteLine("----");
                output.Flush();
                printedTexts = frameTexts;
            }
            frameTexts = new List<string>();
        }

        // A virtual clock: the input waits on a stream, so wall time means nothing.
        public static float getElapsedTime()
        {
            return 1.0f / 60;
        }

        public static void enableVSync(bool enable)
        {
        }

        public static void renderResourceLock()
        {
        }

        public static void renderResourceUnlock()
        {
        }

        internal static void addText(string text)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                frameTexts.Add(text.Replace("\r", "").Replace('\n', ' '));
            }
        }
    }
}
