/*
 * Holds the input settings in one XML-serializable object that is shared through the static
 * Instance, with a second, separately deserialized copy kept in Default. Initialize must run
 * first: it records the file path that Save uses, parses the default XML into both Instance and
 * Default, and then replaces Instance with the saved file when that file exists and parses.
 * KeyAssign() later pushes every stored name and input id into the engine controller. For the
 * camera rotation and zoom pairs it also binds both directions to a stick and records that in
 * flags that are not serialized.
 */
using SharpKmyCore;
using SharpKmyIO;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using Mellero.Common;

namespace Mellero.Engine
{
    public class Config
    {
        private const string cameraHorizontalRotClockwiseName       = "PAD_CAMERA_HORIZONTAL_ROT_CLOCKWISE";
        private const string cameraHorizontalRotCounterClockwiseName= "PAD_CAMERA_HORIZONTAL_ROT_COUNTER_CLOCKWISE";
        private const string cameraVerticalRotUp                    = "PAD_CAMERA_VERTICAL_ROT_UP";
        private const string cameraVerticalRotDown                  = "PAD_CAMERA_VERTICAL_ROT_DOWN";
        private const string cameraZoomInName                       = "PAD_CAMERA_ZOOM_IN";
        private const string cameraZoomOutName                      = "PAD_CAMERA_ZOOM_OUT";
        /// <summary>
        /// Passed as the last argument of every addInput call in this class.
        /// </summary>
        private const float COrdinationParameter                    = 1f;

        /// <summary>仮想パッドを使用するかどうか</summary>
        public bool IsUseVirtualPad { get; set; } = true;
        public List<ControlPadAssign> ControlPadAssignList { get { return controlPadAssignList; } }
        private List<ControlPadAssign> controlPadAssignList = new List<ControlPadAssign>();

        /// <summary>
        /// Contoller登録名と登録時に使用した値の組
        /// </summary>
        public class ControlPadAssign
        {
            /// <summary>Contoller登録名</summary>
            public string Name { get; set; }
            
            /// <summary>Contoller登録時に使用した値</summary>
            public INPUTID InputID { get; set; }

            /// <summary>
            /// XmlSerializer needs this parameterless constructor to create entries when it reads
            /// the list.
            /// </summary>
            public ControlPadAssign()
            { }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="inName">Contoller登録名</param>
            /// <param name="inInputID">Contoller登録時に使用した値</param>
            public ControlPadAssign(string inName, INPUTID inInputID)
            {
                Name = inName;
                InputID = inInputID;
            }
        }

        /// <summary>カメラ回転横で使用するスティックを使用するかどうか</summary>
        [XmlIgnore]
        public bool IsCameraHorizontalRotUseStick { get; private set; }

        /// <summary>カメラ回転縦で使用するスティックを使用するかどうか</summary>
        [XmlIgnore]
        public bool IsCameraVerticalRotUseStick { get; private set; }

        /// <summary>カメラズームで使用するスティックを使用するかどうか</summary>
        [XmlIgnore]
        public bool IsCameraZoomUseStick { get; private set; }

        /// <summary>
        /// Contoller登録時に使用した値を取得
        /// </summary>
        /// <param name="inName">Contoller登録名</param>
        /// <returns>Contoller登録時に使用した値</returns>
        public ControlPadAssign FindControlPadAssign(string inName)
        {
            // The first entry whose Name equals inName by ordinal comparison wins, so a duplicate
            // name later in the list is never returned; null when nothing matches.
            foreach(ControlPadAssign assign in ControlPadAssignList)
            {
                if(assign.Name == inName)
                {
                    return assign;
                }
            }

            return null;
        }

        /// <summary>XMLストリームから設定内容を読み込む</summary>
        /// <param name="inStream">設定XMLストリーム</param>
        /// <returns>Config</returns>
        private static Config FromStream(Stream inStream)
        {
            // Any read or parse failure gives null instead of throwing, so callers must test for
            // null. Disposing the reader also closes the stream passed in.
            try
            {
                using (var streamReader = new StreamReader(inStream))
                {
                    var xs = new XmlSerializer(typeof(Config));
                    return xs.Deserialize(streamReader) as Config;
                }
            }
            catch (Exception e)
            {
                return null;
            }
        }

        private static Config                                       instance;
        private static string                                       filePath;
        // リセット時に使うものはシリアライズされると困るため onmemory とする
        public static Config                                        Default { get; private set; }
        /// <summary>
        /// Created lazily as an empty Config when it is read before Initialize or after Initialize
        /// stored null, so callers never get null.
        /// </summary>
        public static Config                                        Instance
        {
            get
            {
                if(instance == null)
                {
                    instance = new Config();
                }

                return instance;
            }

            private set
            {
                instance = value;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="inFilePath">設定XMLファイルパス</param>
        /// <param name="inDefaultXml">デフォルト設定XML内容</param>
        /// <returns>True:成功</returns>
        public static bool Initialize(string inFilePath, string inDefaultXml)
        {
            // The default XML is parsed twice so that Instance and Default are separate objects,
            // and edits to Instance leave Default holding the reset values. If the default XML
            // fails to parse, both become null, and Instance falls back to an empty Config on its
            // next read.
            try
            {
                filePath = inFilePath;
                Instance = FromStream(new MemoryStream(Encoding.UTF8.GetBytes(inDefaultXml)));
                Default = FromStream(new MemoryStream(Encoding.UTF8.GetBytes(inDefaultXml)));

                // A saved file that fails to parse is ignored and Instance keeps the defaults.
                // False is returned only when an exception escapes, for example from opening the
                // file.
                if (File.Exists(filePath))
                {
                    using (Stream stream = Util.getFileStream(filePath))
                    {
                        Config config = FromStream(stream);
                        if(config != null)
                        {
                            Instance = config;
                        }
                    }
                }

                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// ファイルを保存
        /// </summary>
        /// <returns>True:成功</returns>
        public static bool Save()
        {
            try
            {
                // Overwrites the file at the path given to Initialize, creating its directory
                // first; the XmlIgnore stick flags are not written. Without Initialize the path is
                // null, CreateDirectory throws and false is returned.
                var xs = new XmlSerializer(Instance.GetType());
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var streamWriter = new StreamWriter(filePath))
                {
                    xs.Serialize(streamWriter, Instance);
                }

                return true;
            }
            catch( Exception e )
            {
                return false;
            }
        }

        /// <summary>Controller 割り当て</summary>
        /// <param name="inController">Controller</param>
        /// <param name="inLeftAssignName">Controller 左割り当て名前</param>
        /// <param name="inRightAssignName">Controller 右割り当て名前</param>
        /// <param name="inInputId">Controller 入力取得に用いるID</param>
        /// <returns>True:Controllerに登録成功</returns>
        private static bool KeyAssign(Controller inController, string inLeftAssignName, string inRightAssignName, INPUTID inInputId)
        {
            // Only STICK and STICK_2 count: both direction names are bound to that same stick at
            // index 0 and true is returned. Any other id registers nothing here and returns false.
            if(inInputId == INPUTID.STICK || inInputId == INPUTID.STICK_2)
            {
                // 左右両方をスティックに割り当てる
                inController.addInput(inLeftAssignName, 0, inInputId, COrdinationParameter);
                inController.addInput(inRightAssignName, 0, inInputId, COrdinationParameter);

                return true;
            }

            return false;
        }

        /// <summary>Controller 割り当て</summary>
        /// <param name="inInstance">Configデータ本体</param>
        /// <param name="inController">Controller</param>
        /// <param name="inLeftAssignName">Controller 左割り当て名前</param>
        /// <param name="inRightAssignName">Controller 右割り当て名前</param>
        /// <returns>True:Controllerに登録成功</returns>
        private static bool KeyAssign(Config inInstance, Controller inController, string inLeftAssignName, string inRightAssignName)
        {
            // The left name decides whenever it has an entry; the right name is checked only when
            // the left has none. Example: left bound to a button and right to STICK gives false,
            // because the left id is not a stick.
            ControlPadAssign left = inInstance.FindControlPadAssign(inLeftAssignName);
            ControlPadAssign right = inInstance.FindControlPadAssign(inRightAssignName);
            if(left != null)
            {
                return KeyAssign(inController, inLeftAssignName, inRightAssignName, left.InputID);
            }
            else if(right != null)
            {
                return KeyAssign(inController, inLeftAssignName, inRightAssignName, right.InputID);
            }

            return false;
        }

        /// <summary>
        /// Contoller 再割り当て
        /// </summary>
        public static void KeyAssign()
        {
            // Returns before the flags are touched when there is no controller, so they keep their
            // earlier values.
            Controller controller = InputCore.controller;
            if (controller == null)
            {
                return;
            }

            Config inst = Instance;

            // 現在のConfig設定の通りに再度Controllerに登録していく
            foreach (ControlPadAssign assign in inst.ControlPadAssignList)
            {
                // Every entry is registered under its own name first, camera names included; the
                // calls below then add the stick binding for the camera pairs.
                controller.addInput(assign.Name, 0, assign.InputID, COrdinationParameter);
            }

            // カメラ回転とズームをスティック操作に割り当て
            inst.IsCameraHorizontalRotUseStick = KeyAssign(inst, controller, cameraHorizontalRotClockwiseName, cameraHorizontalRotCounterClockwiseName);
            inst.IsCameraVerticalRotUseStick = KeyAssign(inst, controller, cameraVerticalRotUp, cameraVerticalRotDown);
            inst.IsCameraZoomUseStick = KeyAssign(inst, controller, cameraZoomInName, cameraZoomOutName);
        }
    }
}
