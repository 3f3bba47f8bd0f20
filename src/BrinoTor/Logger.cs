/*
 * Writes one line of text to the standard error stream.
 */
namespace Mellero.Engine
{
    internal static class Logger
    {
        internal static void Put(string text)
        {
            System.Console.Error.WriteLine(text);
        }
    }
}
