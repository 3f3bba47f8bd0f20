/*
 * Holds a map character's position, facing, look and physics body, and moves it over the cell
 * grid. Cell (x, z) covers x..x+1 and z..z+1 of pos. Move, setup and setPosDirty push pos to the
 * rigid body; createSprite and Update push it to the sprite. setup creates the body. Before that,
 * body updates are skipped through null checks. Update advances each pending move macro once per
 * call, drops the finished ones, and returns the walk motion to wait when none are left.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public partial class MapCharacter
    {
        public enum DirectionMethods
        {
            NORMAL,
            /// <summary>
            /// With FIX, setDirectionFromRadian ignores every new facing.
            /// </summary>
            FIX,
        }

        // 向き: 0=上(-Z) 1=下(+Z) 2=左(-X) 3=右(+X)
        public const int DIR_UP = 0;
        public const int DIR_DOWN = 1;
        public const int DIR_LEFT = 2;
        public const int DIR_RIGHT = 3;

        // 物理形状と当たりの状態
        internal class CollisionStatus
        {
            internal class Area
            {
                internal bool useCustom;
                internal float xWidth = 1;
                internal float zWidth = 1;
                internal float height = 1;
            }

            internal Area area;
            /// <summary>
            /// Offset from the model position to the rigid body. updateColliderPositions applies it
            /// after the translation to pos.
            /// </summary>
            internal SharpKmyMath.Matrix4 mdlToRbOffset = SharpKmyMath.Matrix4.identity();
            internal SharpKmyMath.Matrix4 rbToMdlOffset = SharpKmyMath.Matrix4.identity();
            internal SharpKmyMath.Matrix4 fixedPhysicsOffset = SharpKmyMath.Matrix4.identity();
            internal float radius = 0.25f;
            internal List<MapCharacter> ridedChrList = new List<MapCharacter>();
            internal int onGround;
            /// <summary>
            /// Starts with every bit set. setup and refreshRigidBodyMask overwrite it with the mask
            /// actually given to the body.
            /// </summary>
            internal ushort lastColMask = 0xffff;
            internal bool playerCollidable = true;
            internal bool eventCollidable = true;
        }

        internal MapScene owner;
        internal GfxResourceBase graphic;
        public string name = "";
        internal Event rom;
        internal Vector3 pos;
        internal Vector3 scale = new Vector3(1, 1, 1);
        internal SharpKmyPhysics.PhysicsBase physics;
        internal SharpKmyPhysics.PhysicsObject physicsObject;
        internal CollisionStatus collisionStatus = new CollisionStatus();
        internal MapCharacterBattleStatus battleStatus;
        internal List<MapCharacterMoveMacro> moveMacros = new List<MapCharacterMoveMacro>();
        internal DirectionMethods dirMethod = DirectionMethods.NORMAL;
        /// <summary>
        /// Distance per Walk call for input of length 1, in cells. At 0.1, ten calls cross one
        /// cell.
        /// </summary>
        internal float mMoveStep = 0.1f;
        internal bool DestroyReserved;
        internal bool isDestroyed;
        internal int restWalkCount;
        /// <summary>
        /// Name of the motion last asked for. A single-image sprite rebuilt by createSprite resumes
        /// it, and Update compares it against "walk".
        /// </summary>
        internal string motion = "wait";
        internal SgbObject script;
        internal MapSprite mapSprite;

        bool isHero;
        float directionRad;
        /// <summary>
        /// Any positive value makes Move set pos.Y to the terrain height. Zero or less leaves Y
        /// alone.
        /// </summary>
        float gravity = 1.0f;
        SharpKmyPhysics.RigidBody rigidbody;

        internal MapCharacter()
        {
        }

        internal MapCharacter(MapScene owner, bool isHero)
        {
            this.owner = owner;
            this.isHero = isHero;
        }

        internal void ChangeGraphic(GfxResourceBase graphic, GfxResourceBase subGraphic = null)
        {
            this.graphic = graphic;
            createSprite();
        }

        internal void Reset(bool keepGraphic)
        {
            if (!keepGraphic)
            {
                graphic = null;
                createSprite();
            }
        }

        // 見た目がスプライト (セットか 1 枚) なら MapSprite で描く
        void createSprite()
        {
            // The old sprite is finalized before it is replaced. If the new graphic is neither
            // kind, the sprite stays null and Draw draws nothing.
            mapSprite?.finalize();
            mapSprite = null;
            if (graphic is NSpriteSet)
            {
                // セットの先頭のモーションが立ち
                mapSprite = new MapSprite(0, (NSpriteSet)graphic, true);
            }
            else if (graphic is NSprite)
            {
                // 1 枚なら立ちも歩きも同じ絵
                mapSprite = new MapSprite(0);
                // Both names get the same image, so each motion name used elsewhere in this class
                // has an entry.
                mapSprite.addMotion("wait", (NSprite)graphic);
                mapSprite.addMotion("walk", (NSprite)graphic);
                mapSprite.playMotion(motion);
            }
            updateSpritePosition();
        }

        void updateSpritePosition()
        {
            if (mapSprite == null)
                return;
            // Only scale.X is passed, so the sprite scales uniformly by it.
            mapSprite.setL2W(SharpKmyMath.Matrix4.translate(pos.X, pos.Y, pos.Z));
            mapSprite.setScale(scale.X);
        }

        internal void Draw(SharpKmyGfx.Render scn)
        {
            mapSprite?.draw(scn, GameMain.getElapsedTime());
        }

        // マスの中心に置き、物理形状を作る
        internal void setup(SharpKmyPhysics.PhysicsBase physics, int x, int z, float y)
        {
            this.physics = physics;
            // Cell (3, 7) with y 2 places the character at (3.5, 2, 7.5). cellX and cellZ floor
            // that back to 3 and 7.
            pos = new Vector3(x + 0.5f, y, z + 0.5f);
            physicsObject = new SharpKmyPhysics.PhysicsObject();
            // The hero goes into the HERO category and any other character into EVENT. Its mask
            // leaves out its own category.
            var colType = (ushort)(isHero ? SharpKmyPhysics.Collider.CollisionType.HERO : SharpKmyPhysics.Collider.CollisionType.EVENT);
            collisionStatus.lastColMask = CollisionUtil.getInverted(isHero ? SharpKmyPhysics.Collider.CollisionType.HERO : SharpKmyPhysics.Collider.CollisionType.EVENT);
            rigidbody = MapCharacterCollisionBuilder.createRigidBodyImpl(physicsObject, graphic, this, colType, collisionStatus.lastColMask);
            rigidbody.disableDeactivate();
            MapCharacterCollisionBuilder.buildPhysicsExceptControl(physics, physicsObject, Common.Util.ToKmyVector(scale), graphic?.physicsId.getResource() as PhysicsSetup);
            // Placed only after the body exists; before that, updateColliderPositions changes
            // nothing.
            updateColliderPositions();
            updateSpritePosition();
        }

        /// <summary>
        /// Uses Floor, not truncation, so a pos.X of -0.5 is cell -1 rather than 0.
        /// </summary>
        public int cellX { get { return (int)Math.Floor(pos.X); } }
        public int cellZ { get { return (int)Math.Floor(pos.Z); } }

        internal Vector3 getScale()
        {
            return scale;
        }

        internal float getRadius()
        {
            return collisionStatus.radius;
        }

        internal SharpKmyPhysics.RigidBody getRigidbody()
        {
            return rigidbody;
        }

        // 剛体を pos に合わせる
        internal void updateColliderPositions()
        {
            // rigidbody is null before setup, so earlier calls have no effect.
            rigidbody?.setWorldMatrix(SharpKmyMath.Matrix4.translate(pos.X, pos.Y, pos.Z) * collisionStatus.mdlToRbOffset);
        }

        internal void refreshRigidBodyMask()
        {
            // Starts from every category except the character's own, then clears HERO and/or EVENT
            // as asked. For the hero, clearing HERO again changes nothing.
            int mask = isHero ? CollisionUtil.getInverted(SharpKmyPhysics.Collider.CollisionType.HERO) : CollisionUtil.getInverted(SharpKmyPhysics.Collider.CollisionType.EVENT);
            if (!collisionStatus.playerCollidable)
                mask &= CollisionUtil.getInverted(SharpKmyPhysics.Collider.CollisionType.HERO);
            if (!collisionStatus.eventCollidable)
                mask &= CollisionUtil.getInverted(SharpKmyPhysics.Collider.CollisionType.EVENT);
            collisionStatus.lastColMask = (ushort)mask;
            if (rigidbody != null)
                rigidbody.colMask = collisionStatus.lastColMask;
        }

        internal static float convertDirectionToRadian(int dir)
        {
            switch (dir)
            {
                // These values match getFrontOffset's sin/cos rule. π gives (0, -1) for up, -π/2
                // gives (-1, 0) for left, and π/2 gives (1, 0) for right. 0 gives (0, 1), both for
                // down and for any unknown dir.
                case DIR_UP: return (float)Math.PI;
                case DIR_LEFT: return -(float)Math.PI / 2;
                case DIR_RIGHT: return (float)Math.PI / 2;
                default: return 0;
            }
        }

        internal void setDirectionFromRadian(float rad)
        {
            // Under FIX the facing stays put, and so does the cell getFrontOffset reports.
            if (dirMethod != DirectionMethods.FIX)
                directionRad = rad;
        }

        internal float getDirectionRadian()
        {
            return directionRad;
        }

        // 向いている方向のマス目の差分
        internal void getFrontOffset(out int dx, out int dz)
        {
            // Rounding lets diagonal facings reach diagonal cells. π/4 gives sin and cos of about
            // 0.71, both rounding to 1, so dx 1 and dz 1.
            dx = (int)Math.Round(Math.Sin(directionRad));
            dz = (int)Math.Round(Math.Cos(directionRad));
        }

        internal void setGravity(float g)
        {
            gravity = g;
        }

        internal void setPosDirty(Vector3 axis)
        {
            updateColliderPositions();
        }

        internal void playMotion(string name, float blendTime, bool loop, bool force)
        {
            // Recorded even without a sprite, so a single-image sprite created later starts in
            // this motion.
            motion = name;
            mapSprite?.playMotion(name);
        }

        internal void UpdateRestWalkCnt(int count)
        {
            restWalkCount += count;
        }

        internal void Walk(float dirX, float dirZ)
        {
            // With no owner, the drawer is null and Move skips the terrain-height snap.
            Move(dirX * mMoveStep, dirZ * mMoveStep, true, owner?.mapDrawer, false, false, owner?.mapEngine);
        }

        internal void Move(float dirX, float dirZ, bool changeDir, MapData drawer, bool ignoreHeight, bool force, MapEngine engine)
        {
            if (changeDir && (dirX != 0 || dirZ != 0))
                setDirectionFromRadian((float)Math.Atan2(dirX, dirZ));
            // pos moves first, so the terrain height below is read for the destination cell.
            pos.X += dirX;
            pos.Z += dirZ;
            // 重力のある間は足元の地形の高さに立つ
            if (gravity > 0 && drawer != null)
                pos.Y = drawer.mapRom.getTerrainHeight(cellX, cellZ);
            updateColliderPositions();
        }

        // 話しかけるイベントとヒーローはそのマスをふさぐ (踏むイベントはふさがない)
        internal bool isBlocking()
        {
            return rom == null || rom.trigger != Event.TriggerType.Touch;
        }

        internal bool isMoving()
        {
            return moveMacros.Count > 0;
        }

        internal void Update()
        {
            // 歩き終えて次の一歩が無ければ立ちに戻す
            if (moveMacros.Count == 0 && motion == "walk")
                playMotion("wait", 0.2f, true, false);
            script?.BeforeUpdate();
            // Iterates a copy so finished macros can be removed from the list inside the loop.
            foreach (var macro in moveMacros.ToArray())
            {
                macro.update();
                if (macro.isCompleted)
                    moveMacros.Remove(macro);
            }
            // The sprite is placed after the macros and script have run, so it shows this frame's
            // final pos.
            script?.Update();
            updateSpritePosition();
        }
    }
}
