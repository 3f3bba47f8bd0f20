namespace Mellero.Engine.Properties
{
    internal static class Resources
    {
        internal static string str_Warning = "Warning";
        internal static string str_WarnimgCantFindFile2 = "Could not find the file {0}.";
        internal static string str_WarnimgConfigFileLine = "{0}: these lines could not be read: {1}";
        // {0} 対象の .NET Framework, {1} 実行ファイルのフォルダ, {2} スクリプトの Compile 行
        internal static string str_ProjectTemplate =
            "<Project ToolsVersion=\"15.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
            "  <PropertyGroup>\n    <OutputType>Library</OutputType>\n    <TargetFrameworkVersion>{0}</TargetFrameworkVersion>\n  </PropertyGroup>\n" +
            "  <ItemGroup>\n    <Reference Include=\"{1}common.dll\" />\n    <Reference Include=\"{1}brinotor.dll\" />\n    <Reference Include=\"{1}SharpKmyCore.dll\" />\n  </ItemGroup>\n" +
            "  <ItemGroup>\n{2}  </ItemGroup>\n" +
            "  <Import Project=\"$(MSBuildToolsPath)\\Microsoft.CSharp.targets\" />\n</Project>\n";
        internal static string defaultPadConfig =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
            "<Config><IsUseVirtualPad>true</IsUseVirtualPad><ControlPadAssignList>" +
            "<ControlPadAssign><Name>PAD_CAMERA_HORIZONTAL_ROT_CLOCKWISE</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "<ControlPadAssign><Name>PAD_CAMERA_VERTICAL_ROT_UP</Name><InputID>STICK_2</InputID></ControlPadAssign>" +
            "</ControlPadAssignList></Config>";
    }
}
