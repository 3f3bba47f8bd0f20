/*
 * Attaches physics to a map object's PhysicsObject from its graphics resource. Two sources can
 * both apply: the resource's built-in internal collision shape and the entries of its
 * PhysicsSetup. Setup entries become static colliders or rigid bodies in a first pass. Hinge
 * entries with six-DOF enabled get constraints in a second pass, so every body from the first pass
 * has already been added. createLoose builds nothing: it returns null with a default offset
 * matrix.
 */
using SharpKmyMath;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;
using static SharpKmyPhysics.Collider;
using static Mellero.Engine.MapObjectInstance;

namespace Mellero.Engine
{
    internal class MapObjectCollisionBuilder
    {
        internal const float MINIMUM_BOX_HEIGHT = 0.1f;

        // ルーズ
        internal static SharpKmyPhysics.Collider createLoose(SharpKmyPhysics.PhysicsBase physics, MapObjectInstance p, Map.MapObjectRef mor, out Matrix4 ofs)
        {
            // The out parameter has to be assigned before returning, even though no collider is
            // built.
            ofs = new Matrix4();

            return null;
        }

         /// <summary>
         /// A nullable matrix is used because a Matrix4 default value cannot be written in the
         /// parameter list. A missing offset becomes identity below.
         /// </summary>
         internal static void createDatailed(SharpKmyPhysics.PhysicsBase physics, GfxResourceBase gfx, Vector3 scale, SharpKmyPhysics.PhysicsObject target, SharpKmyPhysics.PhysicsNotifyTarget notify, Matrix4? offset = null)
        {
            if (!offset.HasValue)
            {
                offset = Matrix4.identity();
            }

            var psetup = (gfx.physicsId.getResource() as PhysicsSetup);
            // Returns without touching target when the resource has neither a physics setup nor
            // internal collision.
            if (psetup == null && gfx.useInternalCollision == false)
            {
                return;
            }

            // p and m are passed together as the two mask arguments for the internal shape and for
            // BASIC_WALLHIT entries. Every other entry uses getMaskFromName for both arguments. m
            // is derived from the MAP_OBJECT collision type by CollisionUtil.getInverted.
            ushort p = 4;
            var m = CollisionUtil.getInverted(SharpKmyPhysics.Collider.CollisionType.MAP_OBJECT);

            if (gfx.useInternalCollision)
            {
                var internalCollision = gfx.internalCollision;

                var coll = CollisionInfo.createCollider(physics, offset.Value, scale, p, m, internalCollision.shape, internalCollision.size, internalCollision.mesh, internalCollision.axis);
                // The collider is created with the plain offset but attached with the offset
                // combined with the shape's own offset matrix at unit scale.
                var collOfs = offset.Value * internalCollision.getOffsetMatrix(Vector3.one);
                target.addCollider(coll, "_root", collOfs, "noname");
                coll.setNotifyTarget(notify);
            }

            if (psetup != null)
            {
                foreach (var t in psetup.list)
                {
                    var m0 = target.getNodeMatrix(t.attachnode);

                    var special = (t.type == CollisionInfo.Type.BASIC_WALLHIT);

                    if (t.type == CollisionInfo.Type.BASIC_RIGIDSTATIC || special)
                    {
                        // A BASIC_RIGIDSTATIC entry is always built. A BASIC_WALLHIT entry is
                        // built only when the resource has no internal collision.
                        if (!special || gfx.useInternalCollision == false)
                        {
                            // The creation matrix includes the attach node's matrix m0, while
                            // addCollider gets the offset without m0 because it receives the node
                            // name separately.
                            var coll = t.createCollider(physics, offset.Value * m0 * t.getOffsetMatrix(Vector3.one), scale, special ? p : t.getMaskFromName(), special ? m : t.getMaskFromName());
                            if (coll != null)
                            {
                                target.addCollider(coll, t.attachnode, offset.Value * t.getOffsetMatrix(Vector3.one), t.name);
                                coll.setNotifyTarget(notify);
                            }
                        }
                    }
                    else
                    {
                        // Every type other than RIGIDSTATIC and WALLHIT takes this branch, hinge
                        // entries included. Only BASIC_RAGDOLL bodies are created kinematic.
                        var isKinematic = (t.type == CollisionInfo.Type.BASIC_RAGDOLL);

                        var rigbody = t.createRigidBody(physics, offset.Value * m0 * t.getOffsetMatrix(Vector3.one), scale, t.mass, isKinematic, t.getMaskFromName(), t.getMaskFromName());
                        if (rigbody != null)
                        {
                            target.addRigidBody(rigbody, t.attachnode, offset.Value * t.getOffsetMatrix(Vector3.one), t.name);
                            rigbody.setNotifyTarget(notify);
                        }
                    }
                }

                foreach (var t in psetup.list)
                {
                    // Hinge entries without useSixDof get no constraint in this pass.
                    if (t.type == CollisionInfo.Type.BASIC_HINGE)
                    {
                        if (t.useSixDof)
                        {
                            t.createSixDofConstraint(target, scale);
                        }
                    }
                }

            }
        }
    }
}
