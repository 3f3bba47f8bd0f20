/*
 * Describes map chips, models, particles, sounds and physics setups as resource items, and gives
 * each graphics resource a physics reference and an optional built-in collision shape.
 * CollisionInfo holds one collision shape's saved settings and turns them into rigid bodies or
 * colliders through the physics engine, scaling size and offset by the object's scale. Its mask
 * string is parsed into a 16-bit collision mask.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using SharpKmyMath;
using SharpKmyPhysics;

namespace Mellero.Common.Resource
{
    public enum ChipType
    {
        TERRAIN,
        STAIRS,
    }

    // 地形チップ: 液体か、上を歩けるか
    public class MapChip : GfxResourceBase
    {
        public ChipType type = ChipType.TERRAIN;
        public bool liquid;
        public bool walkable = true;
    }

    public class Model : GfxResourceBase
    {
        /// <summary>
        /// Loaded model data lives only at runtime and is not serialized.
        /// </summary>
        [XmlIgnore]
        public SharpKmyGfx.ModelData m_mdl = new SharpKmyGfx.ModelData();
    }

    public class Particle : GfxResourceBase
    {
        public bool useEnvEffect;
        public float prewarm;
        public ParticleBattleSetting btlSetting = new ParticleBattleSetting();
    }

    // 戦闘で使うときの出し方: どこからどこへ、どちら向きに、いつまで、効果音
    public class ParticleBattleSetting
    {
        /// <summary>
        /// XmlType gives each nested enum its own XML type name, so it cannot clash with another
        /// type of the same short name.
        /// </summary>
        [XmlType("ParticleGenerateType")]
        public enum GenerateType
        {
            ONE,
            ALL,
        }

        [XmlType("ParticleTargetType")]
        public enum TargetType
        {
            ORIGIN,
            TARGET,
            TARGET_ORIGIN,
            ORIGIN_TARGET,
        }

        public GenerateType genType = GenerateType.ONE;
        /// <summary>
        /// By default the direction runs from origin to target, with start and end both at the
        /// target.
        /// </summary>
        public TargetType direction = TargetType.ORIGIN_TARGET;
        public TargetType start = TargetType.TARGET;
        public TargetType end = TargetType.TARGET;
        public float time;
        public Guid se;
        public float soundTiming;
    }

    public class Se : GfxResourceBase
    {
    }

    public class PhysicsSetup : GfxResourceBase
    {
        public List<CollisionInfo> list = new List<CollisionInfo>();
    }

    public partial class GfxResourceBase
    {
        public ResourceRef physicsId = new ResourceRef();
        public bool useInternalCollision;
        public CollisionInfo internalCollision = new CollisionInfo();

        public bool IsError(bool checkFile)
        {
            // True only when the file check is requested and path is null or empty; otherwise
            // false.
            return checkFile && string.IsNullOrEmpty(path);
        }
    }

    public class CollisionInfo
    {
        // 部品の語彙 (BASIC_*) はキャラクターの語彙の同じ種類を指す
        public enum Type
        {
            CONTROL,
            RIGIDBODY,
            KINEMATIC_RIGIDBODY,
            COLLIDER,
            KINEMATIC_COLLIDER,
            /// <summary>
            /// Each alias has the same value as the member it names, so it compares equal to that
            /// member.
            /// </summary>
            BASIC_RIGIDSTATIC = COLLIDER,
            BASIC_WALLHIT = CONTROL,
            BASIC_RAGDOLL = KINEMATIC_RIGIDBODY,
            BASIC_HINGE = RIGIDBODY,
        }

        public enum ShapeType
        {
            BOX,
            CAPSULE,
            SPHERE,
            MESH,
        }

        /// <summary>
        /// Defaults: a box of size 0.5 on each axis, capsule axis 1, mass 1 and an empty mask.
        /// </summary>
        public string name = "noname";
        public string attachnode = "_root";
        public Type type = Type.CONTROL;
        public ShapeType shape = ShapeType.BOX;
        public Microsoft.Xna.Framework.Vector3 size = new Microsoft.Xna.Framework.Vector3(0.5f, 0.5f, 0.5f);
        public Microsoft.Xna.Framework.Vector3 offset;
        public Guid mesh;
        public int axis = 1;
        public float mass = 1;
        public bool useSixDof;
        public string mask = "";

        public Matrix4 getOffsetMatrix(Vector3 scale)
        {
            // The offset is scaled per component: offset (0, 1, 0) with scale (2, 2, 2) gives a
            // translation of (0, 2, 0).
            return Matrix4.translate(offset.X * scale.x, offset.Y * scale.y, offset.Z * scale.z);
        }

        // mask は Collider.CollisionType の名前を | でつないだもの
        public ushort getMaskFromName()
        {
            // Each |-separated name is trimmed and parsed, and unknown names are skipped, so the
            // default empty mask yields 0. Enum.TryParse is case-sensitive here and also accepts
            // numeric text.
            int result = 0;
            foreach (var part in mask.Split('|'))
            {
                Collider.CollisionType t;
                if (Enum.TryParse(part.Trim(), out t))
                    result |= (int)t;
            }
            // The combined bits are truncated to 16 bits.
            return (ushort)result;
        }

        public RigidBody createRigidBody(PhysicsBase physics, Matrix4 world, Vector3 scale, float mass, bool kinematic, ushort colType, ushort colMask)
        {
            // Uses this entry's shape, size, mesh and axis; the mass comes from the argument.
            return createRigidBody(physics, world, scale, mass, kinematic, colType, colMask, shape, size, mesh, axis);
        }

        public Collider createCollider(PhysicsBase physics, Matrix4 world, Vector3 scale, ushort colType, ushort colMask)
        {
            return createCollider(physics, world, scale, colType, colMask, shape, size, mesh, axis);
        }

        public static RigidBody createRigidBody(PhysicsBase physics, Matrix4 world, Vector3 scale, float mass, bool kinematic, ushort colType, ushort colMask,
            ShapeType shape, Microsoft.Xna.Framework.Vector3 size, Guid mesh, int axis)
        {
            // Only CAPSULE takes the capsule call, with scaled X and Y and the axis. Every other
            // shape is built as a box from all three scaled components.
            if (shape == ShapeType.CAPSULE)
                return physics.createCapsuleRigidBody(size.X * scale.x, size.Y * scale.y, mass, kinematic, world, colType, colMask, axis);
            return physics.createBoxRigidBody(size.X * scale.x, size.Y * scale.y, size.Z * scale.z, mass, kinematic, world, colType, colMask);
        }

        public static Collider createCollider(PhysicsBase physics, Matrix4 world, Vector3 scale, ushort colType, ushort colMask,
            ShapeType shape, Microsoft.Xna.Framework.Vector3 size, Guid mesh, int axis)
        {
            // Same split as createRigidBody, without the mass or the kinematic flag.
            if (shape == ShapeType.CAPSULE)
                return physics.createCapsuleCollider(size.X * scale.x, size.Y * scale.y, world, colType, colMask, axis);
            return physics.createBoxCollider(size.X * scale.x, size.Y * scale.y, size.Z * scale.z, world, colType, colMask);
        }

        // 物理エンジンの代役は拘束を持たない
        public void createSixDofConstraint(PhysicsObject target, Vector3 scale)
        {
        }
    }
}
