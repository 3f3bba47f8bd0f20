/*
 * Builds the physics bodies for map characters from resource data. Two static methods turn the
 * entries of a PhysicsSetup into rigid bodies and colliders attached to nodes of a PhysicsObject.
 * One handles every non-CONTROL entry and then adds six-DOF constraints; the other handles only
 * CONTROL entries, with a collision type and mask chosen by the caller. Two more methods build a
 * character's single control body, either a rigid body or a collider. They try a custom area box,
 * a small default box, the graphics resource's internal collision, and its first CONTROL entry,
 * then fall back to a capsule sized from the character scale, writing the matching offsets into
 * the character's collisionStatus.
 */
using System;
using Mellero.Common.Write;

#pragma warning disable CS1591

namespace Mellero.Engine
{
    public class MapCharacterCollisionBuilder
    {
        /// <summary>
        /// Creates a body for each setup entry whose type is not CONTROL and places it at its
        /// attach node's matrix times the entry offset. Each body is registered on po under the
        /// node name with that offset. A null setup does nothing, and entries of any other type are
        /// skipped.
        /// </summary>
        public static void buildPhysicsExceptControl(
            SharpKmyPhysics.PhysicsBase physics,
            SharpKmyPhysics.PhysicsObject po,
            SharpKmyMath.Vector3 scl,
            Common.Resource.PhysicsSetup setup)
        {
            if (setup == null)
                return;
            foreach (Common.Resource.CollisionInfo info in setup.list)
            {
                string nodeName = info.attachnode;
                SharpKmyMath.Matrix4 offsetMatrix = info.getOffsetMatrix(SharpKmyMath.Vector3.one);
                if (info.type == Common.Resource.CollisionInfo.Type.CONTROL)
                    continue;
                SharpKmyMath.Matrix4 world = po.getNodeMatrix(info.attachnode);
                if (info.type == Common.Resource.CollisionInfo.Type.RIGIDBODY || info.type == Common.Resource.CollisionInfo.Type.KINEMATIC_RIGIDBODY)
                {
                    // The collision type and mask arguments both come from getMaskFromName. The
                    // kinematic flag is true only for KINEMATIC_RIGIDBODY; a null result is not
                    // registered.
                    SharpKmyPhysics.RigidBody rb = info.createRigidBody(physics, world * offsetMatrix, scl, info.mass, info.type==Common.Resource.CollisionInfo.Type.KINEMATIC_RIGIDBODY, info.getMaskFromName(), info.getMaskFromName());
                    if (rb != null)
                    {
                        po.addRigidBody(rb, nodeName, offsetMatrix, info.name);
                        rb.disableDeactivate();
                    }
                    continue;
                }
                if (info.type == Common.Resource.CollisionInfo.Type.COLLIDER || info.type == Common.Resource.CollisionInfo.Type.KINEMATIC_COLLIDER)
                {
                    SharpKmyPhysics.Collider collider = info.createCollider(physics, world * info.getOffsetMatrix(SharpKmyMath.Vector3.one), scl, info.getMaskFromName(), info.getMaskFromName());
                    if (collider != null)
                        po.addCollider(collider, nodeName, offsetMatrix, info.name);
                    continue;
                }
            }
            // Constraints are made in a second pass, so every body and collider of the setup is
            // already on po. Only RIGIDBODY entries with useSixDof get one; KINEMATIC_RIGIDBODY
            // entries never do.
            foreach (Common.Resource.CollisionInfo info in setup.list)
            {
                if (info.type == Common.Resource.CollisionInfo.Type.RIGIDBODY && info.useSixDof)
                    info.createSixDofConstraint(po, scl);
            }
        }

        /// <summary>
        /// Creates colliders only for CONTROL entries, using the caller's colType and colMask
        /// instead of the name-derived mask, and skips the first startIndex of them. Example: with
        /// CONTROL entries A, B, C and startIndex 1, A is counted and skipped, and B and C are
        /// built. Non-CONTROL entries never advance the counter.
        /// </summary>
        public static void buildPhysicsControl(
            int startIndex,
            SharpKmyPhysics.PhysicsBase physics,
            SharpKmyPhysics.PhysicsObject po,
            SharpKmyMath.Vector3 scl,
            Common.Resource.PhysicsSetup setup,
            ushort colType, ushort colMask)
        {
            if (setup == null)
                return;
            int current = 0;
            foreach (Common.Resource.CollisionInfo info in setup.list)
            {
                string nodeName = info.attachnode;
                SharpKmyMath.Matrix4 offsetMatrix = info.getOffsetMatrix(SharpKmyMath.Vector3.one);
                SharpKmyMath.Matrix4 world = po.getNodeMatrix(info.attachnode);
                if (info.type != Common.Resource.CollisionInfo.Type.CONTROL)
                    continue;
                if (current < startIndex)
                {
                    current++;
                    continue;
                }
                SharpKmyPhysics.Collider collider = info.createCollider(physics, world * offsetMatrix, scl, colType, colMask);
                if (collider != null)
                    po.addCollider(collider, nodeName, offsetMatrix, info.name);
            }
        }

        /// <summary>
        /// Builds the character's main rigid body, registers it on po at node _root and returns it.
        /// It tries, in order, a custom-area box, a fixed small box when there is no graphics
        /// resource, the resource's internal collision, the first CONTROL entry of its physics
        /// setup, and finally a capsule. forceCapsule only bypasses the custom area; the later
        /// branches still apply.
        /// </summary>
        internal static SharpKmyPhysics.RigidBody createRigidBodyImpl(SharpKmyPhysics.PhysicsObject po, Common.Rom.RomItem grp, MapCharacter self, ushort colType, ushort colMask, bool forceCapsule = false)
        {
            SharpKmyPhysics.RigidBody rb = null;
            Common.Resource.GfxResourceBase gfxGroup = (Common.Resource.GfxResourceBase)grp;

            SharpKmyMath.Matrix4 offset = SharpKmyMath.Matrix4.identity();
            string rbName = "noname";
            var area = self.collisionStatus.area;
            // A null area counts as not custom.
            if ((area?.useCustom ?? false) && forceCapsule == false)
            {
                var scale = self.getScale();

                // Example: area height 2 and scale Y 1 give mdlToRbOffset Y 1. After the scale is
                // halved, the box gets height argument 1 and is placed in the world at pos.Y + 1.
                // offset is then replaced by the local translate (0, 1, 0) used for registration.
                self.collisionStatus.mdlToRbOffset = SharpKmyMath.Matrix4.translate(0.0f, area.height * scale.Y / 2.0f, 0.0f);

                scale = scale / 2.0f;

                offset = SharpKmyMath.Matrix4.translate(self.pos.X, self.pos.Y + area.height * scale.Y, self.pos.Z);
                rb = self.physics.createBoxRigidBody(area.xWidth * scale.X, area.height * scale.Y, area.zWidth * scale.Z, 1.0f, false,
                    offset, colType, colMask);

                offset = SharpKmyMath.Matrix4.translate(0.0f, area.height * scale.Y, 0.0f);
            }
            else if (grp == null || gfxGroup.gfxResourceId.getResource() == null)
            {
                // Without a graphics resource the character's own scale is ignored. A fixed 0.25
                // size, halved to 0.125, lifts the box 0.125 above the character.
                var scale = new Microsoft.Xna.Framework.Vector3(0.25f, 0.25f, 0.25f);
                scale = scale / 2.0f;
                self.collisionStatus.mdlToRbOffset = SharpKmyMath.Matrix4.translate(0.0f, scale.Y, 0.0f);

                offset = SharpKmyMath.Matrix4.translate(self.pos.X, self.pos.Y + scale.Y, self.pos.Z);
                rb = self.physics.createBoxRigidBody(scale.X, scale.Y, scale.Z, 1.0f, false, offset, colType, colMask);

                offset = SharpKmyMath.Matrix4.translate(0.0f, scale.Y, 0.0f);
            }
            else if (grp is Common.Resource.GfxResourceBase)
            {
                var phys = ((Common.Resource.GfxResourceBase)grp).physicsId.getResource() as Common.Resource.PhysicsSetup;

                var scale = self.getScale();

                SharpKmyMath.Matrix4 specialOffset;
                // Internal collision takes priority over the physics setup. The body is made at
                // identity, its offset is the parameter offset scaled by the character scale, and
                // rbName stays noname.
                if (gfxGroup.useInternalCollision)
                {
                    var param = gfxGroup.internalCollision;
                    rb = Common.Resource.CollisionInfo.createRigidBody(self.physics, SharpKmyMath.Matrix4.identity(), new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z), 1.0f, false,
                        colType, colMask,
                        param.shape, param.size, param.mesh, param.axis);
                    specialOffset = param.getOffsetMatrix(new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z));
                    self.collisionStatus.mdlToRbOffset = specialOffset;
                    offset = specialOffset;
                }
                else if (phys != null && phys.list.Count > 0)
                {
                    // Only the first CONTROL entry is used. The loop breaks after it even when
                    // creation fails, and a null rb then falls through to the capsule.
                    foreach (Common.Resource.CollisionInfo info in phys.list)
                    {
                        if (info.type != Common.Resource.CollisionInfo.Type.CONTROL)
                            continue;
                        rb = info.createRigidBody(self.physics, SharpKmyMath.Matrix4.identity(), new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z), info.mass, false, colType, colMask);
                        if (rb == null)
                            break;
                        // The body is first placed at the character position raised by scale Y.
                        // offset then becomes the entry's scaled offset, which is what gets stored
                        // and registered.
                        offset = SharpKmyMath.Matrix4.translate(self.pos.X, self.pos.Y + scale.Y, self.pos.Z);
                        rb.setWorldMatrix(offset);
                        offset = info.getOffsetMatrix(new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z));
                        var shape = info.shape;
                        self.collisionStatus.mdlToRbOffset = offset;
                        rbName = info.name;
                        break;
                    }
                }
            }

            // Capsule fallback: the radius is a quarter of scale X and the height is scale Y minus
            // both end caps. Example: scale (1, 2, 1) gives radius 0.25, height 1.5 and an offset
            // of Y 1.5.
            if (rb == null)
            {
                var scale = self.getScale();
                self.collisionStatus.radius = scale.X / 4.0f;

                float height = scale.Y - self.collisionStatus.radius * 2;

                self.collisionStatus.mdlToRbOffset = SharpKmyMath.Matrix4.translate(0.0f, height, 0.0f);
                offset = SharpKmyMath.Matrix4.translate(0.0f, height, 0.0f);
                rb = self.physics.createCapsuleRigidBody(self.collisionStatus.radius, height, 1.0f, false, offset, colType, colMask, 1);
            }

            // Runs after every branch, so rbToMdlOffset always matches the mdlToRbOffset just
            // chosen.
            self.collisionStatus.rbToMdlOffset = SharpKmyMath.Matrix4.inverse(self.collisionStatus.mdlToRbOffset);

            // offset here is the local offset set by the chosen branch, not the world placement
            // used at creation.
            po.addRigidBody(rb, "_root", offset, rbName);

            return rb;
        }

        /// <summary>
        /// Follows the same branch order as createRigidBodyImpl but builds a collider and has no
        /// forceCapsule option. It stores its offset in fixedPhysicsOffset and returns the collider
        /// without attaching it to any physics object.
        /// </summary>
        internal static SharpKmyPhysics.Collider createColliderImpl(Common.Rom.RomItem grp, MapCharacter self, ushort colType, ushort colMask)
        {
            SharpKmyPhysics.Collider collider = null;
            Common.Resource.GfxResourceBase gfxGroup = (Common.Resource.GfxResourceBase)grp;
            if (self.collisionStatus.area?.useCustom ?? false)
            {
                var scale = self.getScale();
                var area = self.collisionStatus.area;
                // fixedPhysicsOffset and the box's local offset are equal, both area.height *
                // scale.Y / 2.
                self.collisionStatus.fixedPhysicsOffset = SharpKmyMath.Matrix4.translate(0.0f, area.height * scale.Y / 2.0f, 0.0f);

                scale = scale / 2.0f;

                var offset = SharpKmyMath.Matrix4.translate(0.0f, area.height * scale.Y, 0.0f);
                collider = self.physics.createBoxCollider(area.xWidth * scale.X, area.height * scale.Y, area.zWidth * scale.Z,
                    offset, colType, colMask);
            }
            else if (grp == null || gfxGroup.gfxResourceId.getResource() == null)
            {
                // Unlike the rigid-body version, this box uses the character's own halved scale
                // rather than the fixed 0.25 size.
                var scale = self.getScale();
                scale = scale / 2.0f;
                self.collisionStatus.fixedPhysicsOffset = SharpKmyMath.Matrix4.translate(0.0f, scale.Y, 0.0f);

                var offset = SharpKmyMath.Matrix4.translate(0.0f, scale.Y, 0.0f);
                collider = self.physics.createBoxCollider(scale.X, scale.Y, scale.Z, offset, colType, colMask);
            }
            else if (grp is Common.Resource.GfxResourceBase)
            {
                var phys = ((Common.Resource.GfxResourceBase)grp).physicsId.getResource() as Common.Resource.PhysicsSetup;
                var scale = self.getScale();

                if (gfxGroup.useInternalCollision)
                {
                    var param = gfxGroup.internalCollision;
                    collider = Common.Resource.CollisionInfo.createCollider(self.physics, SharpKmyMath.Matrix4.identity(), new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z),
                        colType, colMask,
                        param.shape, param.size, param.mesh, param.axis);

                    var specialOffset = param.getOffsetMatrix(new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z));
                    self.collisionStatus.fixedPhysicsOffset = specialOffset;
                    self.collisionStatus.radius = param.size.X;
                }
                else if (phys != null && phys.list.Count > 0)
                {
                    // Stops at the first CONTROL entry. A null collider from it falls through to
                    // the capsule below.
                    foreach (Common.Resource.CollisionInfo info in phys.list)
                    {
                        if (info.type != Common.Resource.CollisionInfo.Type.CONTROL)
                            continue;
                        collider = info.createCollider(self.physics, SharpKmyMath.Matrix4.identity(), new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z), colType, colMask);

                        var specialOffset = info.getOffsetMatrix(new SharpKmyMath.Vector3(scale.X, scale.Y, scale.Z));
                        var shape = info.shape;

                        self.collisionStatus.fixedPhysicsOffset = specialOffset;
                        self.collisionStatus.radius = info.size.X;
                        break;
                    }
                }
            }

            if (collider == null)
            {
                var scale = self.getScale();
                self.collisionStatus.radius = scale.X / 4.0f;

                float height = scale.Y - self.collisionStatus.radius * 2;

                // This capsule offset includes the character's world position, lifted by half the
                // capsule height. Example: scale (1, 2, 1) gives radius 0.25, height 1.5 and a
                // lift of 0.75.
                var offset = SharpKmyMath.Matrix4.translate(self.pos.X, self.pos.Y + height / 2f, self.pos.Z);
                collider = self.physics.createCapsuleCollider(self.collisionStatus.radius, height, offset, colType, colMask, 1);
            }

            return collider;
        }
    }
}
