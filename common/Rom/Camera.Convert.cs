/*
 * Builds keyframe cameras from third-person camera settings. createNewCamera finds a Camera in a
 * Catalog or registers a new one. convertOldCameraToNewCamera clears that camera's keyframes and
 * refills them by blending a start setting toward an end setting. Each blended setting becomes a
 * rotation through getRotation and a position at distance from the offset point, and is stored
 * through createKeyFrame, which appends to keyFrameList. addPosition and getLastKeyFrame work on
 * that same list, so they see the keys in the order they were added.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    // 旧カメラ (三人称カメラの設定) からキーフレームのカメラを作る
    public partial class Camera
    {
        /// <summary>
        /// Fixed camera names, one for the map and one for each battle scene; they are plain
        /// strings, so renaming one changes the key that callers pass as name.
        /// </summary>
        public const string NAME_MAP = "Map";
        public const string NAME_BATTLE_START = "BattleStart";
        public const string NAME_BATTLE_ATTACK = "BattleAttack";
        public const string NAME_BATTLE_USE_SKILL = "BattleUseSkill";
        public const string NAME_BATTLE_USE_ITEM = "BattleUseItem";
        public const string NAME_BATTLE_RESULT = "BattleResult";
        public const string NAME_BATTLE_WIPE = "BattleWipe";
        public const string NAME_BATTLE_CHANGE = "BattleChange";
        public const string NAME_BATTLE_ENTER = "BattleEnter";
        public const string NAME_BATTLE_LEAVE = "BattleLeave";
        public const string NAME_BATTLE_USE_CAPTURE_ITEM = "BattleUseCaptureItem";
        public const string NAME_BATTLE_CAPTURE = "BattleCapture";
        public const string NAME_BATTLE_CHECK_CAPTURE = "BattleCheckCapture";
        public const string NAME_BATTLE_CAPTURE_SUCCESS = "BattleCaptureSuccess";
        public const string NAME_BATTLE_CAPTURE_FAILED = "BattleCaptureFailed";

        public enum NodeType
        {
            Group,
            Camera,
        }

        public enum CameraType
        {
            Normal,
            Battle,
        }

        /// <summary>
        /// Each member is a single bit, so they combine: StateChanged | TimeChanged is 24, and
        /// either can be tested on its own with HasFlag.
        /// </summary>
        [Flags]
        public enum CameraFlag : uint
        {
            StateChanged = 8,
            TimeChanged = 16,
        }

        public string templateName = "";
        public NodeType nodeType = NodeType.Camera;
        public CameraType cameraType = CameraType.Normal;
        public Guid mapGuid;

        // 同じ場所と名前のカメラがあれば true (camera にそれを入れる)。なければ作ってカタログに足し false
        public static bool createNewCamera(Catalog catalog, string path, string name, string templateName, NodeType nodeType, CameraType cameraType, Guid mapGuid, ref Camera camera)
        {
            // The lookup uses path and name together, so the same name under a different path
            // gives a new camera. A found camera is returned as is, and none of the other
            // arguments are applied to it.
            var found = findCamera(catalog, path, name);
            if (found != null)
            {
                camera = found;
                return true;
            }
            camera = new Camera();
            // A fresh Guid for each created camera, so two cameras built from the same template
            // still get distinct ids in the catalog.
            camera.guId = Guid.NewGuid();
            camera.path = path;
            camera.name = name;
            camera.templateName = templateName;
            camera.nodeType = nodeType;
            camera.cameraType = cameraType;
            camera.mapGuid = mapGuid;
            catalog.addItem(camera);
            return false;
        }

        /// <summary>
        /// Appends rather than inserts, so keys end up in call order, not sorted by frame. When
        /// called from convertOldCameraToNewCamera, others carries fov, near clip and a target
        /// count.
        /// </summary>
        public KeyFrame createKeyFrame(float frame, Quaternion quat, Vector3 position, Vector3 others, TargetType targetType, Guid targetId, Vector3 offset)
        {
            var key = new KeyFrame();
            key.frame = frame;
            key.quat = quat;
            key.position = position;
            key.others = others;
            key.targetType = targetType;
            key.targetId = targetId;
            key.offset = offset;
            keyFrameList.Add(key);
            return key;
        }

        public KeyFrame getLastKeyFrame()
        {
            // Returns null on an empty list rather than throwing, so callers must check the result
            // before using it.
            return keyFrameList.Count == 0 ? null : keyFrameList[keyFrameList.Count - 1];
        }

        /// <summary>
        /// Shifts every keyframe by the same vector, which moves the whole path without changing
        /// its rotations or timing.
        /// </summary>
        public void addPosition(Vector3 add)
        {
            foreach (var key in keyFrameList)
            {
                key.position += add;
            }
        }

        // 角度 (度) を Z, X, Y の順に回した向き
        public static Matrix getRotation(ThirdPersonCameraSettings cam)
        {
            // With XNA's row-vector matrices the leftmost factor is applied first. An angle of (0,
            // 0, 0) gives the identity matrix.
            return Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(cam.angle.Z))
                * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(cam.angle.X))
                * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(cam.angle.Y));
        }

        // start から end へ time フレームで動くキーを keyNum 個作る。位置は注視点から distance 離れた所
        public void convertOldCameraToNewCamera(float time, TargetType startType, TargetType endType, Guid startGuid, Guid endGuid, Vector3 offset, ThirdPersonCameraSettings start, ThirdPersonCameraSettings end, int keyNum = 2, int targetNum = 0)
        {
            // Existing keys are dropped first, so calling this again replaces the path instead of
            // extending it.
            keyFrameList.Clear();
            wait = time;
            // At least two keys keep the divisor in rate = i / (keyNum - 1) above zero, and put
            // one key at each end.
            if (keyNum < 2)
                keyNum = 2;
            for (int i = 0; i < keyNum; i++)
            {
                // rate runs from 0 to 1. With keyNum 3 it is 0, 0.5 and 1, so the middle key sits
                // at time * 0.5 with every setting halfway between start and end.
                float rate = (float)i / (keyNum - 1);
                var cam = new ThirdPersonCameraSettings();
                // Angles are blended in degrees, component by component, before they are turned
                // into a rotation.
                cam.angle = start.angle + (end.angle - start.angle) * rate;
                cam.offset = start.offset + (end.offset - start.offset) * rate;
                cam.distance = start.distance + (end.distance - start.distance) * rate;
                cam.fov = start.fov + (end.fov - start.fov) * rate;
                cam.nearClip = start.nearClip + (end.nearClip - start.nearClip) * rate;

                var rot = getRotation(cam);
                // The eye starts at (0, 0, distance), is rotated, and is then moved by offset.
                // With zero angles and distance 10, it sits 10 units along +Z from the offset
                // point.
                var position = Vector3.Transform(new Vector3(0, 0, cam.distance), rot) + cam.offset;
                // Every key except the last uses the start target, so the target switches to the
                // end target only at the final key. With keyNum 2, key 0 takes startType and
                // startGuid, and key 1 takes endType and endGuid.
                bool isStart = i < keyNum - 1 || keyNum == 1;
                // others packs fov, near clip and targetNum into one vector. The offset passed
                // here is the method argument, the same for every key, not the blended cam.offset.
                createKeyFrame(time * rate, rot.Rotation, position, new Vector3(cam.fov, cam.nearClip, targetNum),
                    isStart ? startType : endType, isStart ? startGuid : endGuid, offset);
            }
        }
    }
}
