/*
 * Plays a keyframed camera from the catalog over a map scene and turns it into view and projection
 * matrices. A camera is chosen by path and name or by Guid, which rewinds it to its first key;
 * playAnimation starts playback, and animationCameraMatrix is then called every frame to advance
 * playFrame, re-resolve each key's target point from the map, choose the neighbouring keys and
 * blend position, target, rotation, offset and the others vector linearly or along a Hermite
 * spline. The last blended values and the last output eye and look point stay in fields. An
 * AutoPlay camera started later begins from those values, and a newly set camera can fade from the
 * previous output over a set time.
 */
using Microsoft.Xna.Framework;
using System;
using System.Linq;

using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public class CameraManager
    {
        internal MapScene mapScene;

        private Common.Rom.Camera m_camera;
        /// <summary>
        /// Index of the current key (useKeys[1]) from the last evaluation; -1 until
        /// animationCameraMatrix has run with a camera set.
        /// </summary>
        private int currentKeyIndex = -1;
        /// <summary>
        /// Target id of key2 from the last evaluation; Guid.Empty until then.
        /// </summary>
        public Guid m_last_targetId = Guid.Empty;
        /// <summary>
        /// One-shot request from playAnimation: the next animationCameraMatrix respaces the key
        /// frames and clears it.
        /// </summary>
        private bool isSpeedBase = false;

        /// <summary>
        /// When true, animationCameraMatrix fades from m_intp_campos/m_intp_target to the new pose
        /// over m_intp_time; m_intp_tnow counts up and is clamped to m_intp_time.
        /// </summary>
        private bool m_is_intp;
        private float m_intp_time;
        private float m_intp_tnow;
        /// <summary>
        /// Blended values from the last evaluation; playAnimation copies them into the first key of
        /// an AutoPlay camera so playback starts where the previous one stopped.
        /// </summary>
        private Vector3 m_last_position;
        public Vector3 m_last_offset;
        private Vector3 m_last_others;
        private Quaternion m_last_quat;
        /// <summary>
        /// Target type, id and position of key2 from the last evaluation.
        /// </summary>
        public Common.Rom.Camera.TargetType m_last_target;
        public Vector3 m_last_targetPos;

        public Common.Rom.Camera ntpCamera { get => m_camera; set => m_camera = value; }
        public bool isPlayAnim { get; set; } = false;
        /// <summary>
        /// True only while a camera is set whose name equals Camera.NAME_BATTLE_WAIT.
        /// </summary>
        public bool isWaitCameraPlaying { get => ntpCamera != null && ntpCamera.name == Common.Rom.Camera.NAME_BATTLE_WAIT; }
        /// <summary>
        /// Play position in frame units; each evaluation adds elapsed time scaled to 60 units per
        /// second, times playSpeed.
        /// </summary>
        public float playFrame { get; set; } = 0;
        public float playSpeed { get; set; } = 1.0f;
        /// <summary>
        /// Rotation taken from the final camera matrix, rewritten on each evaluation that has a
        /// camera.
        /// </summary>
        public Quaternion camQuat { get; private set; }

        /// <summary>
        /// Eye and look point output by the last evaluation; they are the start of the fade when a
        /// new camera is set with interpolation.
        /// </summary>
        public SharpKmyMath.Vector3 m_intp_campos { get; set; }
        public SharpKmyMath.Vector3 m_intp_target { get; set; }

        /// <summary>
        /// Figures published after each evaluation: view angle in degrees from camQuat, field of
        /// view and near clip from others, and the eye-to-look-point distance.
        /// </summary>
        public SharpKmyMath.Vector3 m_view_angle { get; set; }
        public float m_fovy { get; set; }
        public float m_nearClip { get; set; }
        public float m_distance { get; set; }

        public CameraManager(MapScene ms)
        {
            this.mapScene = ms;
        }

        // 引数名固定で設定される値
        // path     : Catalogからitemを引っ張る為の階層文字列
        // name     : itemに設定されている名称
        public void setCameraFromPathName(Catalog catalog, string path, string name)
        {
            // On a hit the camera is paused at its first key and its own wait value becomes the
            // fade time, where a wait of 0 turns fading off; on a miss ntpCamera is null and
            // animationCameraMatrix returns identity matrices.
            this.ntpCamera = Common.Rom.Camera.findCamera(catalog, path, name);
            bool is_wait = true;
            float wait = 0.0f;
            if(this.ntpCamera != null)
            {
                isPlayAnim = false;
                // keyFrameList[0] is read, so a found camera must have at least one key.
                playFrame = ntpCamera.keyFrameList[0].frame;
                wait = this.ntpCamera.wait;
                if(wait == 0)
                {
                    is_wait = false;
                }
            }

            m_is_intp = is_wait;
            m_intp_time = wait;
            m_intp_tnow = 0;
        }

        public void setCameraFromGuid(Catalog catalog, Guid guId, bool isIntp = false, float intpTime = 0.0f)
        {
            // An item that is not a Camera leaves ntpCamera null; here the fade settings come from
            // the caller rather than from the camera's wait.
            this.ntpCamera = catalog.getItemFromGuid(guId) as Common.Rom.Camera;
            if (this.ntpCamera != null)
            {
                isPlayAnim = false;
                playFrame = ntpCamera.keyFrameList[0].frame;
            }

            m_is_intp = isIntp;
            m_intp_time = intpTime;
            m_intp_tnow = 0;
        }

        /// <summary>
        /// Returns 0 when no camera is set.
        /// </summary>
        public int getKeyFrameCount()
        {
            int ret = 0;
            if (ntpCamera != null)
            {
                ret = this.ntpCamera.keyFrameList.Count();
            }
            return ret;
        }

        /// <summary>
        /// Moves the play position to the frame of key index without changing isPlayAnim; an index
        /// at or past Count leaves playFrame as it was.
        /// </summary>
        public void setKeyFrame(int index)
        {
            if (ntpCamera != null)
            {
                if (this.ntpCamera.keyFrameList.Count > index)
                {
                    playFrame = ntpCamera.keyFrameList[index].frame;
                }
            }
        }

        /// <summary>
        /// Playback restarts at the first key's frame; spd scales how fast playFrame advances.
        /// </summary>
        public void playAnimation(float spd = 1.0f)
        {
            isPlayAnim = true;
            playFrame = ntpCamera != null ? ntpCamera.keyFrameList[0].frame : 0;
            playSpeed = spd;
            // SpeedBase is only recorded here, because respacing needs target positions, which
            // depend on the catalog and map passed to animationCameraMatrix.
            isSpeedBase = this.ntpCamera != null ? (ntpCamera.flag & (uint)Common.Rom.Camera.Flags.SpeedBase) != 0 : false;

            if (this.ntpCamera != null)
            {
                // AutoPlay seeds the first key with the last evaluated pose so the new camera
                // continues from it.
                if((ntpCamera.flag & (uint)Common.Rom.Camera.Flags.AutoPlay) != 0)
                {
                    // 再生開始位置を前回の終了値に差し替える
                    var tgt = ntpCamera.keyFrameList[0];
                    tgt.position  = m_last_position;
                    tgt.offset    = m_last_offset;
                    tgt.others    = m_last_others;
                    tgt.quat      = m_last_quat;

                    // Giving key 1 the same rotation makes the first segment start with no turn;
                    // for keys whose target type is not Character_1P_FPS, updateTargetPosition
                    // recomputes quat on every evaluation anyway.
                    if(ntpCamera.keyFrameList.Count >= 2)
                    {
                        ntpCamera.keyFrameList[1].quat = m_last_quat;
                    }

                }
            }
        }

        public void stopAnimation()
        {
            isPlayAnim = false;
        }

        /// <summary>
        /// lps is the point used for Location_Main targets, playerAngY is in degrees and is used
        /// only in TPS mode, and ofsY raises the final offset; p and v are the projection and view
        /// matrices, and _lookat is the blended target point.
        /// </summary>
        public void animationCameraMatrix(Catalog catalog, Map map, SharpKmyMath.Vector3 lps, SharpKmyMath.Vector2 shake, float asp, float farclip, out SharpKmyMath.Matrix4 p, out SharpKmyMath.Matrix4 v, out SharpKmyMath.Vector3 _lookat, float playerAngY = 0.0f, float ofsY = 0.0f)
        {
            // Without a camera, identity matrices and a zero look point are returned and no stored
            // state changes.
            if (this.ntpCamera == null)
            {
                p = SharpKmyMath.Matrix4.identity();
                v = SharpKmyMath.Matrix4.identity();
                _lookat.z = _lookat.y = _lookat.x = 0;
                return;
            }

            // Key frames are respaced evenly from target distance and wait: with targets 120
            // apart, wait 2 and 4 keys, stdSpd is 60, perFrame is 20 and the frames become 0, 20,
            // 40, 60.
            if(isSpeedBase)
            {
                this.isSpeedBase = false;

                var firstKey = ntpCamera.keyFrameList[0];
                getTargetPosition(catalog, map, lps, firstKey.targetType, firstKey.targetId, out firstKey.targetPos);
                var lastKey = ntpCamera.keyFrameList[ntpCamera.keyFrameList.Count - 1];
                getTargetPosition(catalog, map, lps, lastKey.targetType, lastKey.targetId, out lastKey.targetPos);
                Vector3 len = lastKey.targetPos - firstKey.targetPos;
                float f = len.Length();
                float stdSpd = ntpCamera.wait != 0 ? f / ntpCamera.wait : 1.0f;
                float perFrame = stdSpd / (ntpCamera.keyFrameList.Count - 1);
                float framePos = 0.0f;

                foreach (var f1 in ntpCamera.keyFrameList)
                {
                    f1.frame = framePos;
                    framePos += perFrame;
                }
            }

            // Target positions, and for most types the key rotations, are re-resolved on every
            // call so keys follow events that move.
            foreach (var key in ntpCamera.keyFrameList)
            {
                updateTargetPosition(catalog, map, lps, key);
            }

            var Loop = (ntpCamera.flag & (uint)Common.Rom.Camera.Flags.Loop) != 0;

            //ちゃんと再生されているか確認する用のフレーム数
            int MaxFrame = this.ntpCamera.keyFrameList.Count;

            if (isPlayAnim)
            {
                // Elapsed time is turned into 60-per-second units, so an elapsed time of 1/30
                // gives f = 2, and with playSpeed 1.5 playFrame advances by 3.
                float f = GameMain.getElapsedTime() / (1.0f / 60.0f);
                playFrame += f * playSpeed;

                // At the end a looping camera wraps (last frame 60, playFrame 62 gives 2);
                // otherwise it stops on the last frame.
                if(playFrame >= ntpCamera.keyFrameList[MaxFrame - 1].frame)
                {
                    if (Loop)
                    {
                        playFrame -= ntpCamera.keyFrameList[MaxFrame - 1].frame;
                    }
                    else
                    {
                        playFrame = ntpCamera.keyFrameList[MaxFrame - 1].frame;
                        isPlayAnim = false;
                    }
                }
            }

            // playKey becomes the last key at or before playFrame: frames 0, 20, 40, 60 with
            // playFrame 25 give playKey 1.
            int playKey = 0;
            bool LoopOver = false;
            for (int i = 1; i < MaxFrame; ++i)
            {
                if (ntpCamera.keyFrameList[i].frame > playFrame)
                {
                    //loope終端
                    if (Loop && ntpCamera.keyFrameList[i - 1].frame > playFrame)
                    {
                        LoopOver = true;
                        playKey = MaxFrame - 1;
                    }
                    break;
                }
                else
                {
                    playKey++;
                }
            }
            // The current key's Interpolate flag picks spline or linear blending for the whole
            // pose.
            bool Interpolate = ntpCamera.keyFrameList[playKey].Interpolate;

            //1個しかない場合はそれを使う
            if (MaxFrame == 1)
            {
                // With one key every index below resolves to 0, so the pose is that key's.
                Interpolate = false;
                Loop = false;
            }

            int[] useKeys = new int[4];

            #region 補間ができない場合は０個目とそれ以外
            // Linear mode blends useKeys[0] toward useKeys[1], the next key; at the last key both
            // are the same and the pose holds still.
            if (!Interpolate)
            {
                useKeys[0] = playKey;
                if (playKey + 1 < MaxFrame)
                {
                    useKeys[1] = playKey + 1;
                    useKeys[2] = playKey + 1;
                    useKeys[3] = playKey + 1;
                }
                else
                {
                    useKeys[1] = playKey;
                    useKeys[2] = playKey;
                    useKeys[3] = playKey;
                }
            }
            #endregion
            #region キーフレーム 0:過去 1:現在 2:未来 3:予約
            else
            {
                useKeys[1] = playKey;
                useKeys[0] = useKeys[1] - 1;
                if (useKeys[0] < 0)
                {
                    //ループするカメラかどうか
                    useKeys[0] = Loop ? useKeys[0] + MaxFrame : 0;
                }

                useKeys[2] = playKey + 1;
                if (useKeys[2] >= MaxFrame)
                {
                    //ループするカメラかどうか
                    if (Loop)
                    {
                        useKeys[2] -= MaxFrame;
                    }
                    else
                    {
                        useKeys[2] = useKeys[1];
                    }
                }

                useKeys[3] = playKey + 2;
                if (useKeys[3] >= MaxFrame)
                {
                    //ループするカメラかどうか
                    if (Loop)
                    {
                        useKeys[3] -= MaxFrame;
                    }
                    else
                    {
                        useKeys[3] = useKeys[2];
                    }
                }
            }
            #endregion

            // In linear mode this is the segment's end key, in spline mode the current key.
            currentKeyIndex = useKeys[1];

            var key0 = ntpCamera.keyFrameList[useKeys[0]];
            var key1 = ntpCamera.keyFrameList[useKeys[1]];
            var key2 = ntpCamera.keyFrameList[useKeys[2]];
            var key3 = ntpCamera.keyFrameList[useKeys[3]];

            Vector3 p1; //過去
            Vector3 p2; //現在
            Vector3 p3; //未来
            Vector3 p4; //予約
            Quaternion q1; //過去
            Quaternion q2; //現在
            Quaternion q3; //未来
            Quaternion q4; //予約

            float rt; //割合
            float dist;

            {
                // rt is the 0..1 fraction through the segment. A zero-length segment uses a
                // divisor of 1. In the LoopOver case the segment spans frame 0 to key 0's frame,
                // so key 0 at 10 and playFrame 4 give rt 0.4.
                if (Interpolate)
                {
                    dist = LoopOver ? ntpCamera.keyFrameList[0].frame : key2.frame - key1.frame;
                }
                else
                {
                    dist = key1.frame - key0.frame;
                }

                dist = dist != 0 ? 1.0f / dist : 1;

                if (Interpolate)
                {
                    rt = LoopOver ? playFrame * dist : (playFrame - key1.frame) * dist;
                }
                else
                {
                    rt = (playFrame - key0.frame) * dist;
                }
            }

            // Easing flags come from key1, which is the segment end in linear mode and the current
            // key in spline mode. EaseRate raises the power from 2 to 3. With rt 0.5 and power 2,
            // EaseIn gives 0.75 and EaseOut gives 0.25.
            var easeRate = ((byte)key1.flags & (byte)Common.Rom.Camera.KeyFrame.Flag.EaseRate) != 0 ? 3 : 2;
            if (((byte)key1.flags & (byte)Common.Rom.Camera.KeyFrame.Flag.EaseIn) != 0)
            {
                rt = 1.0f - rt;
                rt = 1.0f - (float)Math.Pow(rt, easeRate);
            }
            else if (((byte)key1.flags & (byte)Common.Rom.Camera.KeyFrame.Flag.EaseOut) != 0)
            {
                rt = (float)Math.Pow(rt, easeRate);
            }

            // Without an earlier key, and without looping, p1 is extrapolated back half a segment:
            // key1 at (0,0,0) and key2 at (10,0,0) give (-5,0,0); p4 is extended forward the same
            // way.
            p1 = (playKey > 0 || Loop) ? key0.position : key1.position - (key2.position - key1.position) * 0.5f;
            p2 = key1.position;
            p3 = key2.position;
            p4 = (playKey + 2 < MaxFrame || Loop) ? key3.position : key2.position + (key2.position - key1.position) * 0.5f;

            Microsoft.Xna.Framework.Vector3 target = new Vector3();
            // m_last_position is the camera's displacement from the look point, not a world
            // position; it is added to the target below.
            if (Interpolate)
            {
                CalcSplineVector3(rt, p1, p2, p3, p4, out m_last_position);
            }
            else
            {
                m_last_position = key0.position + (key1.position - key0.position) * rt;
            }

            // TPS mode turns that displacement about the Y axis by playerAngY degrees.
            if (catalog.getGameSettings().isTpsMode)
            {
                var rotationY = Matrix.CreateFromAxisAngle(new Microsoft.Xna.Framework.Vector3(0, 1, 0), MathHelper.ToRadians(playerAngY));
                target = Microsoft.Xna.Framework.Vector3.Transform(m_last_position, rotationY);
            }
            else
            {
                target = m_last_position;
            }


            // When all four keys share one target id, key1's resolved target point is used with no
            // blending.
            if (key0.targetId == key1.targetId && key1.targetId == key2.targetId && key2.targetId == key3.targetId)
            {
                _lookat.x = key1.targetPos.X;
                _lookat.y = key1.targetPos.Y;
                _lookat.z = key1.targetPos.Z;
            }
            else
            {
                p1 = (playKey > 0 || Loop) ? key0.targetPos : key1.targetPos - (key2.targetPos - key1.targetPos) * 0.5f;
                p2 = key1.targetPos;
                p3 = key2.targetPos;
                p4 = (playKey + 2 < MaxFrame || Loop) ? key3.targetPos : key2.targetPos + (key2.targetPos - key1.targetPos) * 0.5f;

                Vector3 lk = new Vector3();
                if (Interpolate)
                {
                    CalcSplineVector3(rt, p1, p2, p3, p4, out lk);
                }
                else
                {
                    lk = key0.targetPos + (key1.targetPos - key0.targetPos) * rt;
                }
                _lookat.x = lk.X;
                _lookat.y = lk.Y;
                _lookat.z = lk.Z;
            }

            // others holds X as field of view in degrees and Y as near clip, as read after the
            // blend.
            p1 = (playKey > 0 || Loop) ? key0.others : key1.others - (key2.others - key1.others) * 0.5f;
            p2 = key1.others;
            p3 = key2.others;
            p4 = (playKey + 2 < MaxFrame || Loop) ? key3.others : key2.others + (key2.others - key1.others) * 0.5f;

            if (Interpolate)
            {
                CalcSplineVector3(rt, p1, p2, p3, p4, out m_last_others);
            }
            else
            {
                m_last_others = key0.others + (key1.others - key0.others) * rt;
            }

            // Edge quaternions are extrapolated component by component; the spline goes through
            // Euler angles in CalcSplineQuaternion.
            q1 = (playKey > 0 || Loop) ? key0.quat : key1.quat - (key2.quat - key1.quat) * 0.5f;
            q2 = key1.quat;
            q3 = key2.quat;
            q4 = (playKey + 2 < MaxFrame || Loop) ? key3.quat : key2.quat + (key2.quat - key1.quat) * 0.5f;

            if (Interpolate)
            {
                CalcSplineQuaternion(rt, q1, q2, q3, q4, out m_last_quat);
            }
            else
            {
                m_last_quat = key0.quat + (key1.quat - key0.quat) * rt;
            }

            // The offset is blended like position; ofsY is added only to the local total, so
            // m_last_offset keeps the key value.
            p1 = (playKey > 0 || Loop) ? key0.offset : key1.offset - (key2.offset - key1.offset) * 0.5f;
            p2 = key1.offset;
            p3 = key2.offset;
            p4 = (playKey + 2 < MaxFrame || Loop) ? key3.offset : key2.offset + (key2.offset - key1.offset) * 0.5f;

            Vector3 totalOffset = new Vector3();
            if (Interpolate)
            {
                CalcSplineVector3(rt, p1, p2, p3, p4, out m_last_offset);
            }
            else
            {
                m_last_offset = key0.offset + (key1.offset - key0.offset) * rt;
            }
            totalOffset = m_last_offset;

            m_last_target = key2.targetType;
            m_last_targetId = key2.targetId;
            m_last_targetPos = key2.targetPos;
            totalOffset.Y += ofsY;

            // The blended rotation supplies the view direction in FPS mode and is overwritten for
            // the other target types.
            Matrix mat = Matrix.CreateFromQuaternion(m_last_quat);

            var pos = new SharpKmyMath.Vector3();
            var lookat = new SharpKmyMath.Vector3();

            // Eye = look point + offset + rotated displacement.
            pos.x = _lookat.x + totalOffset.X + target.X;
            pos.y = _lookat.y + totalOffset.Y + target.Y;
            pos.z = _lookat.z + totalOffset.Z + target.Z;

            // 1P目線fps対応
            if (key1.targetType == Common.Rom.Camera.TargetType.Character_1P_FPS)
            {
                Vector3 result = Vector3.TransformNormal(new Vector3(0, 0, -1), mat);
                lookat.x = pos.x + result.X;
                lookat.y = pos.y + result.Y;
                lookat.z = pos.z + result.Z;
            }
            else
            {
                lookat.x = _lookat.x + totalOffset.X;
                lookat.y = _lookat.y + totalOffset.Y;
                lookat.z = _lookat.z + totalOffset.Z;
            }

            // Fade from the previous output: with time 0.5 and 0.1 elapsed per call, rt runs 0.2,
            // 0.4 and so on, and at 1 fading ends and the animated pose is used as is.
            if (m_is_intp)
            {
                m_intp_tnow = Math.Min(m_intp_time, m_intp_tnow + GameMain.getElapsedTime());

                rt = (m_intp_tnow / m_intp_time);

                if (rt >= 1.0f)
                {
                    m_is_intp = false;
                }
                else
                {
                    pos = m_intp_campos + (pos - m_intp_campos) * rt;
                    lookat = m_intp_target + (lookat - m_intp_target) * rt;
                }
            }
            // Stored on every call, during a fade as well, so the next camera change fades from
            // what is on screen now.
            m_intp_campos = pos;
            m_intp_target = lookat;

            // 1P目線fps対応
            if (key1.targetType == Common.Rom.Camera.TargetType.Character_1P_FPS)
            {
                // The FPS branch builds rotation plus eye translation directly; elements are
                // copied from XNA's 1-based M11..M44 to SharpKmyMath's 0-based m00..m33 at the
                // same row and column.
                camQuat = Quaternion.CreateFromRotationMatrix(mat);
                mat.Translation = new Vector3(pos.x, pos.y, pos.z);
                v.m00 = mat.M11;
                v.m01 = mat.M12;
                v.m02 = mat.M13;
                v.m03 = mat.M14;
                v.m10 = mat.M21;
                v.m11 = mat.M22;
                v.m12 = mat.M23;
                v.m13 = mat.M24;
                v.m20 = mat.M31;
                v.m21 = mat.M32;
                v.m22 = mat.M33;
                v.m23 = mat.M34;
                v.m30 = mat.M41;
                v.m31 = mat.M42;
                v.m32 = mat.M43;
                v.m33 = mat.M44;
            }
            else
            {
                // The lookat result is copied into an XNA Matrix only to extract camQuat; v from
                // either branch is inverted below to give the returned view matrix.
                v = SharpKmyMath.Matrix4.lookat(pos, lookat, new SharpKmyMath.Vector3(0, 1, 0));
                mat.M11 = v.m00;
                mat.M12 = v.m01;
                mat.M13 = v.m02;
                mat.M14 = v.m03;
                mat.M21 = v.m10;
                mat.M22 = v.m11;
                mat.M23 = v.m12;
                mat.M24 = v.m13;
                mat.M31 = v.m20;
                mat.M32 = v.m21;
                mat.M33 = v.m22;
                mat.M34 = v.m23;
                mat.M41 = v.m30;
                mat.M42 = v.m31;
                mat.M43 = v.m32;
                mat.M44 = v.m33;

                camQuat = Quaternion.CreateFromRotationMatrix(mat);
            }
            v = SharpKmyMath.Matrix4.inverse(v);

            p = SharpKmyMath.Matrix4.translate(shake.x, shake.y, 0) * SharpKmyMath.Matrix4.perspectiveFOV(MathHelper.ToRadians(m_last_others.X), asp, m_last_others.Y, farclip);
            // Projection takes field of view in degrees from others.X, near plane from others.Y,
            // and aspect and far plane from the caller.
            p = SharpKmyMath.Matrix4.perspectiveFOV(MathHelper.ToRadians(m_last_others.X), asp, m_last_others.Y, farclip);

            SharpKmyMath.Vector3 rt1;
            // View angle in degrees, using the same conversion as the rotation spline.
            convQuaternionToRotation(camQuat, out rt1);
            m_view_angle = rt1;
            m_fovy = m_last_others.X;
            m_nearClip = m_last_others.Y;
            m_distance = (lookat - pos).length();
        }

        /// <summary>
        /// Cubic Hermite between p2 and p3 with tangents (p3 - p1)/2 and (p4 - p2)/2. rt 0 gives p2
        /// and rt 1 gives p3. At rt 0.5 the weights are 0.5, 0.125, -0.125, 0.5.
        /// </summary>
        internal void CalcSplineVector3(float rt, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 pt)
        {
            Vector3 m1 = new Vector3();
            Vector3 m2 = new Vector3();

            m1 = (p2 - p1 + (p3 - p2)) * 0.5f;
            m2 = (p3 - p2 + (p4 - p3)) * 0.5f;

            float t2 = rt * rt;
            float t3 = t2 * rt;

            float d1 = t3 * 2.0f - t2 * 3.0f + 1.0f;
            float d2 = t3 - t2 * 2.0f + rt;
            float d3 = t3 - t2;
            float d4 = t3 * (-2.0f) + t2 * 3.0f;

            pt = p2 * d1 + m1 * d2 + m2 * d3 + p3 * d4;
        }

        /// <summary>
        /// Rotations are blended as Euler angles in degrees through CalcSplineVector3 and rebuilt
        /// as Z, then X, then Y axis rotations before the quaternion is extracted.
        /// </summary>
        internal void CalcSplineQuaternion(float rt, Quaternion q1, Quaternion q2, Quaternion q3, Quaternion q4, out Quaternion qt)
        {
            Vector3 r1 = new Vector3(); // Euler angles
            Vector3 r2 = new Vector3();
            Vector3 r3 = new Vector3();
            Vector3 r4 = new Vector3();

            convQuaternionToRotation(q1, out r1);
            convQuaternionToRotation(q2, out r2);
            convQuaternionToRotation(q3, out r3);
            convQuaternionToRotation(q4, out r4);

            // check difference between r1-r2 and r2-r3
            if (Math.Abs(r2.Y - r1.Y) >= 180f)
            {
                if (r1.Y >= 0.0f)
                {
                    r2.Y += 360f;
                }
                else
                {
                    r2.Y -= 360f;
                }
            }
            if (Math.Abs(r3.Y - r2.Y) >= 180f)
            {
                if (r2.Y >= 0.0f)
                {
                    r3.Y += 360f;
                }
                else
                {
                    r3.Y -= 360f;
                }
            }
            if (Math.Abs(r4.Y - r3.Y) >= 180f)
            {
                if (r3.Y >= 0.0f)
                {
                    r4.Y += 360f;
                }
                else
                {
                    r4.Y -= 360f;
                }
            }

            Vector3 rd = new Vector3();
            CalcSplineVector3(rt, r1, r2, r3, r4, out rd);

            Matrix mat = Matrix.CreateFromAxisAngle(new Vector3(0, 0, 1), MathHelper.ToRadians(rd.Z)) * Matrix.CreateFromAxisAngle(new Vector3(1, 0, 0), MathHelper.ToRadians(rd.X)) * Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), MathHelper.ToRadians(rd.Y));
            qt = mat.Rotation;
        }

        /// <summary>
        /// Converts to Euler degrees; dividing by unit keeps non-unit quaternions valid. When test
        /// nears plus or minus half of unit (a pole), Z is set to plus or minus 90 and X to 0,
        /// because the general atan2 terms are ill-defined there.
        /// </summary>
        internal void convQuaternionToRotation(Quaternion quat, out Vector3 rot)
        {
            double sqw = quat.W * quat.W;
            double sqx = quat.X * quat.X;
            double sqy = quat.Y * quat.Y;
            double sqz = quat.Z * quat.Z;
            double unit = sqx + sqy + sqz + sqw;
            float test = quat.X * quat.Y + quat.Z * quat.W;
            if (test > 0.499 * unit) { // singularity at north pole
                rot.Z = MathHelper.ToDegrees(MathHelper.PiOver2);
                rot.Y = MathHelper.ToDegrees((float)(2 * Math.Atan2(quat.X, quat.W)));
                rot.X = 0;
            }
            if (test < -0.499 * unit) { // singularity at south pole
                rot.Z = MathHelper.ToDegrees(-MathHelper.PiOver2);
                rot.Y = MathHelper.ToDegrees((float)(-2 * Math.Atan2(quat.X, quat.W)));
                rot.X = 0;
                return;
            }

            rot.Z = MathHelper.ToDegrees((float)Math.Asin(2f * test / unit));
            rot.Y = MathHelper.ToDegrees((float)Math.Atan2(2f * quat.Y * quat.W - 2f * quat.X * quat.Z, sqx - sqy - sqz + sqw));
            rot.X = MathHelper.ToDegrees((float)Math.Atan2(2f * quat.X * quat.W - 2f * quat.Y * quat.Z, -sqx + sqy - sqz + sqw));
        }
        /// <summary>
        /// Same conversion written into a SharpKmyMath vector, used for m_view_angle.
        /// </summary>
        internal void convQuaternionToRotation(Quaternion quat, out SharpKmyMath.Vector3 rot)
        {
            double sqw = quat.W * quat.W;
            double sqx = quat.X * quat.X;
            double sqy = quat.Y * quat.Y;
            double sqz = quat.Z * quat.Z;
            double unit = sqx + sqy + sqz + sqw;
            float test = quat.X * quat.Y + quat.Z * quat.W;
            if (test > 0.499 * unit)
            { // singularity at north pole
                rot.z = MathHelper.ToDegrees(MathHelper.PiOver2);
                rot.y = MathHelper.ToDegrees((float)(2 * Math.Atan2(quat.X, quat.W)));
                rot.x = 0;
            }
            if (test < -0.499 * unit)
            { // singularity at south pole
                rot.z = MathHelper.ToDegrees(-MathHelper.PiOver2);
                rot.y = MathHelper.ToDegrees((float)(-2 * Math.Atan2(quat.X, quat.W)));
                rot.x = 0;
                return;
            }

            rot.z = MathHelper.ToDegrees((float)Math.Asin(2f * test / unit));
            rot.y = MathHelper.ToDegrees((float)Math.Atan2(2f * quat.Y * quat.W - 2f * quat.X * quat.Z, sqx - sqy - sqz + sqw));
            rot.x = MathHelper.ToDegrees((float)Math.Atan2(2f * quat.X * quat.W - 2f * quat.Y * quat.Z, -sqx + sqy - sqz + sqw));
        }

        /// <summary>
        /// For non-FPS keys, targetPos is re-resolved and quat is replaced by the orientation of an
        /// eye at targetPos + position looking at targetPos with Y up, so authored rotations of
        /// those keys are overwritten on each evaluation; FPS keys keep their quat and get a zero
        /// target.
        /// </summary>
        private void updateTargetPosition(Catalog catalog, Map map, SharpKmyMath.Vector3 lps, Common.Rom.Camera.KeyFrame key)
        {
            if (key.targetType != Common.Rom.Camera.TargetType.Character_1P_FPS)
            {
                getTargetPosition(catalog, map, lps, key.targetType, key.targetId, out key.targetPos);

                SharpKmyMath.Vector3 pos;
                pos.x = key.targetPos.X + key.position.X;
                pos.y = key.targetPos.Y + key.position.Y;
                pos.z = key.targetPos.Z + key.position.Z;

                SharpKmyMath.Vector3 lookat;
                lookat.x = key.targetPos.X;
                lookat.y = key.targetPos.Y;
                lookat.z = key.targetPos.Z;

                var v = SharpKmyMath.Matrix4.lookat(pos, lookat, new SharpKmyMath.Vector3(0, 1, 0));

                var mat = new Matrix();
                mat.M11 = v.m00;
                mat.M12 = v.m01;
                mat.M13 = v.m02;
                mat.M14 = v.m03;
                mat.M21 = v.m10;
                mat.M22 = v.m11;
                mat.M23 = v.m12;
                mat.M24 = v.m13;
                mat.M31 = v.m20;
                mat.M32 = v.m21;
                mat.M33 = v.m22;
                mat.M34 = v.m23;
                mat.M41 = v.m30;
                mat.M42 = v.m31;
                mat.M43 = v.m32;
                mat.M44 = v.m33;
                key.quat = mat.Rotation;
            }
            else
            {
                key.targetPos.X = key.targetPos.Y = key.targetPos.Z = 0;
            }
        }

        /// <summary>
        /// Resolves a key target to a world point, starting from zero; an unmatched id or a type
        /// with no case here leaves it at zero.
        /// </summary>
        private void getTargetPosition(Catalog catalog, Map map, SharpKmyMath.Vector3 lps, Common.Rom.Camera.TargetType tgtTp, Guid tgtId, out Vector3 pos)
        {
            // The map is fetched from the catalog by the passed map's guId; a null map, or a guId
            // that does not resolve to a Map, gives no Character or Place lookups.
            Map useMap = map != null ? catalog.getItemFromGuid(map.guId) as Map : null;
            pos.X = pos.Y = pos.Z = 0;

            switch (tgtTp)
            {
                case Common.Rom.Camera.TargetType.Location_Main:
                    {
                        pos.X = lps.x;
                        pos.Y = lps.y;
                        pos.Z = lps.z;
                        break;
                    }
                case Common.Rom.Camera.TargetType.Character_1P_FPS:
                    {
                        // 一人称視点専用処理
                        pos.X = pos.Y = pos.Z = 0;
                        break;
                    }
                case Common.Rom.Camera.TargetType.Character:
                    {
                        pos.X = pos.Y = pos.Z = 0;
                        if (useMap != null)
                        {
                            // Only events with use set are searched, and the first matching guId
                            // wins.
                            var evs = useMap.getEvents().Where(c => c.use).ToArray();

                            foreach (var i in evs)
                            {
                                if (i.guId == tgtId)
                                {
                                    pos = i.pos;
                                    break;
                                }
                            }
                        }

                        break;
                    }
                case Common.Rom.Camera.TargetType.Place:
                    {
                        pos.X = pos.Y = pos.Z = 0;
                        if (useMap != null)
                        {
                            // Places are scanned in order and the first matching guId wins.
                            int cnt = useMap.places.Count;

                            for (int i = 0; i < cnt; i++)
                            {
                                var p = useMap.places[i];

                                if (p.guId == tgtId)
                                {
                                    pos = p.pos;
                                    break;
                                }
                            }
                        }

                        break;
                    }

                case Common.Rom.Camera.TargetType.Location_Attack:
                    {
                        // Attack targets use the battle view's static center point.
                        pos = BattleViewer3D.center;

                        break;
                    }
            }
        }
    }
}
