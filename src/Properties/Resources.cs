namespace Mellero.Engine.Properties
{
    internal static class Resources
    {
        internal static string str_Warning = "Warning";
        internal static string str_WarnimgCantFindFile2 = "Could not find the file {0}.";
        internal static string str_WarnimgConfigFileLine = "{0}: these lines could not be read: {1}";
        internal static string defaultPadConfig =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Config><IsUseVirtualPad>true</IsUseVirtualPad><ControlPadAssignList>" +
            "<ControlPadAssign><Name>PAD_CAMERA_HORIZONTAL_ROT_CLOCKWISE</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "<ControlPadAssign><Name>PAD_CAMERA_VERTICAL_ROT_UP</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "</ControlPadAssignList></Config>";
    }
}
