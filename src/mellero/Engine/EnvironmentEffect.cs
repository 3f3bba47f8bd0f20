/*
 * Loads a map's environment particle effect and places it in the scene. The constructor resolves
 * the map's effect GUID through the catalog to a Particle path and loads it. Draw starts the
 * effect once at the given position, then moves it on each later call.
 */
using SharpKmyGfx;
using SharpKmyMath;

namespace Mellero.Engine {
internal class EnvironmentEffect {
    public ParticleInstance env = null;
    public bool inited;

    public EnvironmentEffect(MapData owner) {
        string ParticlePath = null;
        // If the GUID is empty or the item isn't a Particle, env stays null, so Reset and Draw do
        // nothing.
        if (owner.mapRom.envEffectGuid != System.Guid.Empty) {
            var res = Mellero.Common.Catalog.sInstance.getItemFromGuid(owner.mapRom.envEffectGuid) as Mellero.Common.Resource.Particle;
            if (res != null) {
                ParticlePath = res.path;
            }
        }

        if (ParticlePath != null) {
            env = Graphics.LoadParticle(ParticlePath, 0u);
            env.setDisplayID(owner.displayID);
            env.setPickupID(0);
        }
    }

    public void Reset() {
        if (env != null) {
            env.Release();
        }
    }

    internal void Draw(SharpKmyGfx.Render scn, Vector3 pos) {
        if (env == null) return;
        var l2w = Matrix4.translate(pos.x, pos.y, pos.z);
        if (!inited) {
            env.start(l2w, 3f);
            inited = true;
        }
        env.setPosture(l2w);
    }
}
}
