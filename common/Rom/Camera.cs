using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    // キーフレームで動くカメラ: 各キーは注視点 (target) からの位置、オフセット、画角 (others.X) と近クリップ (others.Y)
    public class Camera : RomItem
    {
        public const string NAME_BATTLE_WAIT = "BattleWait";

        [Flags]
        public enum Flags : uint
        {
            Loop = 1,
            AutoPlay = 2,
            SpeedBase = 4,
        }

        [System.Xml.Serialization.XmlType("CameraTargetType")]
        public enum TargetType
        {
            Location_Main,
            Character_1P_FPS,
            Character,
            Place,
            Location_Attack,
        }

        public class KeyFrame
        {
            [Flags]
            [System.Xml.Serialization.XmlType("CameraKeyFrameFlag")]
            public enum Flag : byte
            {
                None = 0,
                EaseIn = 1,
                EaseOut = 2,
                EaseRate = 4,
            }

            public float frame;
            public Vector3 position;
            public Vector3 offset;
            public Vector3 others = new Vector3(45, 0.1f, 0);
            public Quaternion quat;
            public TargetType targetType = TargetType.Location_Main;
            public Guid targetId;
            [System.Xml.Serialization.XmlIgnore]
            public Vector3 targetPos;
            public bool Interpolate = true;
            public Flag flags;
        }

        public string path = "";
        public List<KeyFrame> keyFrameList = new List<KeyFrame>();
        public float wait;
        public uint flag;

        public static Camera findCamera(Catalog catalog, string path, string name)
        {
            return catalog.getFilteredItemList(typeof(Camera)).Cast<Camera>().FirstOrDefault(x => x.path == path && x.name == name);
        }
    }
}
