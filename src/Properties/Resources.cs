/*
 * Holds fixed message formats and built-in text: warning formats with numbered placeholders, a
 * default menu item list, an MSBuild project template and a default pad configuration.
 */
namespace Mellero.Engine.Properties
{
    internal static class Resources
    {
        internal static string str_Warning = "Warning";
        /// <summary>
        /// Takes only the file name as {0}; the two formats below also take {1} between their two
        /// sentences.
        /// </summary>
        internal static string str_WarnimgCantFindFile2 = "Could not find the file {0}.";
        /// <summary>
        /// {0} and {1} are filled in that order by whoever formats this.
        /// </summary>
        internal static string str_WarnimgConfigFileLine = "{0}: these lines could not be read: {1}";
        internal static string str_WarningCantFindFile = "Could not find the file {0}.{1}The default settings are used.";
        internal static string str_WarningBrokenFile = "The file {0} could not be read.{1}The default settings are used.";
        /// <summary>
        /// Seven items in one column, each 160 by 40, so position_y steps by the height: 0, 40, and
        /// so on up to 240. The column ends at 280.
        /// </summary>
        internal static string defaultMenuItems =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><menuitems>" +
            "<menuitem><position_x>0</position_x><position_y>0</position_y><width>160</width><height>40</height><type>ITEM</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>40</position_y><width>160</width><height>40</height><type>SKILL</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>80</position_y><width>160</width><height>40</height><type>EQUIP</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>120</position_y><width>160</width><height>40</height><type>SAVE</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>160</position_y><width>160</width><height>40</height><type>CONFIG</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>200</position_y><width>160</width><height>40</height><type>EXIT</type></menuitem>" +
            "<menuitem><position_x>0</position_x><position_y>240</position_y><width>160</width><height>40</height><type>CLOSE</type></menuitem>" +
            "</menuitems>";
        // {0} 対象の .NET Framework, {1} 実行ファイルのフォルダ, {2} スクリプトの Compile 行
        internal static string str_ProjectTemplate =
            "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
            "  <PropertyGroup>\n    <OutputType>Library</OutputType>\n    <TargetFrameworkVersion>{0}</TargetFrameworkVersion>\n  </PropertyGroup>\n" +
            "  <ItemGroup>\n    <Reference Include=\"{1}common.dll\" />\n    <Reference Include=\"{1}brinotor.dll\" />\n    <Reference Include=\"{1}SharpKmyCore.dll\" />\n  </ItemGroup>\n" +
            "  <ItemGroup>\n{2}  </ItemGroup>\n" +
            "  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\n</Project>\n";
        /// <summary>
        /// Turns the virtual pad on and assigns STICK_2 to two camera actions: horizontal clockwise
        /// rotation and vertical rotation up.
        /// </summary>
        internal static string defaultPadConfig =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Config><IsUseVirtualPad>true</IsUseVirtualPad><ControlPadAssignList>" +
            "<ControlPadAssign><Name>PAD_CAMERA_HORIZONTAL_ROT_CLOCKWISE</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "<ControlPadAssign><Name>PAD_CAMERA_VERTICAL_ROT_UP</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "</ControlPadAssignList></Config>";
    }
}
