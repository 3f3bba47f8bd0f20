/*
 * Runtime state for one placed map object: its map reference, graphics resource and instance,
 * per-slot texture scroll offsets and transform, plus physics contact callbacks and a
 * building-light switch. The instance is kept as a plain object, so model-only features first
 * check that it is a ModelInstance. The contact callbacks only write debug lines.
 */
using Mellero.Common;
using Mellero.Common.Rom;
using Mellero.Common.Resource;

using SharpKmyGfx;
using SharpKmyMath;
using SharpKmyPhysics;

namespace Mellero.Engine
{
    public class MapObjectInstance : PhysicsNotifyTarget {
        public Map.MapObjectRef info;

        public object minst;
        public GfxResourceBase mo;
        public Vector3 lastPosition;

        public float[] uscroll;
        public float[] vscroll;

        public Vector3 pos;
        public Vector3 rotate;
        public Vector3 scale;

        public ushort pickupID;

        /// <summary>
        /// Yields null whenever minst holds anything other than a ModelInstance, so callers must
        /// check the result.
        /// </summary>
        public ModelInstance minst_model { get { if(minst is ModelInstance) { return minst as ModelInstance; } return null; } }

        public MapObjectInstance()
        {
            // Each scroll array has 32 slots, and the loop below sets every slot to zero.
            uscroll = new float[32];
            vscroll = new float[32];

            for (int i = 0; i < 32; i++)
            {
                uscroll[i] = 0.0f;
                vscroll[i] = 0.0f;
            }
        }

        /// <summary>
        /// Like the two overrides below, only writes a debug line naming both contact targets.
        /// </summary>
        public override void onStartContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
            //コールバック関数例
            System.Diagnostics.Debug.WriteLine("[PHYSICS EVENT]onStartContact " + this + "-" + other);
        }
        public override void onContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
            //コールバック関数例
            System.Diagnostics.Debug.WriteLine("[PHYSICS EVENT]onContact " + this + "-" + other);
        }
        public override void onEndContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
            //コールバック関数例
            System.Diagnostics.Debug.WriteLine("[PHYSICS EVENT]onEndContact " + this + "-" + other);
        }


        /// <summary>
        /// Returns early unless minst is a ModelInstance; otherwise plays the on or off motion and
        /// sets the building light flag to match.
        /// </summary>
        public void updateBuildingLight(bool on) {
            ModelInstance instance = minst as ModelInstance;
            if (instance == null) return;

            string emmiveMotion = "lightON";
            string notemmiveMotion = "lightOff";

            if (on)
            {
                instance.playMotion(emmiveMotion, 0.0f);
                instance.buildingLightOn(true);
            }
            else
            {
                instance.playMotion(notemmiveMotion, 0.0f);
                instance.buildingLightOn(false);
            }
        }
    }
}
