/*
 * Loads the map's sky model when the background type is Model, and places it with an offset and
 * scale set through setPlayerOffset and setScale. Draw swaps the scene's projection for proj, or
 * for the VR eye projection on the left or right render, and restores it afterwards. Reset
 * disposes and clears the models.
 */
using SharpKmyGfx;
using SharpKmyMath;
using SharpKmyVr;

namespace Mellero.Engine {
public class SkyDrawer {
    public static bool isSkipFirstInitialize = false;
    public System.Collections.Generic.List<ModelInstance> skyModelList = new System.Collections.Generic.List<ModelInstance>();
    private Matrix4 proj;
    private Microsoft.Xna.Framework.Vector3 offset;
    private Microsoft.Xna.Framework.Vector3 scale = new Microsoft.Xna.Framework.Vector3(1f, 1f, 1f);

    public SkyDrawer(MapData owner) {
        var catalog = Mellero.Common.Catalog.sInstance;
        Mellero.Common.Resource.GfxResourceBase gfxItem = null;

        var map = owner.mapRom;
        if (map.bgType == Mellero.Common.Rom.Map.BgType.Model) {
            gfxItem = catalog.getItemFromGuid(map.skyModel) as Mellero.Common.Resource.GfxResourceBase;
        }

        // The flag skips exactly one construction: the next call clears it and returns before any
        // model is built.
        if (isSkipFirstInitialize) {
            isSkipFirstInitialize = false;
            return;
        }
        // If the resource has errored or is not a Model, the list stays empty.
        if (gfxItem != null && !gfxItem.IsError(true)) {
            var model = gfxItem.gfxResourceId.getResource(null) as Mellero.Common.Resource.Model;
            if (model != null) {
                var skyModel = new ModelInstance(model.m_mdl, null);
                if (skyModel != null) {
                    skyModel.setDisplayID(owner.displayID);
                    skyModel.setPickupID(0);
                    skyModelList.Add(skyModel);
                }
            }
        }

        // 読み込みに失敗したのでforeach内でremoveしクラッシュするため、単純にremove
        foreach (var i in skyModelList.ToArray()) {
            if ((i == null) || (i == null)) skyModelList.Remove(i);
        }
    }

    public void Reset() {
        skyModelList.ForEach(x => {x.Dispose();});
        skyModelList.Clear();
    }

    internal void Draw(Render scn) {
        var viewMat = new Matrix4();
        var savedProj = new Matrix4();

        // Uses the matrix given to setProj unless the VR runtime is ready and this scene is one of
        // the eye renders.
        Matrix4 cameraMatrix = proj;
        scn.getViewMatrix(ref savedProj, ref viewMat);

        if (Func.IsReady() == true) {
            if (Render.isSameScene(scn, Render.getRenderL())) {
                cameraMatrix = Func.GetProjectionMatrix(EyeType.LEFT);
            } else if (Render.isSameScene(scn, Render.getRenderR())) {
                cameraMatrix = Func.GetProjectionMatrix(EyeType.RIGHT);
            }
        }

        scn.setViewMatrix(cameraMatrix, viewMat);
        var lm = Matrix4.translate(offset.X, offset.Y, offset.Z) * Matrix4.scale(scale.X, scale.Y, scale.Z);
        skyModelList.ForEach(x => {x.setL2W(lm);});
        // Puts back the projection read at the start, so later drawing on this scene uses it
        // again.
        scn.setViewMatrix(savedProj, viewMat);
    }

    /// <summary>
    /// Y is forced to 0, so the sky follows the player horizontally at a fixed height. For example,
    /// a player at (5, 2, -3) gives an offset of (5, 0, -3).
    /// </summary>
    internal void setPlayerOffset(Vector3 po) {
        offset.X = po.x;
        offset.Y = 0;
        offset.Z = po.z;
    }
    public void setProj(Matrix4 matrix4) {
        proj = matrix4;
    }
    public void setScale(Vector3 s) {
        scale.X = s.x;
        scale.Y = s.y;
        scale.Z = s.z;
    }

    public void setScale(float s) {
        scale.X = scale.Y = scale.Z = s;
    }
}
}
