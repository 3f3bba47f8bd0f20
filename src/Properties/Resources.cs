namespace Mellero.Engine.Properties
{
    internal static class Resources
    {
        internal static string str_Warning = "Warning";
        internal static string str_WarnimgCantFindFile2 = "Could not find the file {0}.";
        internal static string str_WarnimgConfigFileLine = "{0}: these lines could not be read: {1}";
    }
}
