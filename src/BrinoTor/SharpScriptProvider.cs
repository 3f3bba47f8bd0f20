/*
 * Compiles C# script files at runtime into in-memory assemblies, caches them by path, and creates
 * the class named after each file as an SgbObject bound to a map character. createBind goes
 * through getAssemblyInfo, which reads the source, compiles it against the engine and framework
 * assemblies, and reports failures to the scene's message window and the log. A failure at any
 * step yields null. The class can also write a .csproj listing every .cs file under a script
 * folder, fill in the target framework taken from this assembly's own attribute, and open that
 * project through the shell.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Mellero.Common;
using Mellero.Engine.Properties;

namespace Mellero.Engine
{
    public class SharpScriptProvider
    {
        public const string sTemplate = "using System;\r\nusing Mellero.Engine;\r\nusing System.Windows.Forms;\r\n\r\nnamespace SGB\r\n{\r\n    public class /*ClassName*/ : SgbObject\r\n    {\r\n        public override void Start()\r\n        {\r\n            // キャラクターが生成される時に、このメソッドがコールされます。\r\n        }\r\n\r\n        public override void Update()\r\n        {\r\n            // キャラクターが生存している間、\r\n            // 毎フレームこのキャラクターのアップデート前にこのメソッドがコールされます。\r\n        }\r\n\r\n        public override void BeforeUpdate()\r\n        {\r\n            // キャラクターが生存している間、\r\n            // 毎フレーム、イベント内容の実行前にこのメソッドがコールされます。\r\n        }\r\n\r\n        public override void Destroy()\r\n        {\r\n            // キャラクターが破棄される時に、このメソッドがコールされます。\r\n        }\r\n    }\r\n}\r\n";

        /// <summary>
        /// One Compile item per script; {0} receives a relative path produced by getScriptFileList.
        /// </summary>
        public const string sProjectFileEntryTemplate =
        "    <Compile Include=\"{0}\" />";

        /// <summary>
        /// Used only to show compile errors in its message window; when it is null, the errors go
        /// to the log alone.
        /// </summary>
        public static MapScene owner;

        /// <summary>
        /// Pairs a compiled assembly with the full type name that createBind instantiates from it.
        /// </summary>
        public class AsmInfo
        {
            public Assembly asm;
            public string className;
        }

        /// <summary>
        /// Keyed by the exact path string. Only successful compiles are stored, so a failing file
        /// is compiled again on every request. Nothing here removes entries, so a file edited after
        /// its first successful compile keeps its first assembly.
        /// </summary>
        static Dictionary<string, AsmInfo> sAsmDict = new Dictionary<string, AsmInfo>();

        /// <summary>
        /// Returns the cached entry when there is one. Returns null if the file is missing or
        /// compilation reports anything; otherwise it compiles, caches and returns the entry.
        /// </summary>
        public static AsmInfo getAssemblyInfo(string path)
        {
            if (sAsmDict.ContainsKey(path))
            {
                return sAsmDict[path];
            }

            if (!Common.Util.file.exists(path))
            {
                return null;
            }
                
            // The whole source is read into one string before compiling, and the reader is closed
            // right away.
            var sr = Common.Util.file.getStreamReader(path);
            //全て 読み込む
            string sc = sr.ReadToEnd();
            //閉じる
            sr.Close();

            //コード内で使用する可能性のある.NET Frameworkのバージョンを指定
            Dictionary<string, string> providerOptions = new Dictionary<string, string>
            {
                {"CompilerVersion", "v4.0"}
            };
            // The v4.0 CompilerVersion option selects the C# compiler of the .NET 4 toolchain for
            // the script source.
            using (CSharpCodeProvider c = new CSharpCodeProvider(providerOptions))
            {

                //コンパイルに必要なパラメータの設定
                CompilerParameters cp = new CompilerParameters();
                //メモリ上で実行可能ファイルを生成する
                cp.GenerateInMemory = true;

                //コンパイルするアセンブリ中の ソース で System空間の名前 等を 使用 出来るように
                cp.ReferencedAssemblies.Add(Assembly.GetEntryAssembly()?.Location);
                // The engine libraries are taken from the executable's folder so that scripts can
                // derive from SgbObject and use engine types.
                cp.ReferencedAssemblies.Add(BinaryReaderWrapper.getExecDir(true) + "common.dll");
                cp.ReferencedAssemblies.Add(BinaryReaderWrapper.getExecDir(true) + "brinotor.dll");
                cp.ReferencedAssemblies.Add(BinaryReaderWrapper.getExecDir(true) + "SharpKmyCore.dll");
                cp.ReferencedAssemblies.Add("System.Windows.Forms.dll");
                cp.ReferencedAssemblies.Add("System.Net.dll");
                cp.ReferencedAssemblies.Add("System.dll");
                cp.ReferencedAssemblies.Add("System.Drawing.dll");


                //コード内の文字列を C#コード として解析しコンパイルする
                CompilerResults cr = c.CompileAssemblyFromSource(cp, sc);

                //構文 エラーや 参照 エラーをチェックする
                if (cr.Errors.Count > 0)
                {
                    // ファイル名を取得
                    string msg = path + "のコンパイル中にエラーが発生しました。\n";
                    //エラー が見つかった場合は、 エラーを表示して（エラー出力があるので）終了
                    foreach (CompilerError ce in cr.Errors)
                    {
                        // The message starts out ending in a newline, so the first error is
                        // appended directly and each later error gets a newline in front.
                        if (msg[msg.Length - 1] != '\n')
                        {
                            msg += "\n";
                        }
                        // Each entry reads as line, column and compiler text. cr.Errors also holds
                        // warnings (CompilerError.IsWarning), so any entry, warnings included,
                        // aborts the load.
                        msg += ce.Line + "行目の" + ce.Column + "文字目 → " + ce.ErrorText;
                    }
                    // The null-conditional call skips the window when no scene is set; the log
                    // still receives the message.
                    owner?.messageWindow.PushMessage(msg, 0, MessageWindow.WindowType.MESSAGE);
                    Logger.Put(msg);
                    return null;
                }

                //コンパイルされたアセンブリを取得
                Assembly asm = cr.CompiledAssembly;

                // クラスの型名を作る
                string fileName = Common.Util.file.getFileNameWithoutExtension(path);
                // Example: a path ending in "Slime.cs" gives "SGB.Slime", so the script must
                // declare exactly that class in namespace SGB.
                string className = "SGB." + fileName;

                var asmInfo = new AsmInfo {
                    className = className,
                    asm = asm
                };

                // Only an entry with an assembly is cached; the entry is returned either way.
                if (asm != null)
                {
                    sAsmDict.Add(path, asmInfo);
                }
                return asmInfo;
            }
        }

        /// <summary>
        /// 指定したパスのスクリプトをコンパイルして、引数のキャラのスクリプトにして返す
        /// </summary>
        /// <param name="path"></param>
        /// <param name="owner"></param>
        /// <returns></returns>
        internal static SgbObject createBind(string path, MapCharacter owner)
        {
            // Compiles the script or takes it from the cache; null means the file is missing or
            // failed to compile.
            AsmInfo asmInfo = getAssemblyInfo(path);

            if (asmInfo == null)
            {
                return null;
            }

            // CreateInstance yields null when no type has the expected name, and the as-cast
            // yields null when the type does not derive from SgbObject; both cases return null.
            var instance = asmInfo.asm.CreateInstance(asmInfo.className);
            SgbObject sgbScript = instance as SgbObject;
            if (sgbScript == null)
            {
                return null;
            }
            // Binds the global catalog, the character and the character's own scene before the
            // script is returned.
            sgbScript.setInfo(Catalog.sInstance, owner, owner.owner);

            return sgbScript;
        }

        /// <summary>
        /// Does nothing when the script folder is missing. Otherwise it rewrites SgbProject.csproj
        /// in the folder's parent on every call and then opens it.
        /// </summary>
        public static void createAndOpenVSProject(string projDir, string execDir, string srcPath)
        {
            if (!Directory.Exists(projDir))
            {
                return;
            }

            // Example: projDir "game/script" gives "game/script/../SgbProject.csproj", which is
            // the parent folder.
            string projPath = projDir + Path.DirectorySeparatorChar + ".." + Path.DirectorySeparatorChar + "SgbProject.csproj";

            if (File.Exists(projPath))
            {
                File.Delete(projPath);
            }

            using (var sw = new StreamWriter(projPath))
            {
                string addItemList = "";

                // ファイルを全て取得
                foreach (string fileName in getScriptFileList(projDir))
                {
                    // Each entry goes on its own line inside the item list.
                    addItemList += string.Format(sProjectFileEntryTemplate, fileName) + "\n";
                }
                // The arguments fill the template's slots 0, 1 and 2 in this order: framework
                // version, executable folder, item list.
                sw.Write(string.Format(
                    Resources.str_ProjectTemplate,
                    GetNetFrameworkTarget(),
                    execDir,
                    addItemList));
            }

            // Process.Start on a file path opens it with the application the shell associates with
            // .csproj.
            System.Diagnostics.Process.Start(projPath);
        }

        /// <summary>
        /// Returns every .cs file under projPath, searched recursively, as a path starting with
        /// "script". Example: projPath "a/script" and file "a/script/sub/A.cs" give
        /// "script/sub/A.cs", because Substring keeps the leading separator. These paths only
        /// resolve from the project file when projPath's last folder is itself named script.
        /// </summary>
        public static List<string> getScriptFileList(string projPath)
        {
            // ファイルを全て取得
            var files = Directory.GetFiles(projPath, "*.cs", SearchOption.AllDirectories);
            var tmp = new List<string>();
            foreach (var filePath in files)
            {
                // projPathの文字数を削る
                string fileName = "script" + filePath.Substring(projPath.Length);
                tmp.Add(fileName);
            }
            return tmp;
        }

        /// <summary>
        /// Reads FrameworkDisplayName from this assembly's TargetFrameworkAttribute and keeps the
        /// text after the last space. Example: ".NET Framework 4.7.2" gives "4.7.2". Returns null
        /// when the attribute or the named argument is absent.
        /// </summary>
        public static string GetNetFrameworkTarget()
        {
            foreach (CustomAttributeData customAttributeData in typeof(SharpScriptProvider).Assembly.CustomAttributes)
            {
                if (customAttributeData.AttributeType.Name == "TargetFrameworkAttribute")
                {
                    foreach (CustomAttributeNamedArgument customAttributeNamedArgument in customAttributeData.NamedArguments)
                    {
                        if (customAttributeNamedArgument.MemberName == "FrameworkDisplayName")
                        {
                            var value = customAttributeNamedArgument.TypedValue.Value as string;
                            // LastIndexOf gives -1 when there is no space; adding 1 makes that 0,
                            // which the index>0 test rejects.
                            int index = value.LastIndexOf(" ") + 1;
                            if (index>0)
                            {
                                return value.Substring(index);
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
