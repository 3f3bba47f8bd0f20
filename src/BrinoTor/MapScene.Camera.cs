/*
 * Plays keyframe camera animations for the map scene. PlayCamera looks a camera up in the catalog
 * by guid and starts it. UpdateCamera runs once per map update and turns the active camera into
 * projection and view matrices around the hero, which it hands to the renderer.
 */
using System;

namespace Mellero.Engine
{
    // イベントが流すキーフレームのカメラ
    public partial class MapScene
    {
        internal CameraManager cameraManager;

        internal void PlayCamera(Guid guid)
        {
            cameraManager.setCameraFromGuid(owner.catalog, guid);
            cameraManager.playAnimation();
        }

        internal bool isCameraPlaying()
        {
            // Reports playing only when a camera has been set and its animation flag is on.
            return cameraManager.ntpCamera != null && cameraManager.isPlayAnim;
        }

        void UpdateCamera()
        {
            if (cameraManager.ntpCamera == null)
                return;
            SharpKmyMath.Matrix4 p, v;
            SharpKmyMath.Vector3 lookat;
            // The aspect ratio comes from the fixed screen size, so 960 / 540 gives about 1.78.
            cameraManager.animationCameraMatrix(owner.catalog, map, Common.Util.ToKmyVector(hero.pos), new SharpKmyMath.Vector2(), (float)Graphics.ScreenWidth / Graphics.ScreenHeight, 1000f, out p, out v, out lookat);
            SharpKmyGfx.Render.getRenderL().setViewMatrix(p, v);
        }
    }
}
