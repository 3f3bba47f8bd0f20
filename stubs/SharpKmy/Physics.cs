// Stand-in for SharpKmyPhysics, the maker's native physics engine: no simulation; bodies keep their shape and the world matrix they are given.
using System.Collections.Generic;
using SharpKmyMath;

namespace SharpKmyPhysics
{
    public class PhysicsNotifyTarget
    {
        public virtual void onStartContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
        }

        public virtual void onContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
        }

        public virtual void onEndContact(PhysicsNotifyTarget other, Vector3 position, Vector3 normal)
        {
        }
    }

    public class RayCastHit
    {
        public float distance;
        public Vector3 position;
        public Vector3 normal;
    }

    // What a collider and a rigid body share: the shape they were made with, their masks and their place.
    public class PhysicsShape
    {
        public PhysicsBase physics;
        public string shape;
        public Vector3 size;
        public float mass;
        public bool kinematic;
        public ushort colType;
        public ushort colMask;
        public int axis;
        public PhysicsNotifyTarget notifyTarget;
        public string node;
        public string name;
        public Matrix4 offset = Matrix4.identity();
        private Matrix4 world;

        internal PhysicsShape(PhysicsBase physics, string shape, Vector3 size, Matrix4 world, ushort colType, ushort colMask)
        {
            this.physics = physics;
            this.shape = shape;
            this.size = size;
            this.world = world;
            this.colType = colType;
            this.colMask = colMask;
        }

        public void setWorldMatrix(Matrix4 m)
        {
            world = m;
        }

        public Matrix4 getWorldMatrix()
        {
            return world;
        }

        public void setNotifyTarget(PhysicsNotifyTarget target)
        {
            notifyTarget = target;
        }

        public PhysicsBase getPhysicsBase()
        {
            return physics;
        }
    }

    public class Collider : PhysicsShape
    {
        // Bit values: a mask is an OR of them, and p = 4 in MapObjectCollisionBuilder is MAP_OBJECT.
        public enum CollisionType
        {
            TERRAIN = 1,
            HERO = 2,
            MAP_OBJECT = 4,
            EVENT = 8
        }

        internal Collider(PhysicsBase physics, string shape, Vector3 size, Matrix4 world, ushort colType, ushort colMask)
            : base(physics, shape, size, world, colType, colMask)
        {
        }
    }

    public class RigidBody : PhysicsShape
    {
        public Vector3 linearVelocity;
        public bool deactivationDisabled;

        internal RigidBody(PhysicsBase physics, string shape, Vector3 size, Matrix4 world, ushort colType, ushort colMask)
            : base(physics, shape, size, world, colType, colMask)
        {
        }

        public void disableDeactivate()
        {
            deactivationDisabled = true;
        }

        public void setLinearVelocity(Vector3 v)
        {
            linearVelocity = v;
        }

        public void setLinearVelocity(Vector3 v, Vector3 factor)
        {
            linearVelocity = new Vector3(v.x * factor.x, v.y * factor.y, v.z * factor.z);
        }
    }

    public class PhysicsBase
    {
        public RigidBody createBoxRigidBody(float x, float y, float z, float mass, bool kinematic, Matrix4 world, ushort colType, ushort colMask)
        {
            return new RigidBody(this, "box", new Vector3(x, y, z), world, colType, colMask) { mass = mass, kinematic = kinematic };
        }

        // A capsule keeps (radius, height, radius) as its size.
        public RigidBody createCapsuleRigidBody(float radius, float height, float mass, bool kinematic, Matrix4 world, ushort colType, ushort colMask, int axis)
        {
            return new RigidBody(this, "capsule", new Vector3(radius, height, radius), world, colType, colMask) { mass = mass, kinematic = kinematic, axis = axis };
        }

        public Collider createBoxCollider(float x, float y, float z, Matrix4 world, ushort colType, ushort colMask)
        {
            return new Collider(this, "box", new Vector3(x, y, z), world, colType, colMask);
        }

        public Collider createCapsuleCollider(float radius, float height, Matrix4 world, ushort colType, ushort colMask, int axis)
        {
            return new Collider(this, "capsule", new Vector3(radius, height, radius), world, colType, colMask) { axis = axis };
        }

        /// <summary>
        /// This stub never reports a hit and leaves result unchanged, whereas a physics engine's
        /// ray cast tests the ray against the bodies in its world.
        /// </summary>
        public bool rayCast(Vector3 start, Vector3 end, ushort filter, RayCastHit result)
        {
            return false;
        }
    }

    public class PhysicsObject
    {
        public readonly List<RigidBody> rigidBodies = new List<RigidBody>();
        public readonly List<Collider> colliders = new List<Collider>();

        public void addRigidBody(RigidBody rb, string node, Matrix4 offset, string name)
        {
            attach(rb, node, offset, name);
            rigidBodies.Add(rb);
        }

        public void addCollider(Collider collider, string node, Matrix4 offset, string name)
        {
            attach(collider, node, offset, name);
            colliders.Add(collider);
        }

        private static void attach(PhysicsShape s, string node, Matrix4 offset, string name)
        {
            s.node = node;
            s.offset = offset;
            s.name = name;
        }

        // The node's place, seen through the first rigid body attached to it (its world times its inverted offset), else identity.
        public Matrix4 getNodeMatrix(string node)
        {
            foreach (var rb in rigidBodies)
            {
                if (rb.node == node)
                {
                    return rb.getWorldMatrix() * Matrix4.inverse(rb.offset);
                }
            }
            return Matrix4.identity();
        }
    }
}
