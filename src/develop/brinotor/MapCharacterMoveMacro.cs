/*
 * Movement macros drive a MapCharacter over many updates. A static factory adds each macro to its
 * owner's moveMacros list; the macro advances in update and sets isCompleted in finalize, and
 * finalizeAndRemove also drops it from the list. YTweener eases the character's height between two
 * values and moves riding characters by the same per-frame delta. XZTweener walks the character a
 * set distance on the ground plane, checking the map area, optional limits, height changes and ray
 * hits before each move, and can re-aim every whole step. One XZTweener factory can switch off
 * player and event collision for the walk and restores both flags when the macro finishes.
 */
using System;
using System.Collections.Generic;
using static Mellero.Common.Rom.Script.Command;

#pragma warning disable CS1591

namespace Mellero.Engine
{
    public class MapCharacterMoveMacro
    {
        /// <summary>
        /// MacroExecerで渡す動きに使うイージングメソッドの選択肢
        /// Linear=等速、EaseIn=等加速（Yが返す値が小さめ）、EaseOut=等減速（Yが返す値が大きめ）
        /// </summary>
        public enum UsingEasingFunction
        {
            Linear,
            EaseIn,
            EaseOut
        }

        /// <summary>
        /// update, finalize and finalizeAndRemove in the subclasses dereference owner, so every
        /// factory sets it.
        /// </summary>
        internal MapCharacter owner = null;
        internal bool isCompleted = false;
        /// <summary>
        /// XZTweener sets this on any frame whose move was blocked and never clears it.
        /// </summary>
        internal bool isCollided = false;
        /// <summary>
        /// Null means unbounded. setLimit stores the bounds as min X, max X, min Z, max Z, and only
        /// the non-walk path of XZTweener checks them.
        /// </summary>
        private float[] limits = null;

        internal virtual void update() { }

        internal virtual void finalize() { isCompleted = true; }

        /// <summary>
        /// finalize runs before removal, so a subclass's finishing work still happens when a macro
        /// is cut short.
        /// </summary>
        internal void finalizeAndRemove()
        {
            finalize();
            owner.moveMacros.Remove(this);
        }

        internal class YTweener : MapCharacterMoveMacro
        {
            internal float startHeight;
            internal float targetHeight;
            internal float completeTime;
            internal bool toGround;
            internal float totalElapasedTime = 0.0f;

            internal MapCharacterMoveMacro.UsingEasingFunction usingEasingFunction = UsingEasingFunction.Linear;

            /// <summary>
            /// Snaps Y exactly to targetHeight, whatever the last eased value was, and marks only
            /// the Y axis dirty. Gravity is set back to 1 only for ground-bound tweens.
            /// </summary>
            internal override void finalize()
            {
                isCompleted = true;
                owner.pos.Y = targetHeight;
                owner.setPosDirty(new Microsoft.Xna.Framework.Vector3(0, 1, 0));
                if (toGround)
                    owner.setGravity(1.0f);
            }

            internal override void update()
            {
                // Elapsed time is clamped so the fraction never passes 1. Example: completeTime 2
                // and an accumulated 2.5 clamp to 2, giving time 1 and finishing this frame. A
                // completeTime of 0 or less jumps straight to 1.
                totalElapasedTime += GameMain.getElapsedTime();
                if (totalElapasedTime > completeTime)
                    totalElapasedTime = completeTime;

                float time = completeTime > 0.0f ? totalElapasedTime / completeTime : 1.0f;

                Mellero.Engine.Easing.IEasing easing;
                // A new easing object is built every frame from the enum, and any other value uses
                // Linear.
                switch (usingEasingFunction)
                {
                    case MapCharacterMoveMacro.UsingEasingFunction.EaseIn: easing = new Mellero.Engine.Easing.EaseInCubic(); break;
                    case MapCharacterMoveMacro.UsingEasingFunction.EaseOut: easing = new Mellero.Engine.Easing.EaseOutCubic(); break;
                    default: easing = new Mellero.Engine.Easing.Linear(); break;
                }

                var oldPosY = owner.pos.Y;
                owner.pos.Y = Mellero.Engine.Easing.EasingFunction.GetEasingResult(easing, time, 1.0f, startHeight, targetHeight);
                // Only this frame's Y change is added to the rigid body matrix, so its X and Z are
                // left as they are.
                var diff = owner.pos.Y - oldPosY;
                var rb = owner.getRigidbody();
                if (rb != null)
                {
                    var mtx = SharpKmyMath.Matrix4.translate(0, diff, 0) * rb.getWorldMatrix();
                    rb.setWorldMatrix(mtx);
                }
                // Riders are lifted by the same delta and have their onGround counter incremented.
                // Riders without a rigid body are not moved at all.
                foreach (var chr in owner.collisionStatus.ridedChrList)
                {
                    var chrRb = chr.getRigidbody();
                    if (chrRb != null)
                    {
                        var chrMtx = SharpKmyMath.Matrix4.translate(0, diff, 0) * chrRb.getWorldMatrix();
                        chrRb.setWorldMatrix(chrMtx);
                        chr.collisionStatus.onGround++;
                        chr.pos.Y += diff;
                        chr.updateColliderPositions();
                    }
                }

                // finalize runs on the frame that reaches the end, after that frame's move.
                if (time >= 1.0f)
                    finalize();
            }
        }

        /// <summary>
        /// When toGround is false, gravity is switched off here and finalize leaves it off. When
        /// toGround is true, gravity is left as is and finalize sets it to 1.
        /// </summary>
        internal static MapCharacterMoveMacro addYTweener(MapCharacter character, float time, float startY, float targetY, MapCharacterMoveMacro.UsingEasingFunction easingMethod, bool toGround)
        {
            if (!toGround)
                character.setGravity(0.0f);
            YTweener ret = new YTweener()
            {
                owner = character,
                targetHeight = targetY,
                startHeight = startY,
                completeTime = time,
                usingEasingFunction = easingMethod,
                toGround = toGround
            };
            character.moveMacros.Add(ret);
            return ret;
        }

        /// <summary>
        /// walkCount counts down the remaining distance and ends the macro when it is no longer
        /// positive. stepCount tracks progress through the current one-unit step.
        /// </summary>
        internal class XZTweener : MapCharacterMoveMacro
        {
            internal MapCharacter triggerChr;
            internal int moveType;
            internal bool fixDir;
            internal bool ignoreHeight;
            internal bool interpolate;
            internal float targetDirRad;
            internal bool through;
            internal float totalWalk;
            internal bool shouldKeepMotion;
            internal float startDirRad;
            internal float walkCount;
            internal MapData drawer;
            internal bool useWalkMethod;

            private int dir;
            private float dirRad;
            private bool needRefreshDirByStep;
            private float stepCount;
            private bool turn180degree;
            internal bool abortOnFail;
            internal Action finishAction;

            /// <summary>
            /// finishAction runs before isCompleted is set.
            /// </summary>
            internal override void finalize()
            {
                finishAction?.Invoke();
                base.finalize();
            }

            internal void refreshDir()
            {
                dir = moveType;
                MapCharacter me = owner;
                bool isNeedRefreshDirRad = true;
                // moveType 0 to 3 are used directly as a direction index. Higher values pick the
                // cases below, and a high value not listed is converted from moveType itself.
                if (moveType > 3)
                {
                    switch (moveType)
                    {
                        case (int)MoveType.DestTurnRight:
                            if (useWalkMethod)
                            {
                                // With the walk method the heading is a random angle; otherwise a
                                // random direction index is chosen and converted further down.
                                targetDirRad = owner.owner.GetRandom(0.0f, (float)Math.PI * 2.0f);
                                isNeedRefreshDirRad = false;
                            }
                            else
                                dir = owner.owner.GetRandom(4, 0);
                            break;

                        case (int)MoveType.DestBack:
                            {
                                // The target is the hero, or triggerChr when the moving character
                                // is the hero itself.
                                var target = owner.owner.GetHero();
                                if (target == me)
                                    target = triggerChr;
                                // atan2 of the offset from target to this character gives the
                                // heading away from the target, and adding pi turns it toward the
                                // target.
                                targetDirRad = (float)(System.Math.Atan2(me.pos.X - target.pos.X, me.pos.Z - target.pos.Z) + System.Math.PI);
                                isNeedRefreshDirRad = false;
                            }
                            break;
                        case (int)MoveType.DestTurnLeft:
                            {
                                var target = owner.owner.GetHero();
                                if (target == me)
                                    target = triggerChr;
                                // Adding two pi keeps the heading pointing away from the target,
                                // only one full turn higher.
                                targetDirRad = (float)(System.Math.Atan2(me.pos.X - target.pos.X, me.pos.Z - target.pos.Z) + System.Math.PI * 2.0);
                                isNeedRefreshDirRad = false;
                            }
                            break;
                        // Start keeps the current facing, and Vector keeps the targetDirRad set by
                        // its factory.
                        case (int)MoveType.Start:
                            targetDirRad = me.getDirectionRadian();
                            isNeedRefreshDirRad = false;
                            break;
                        case (int)MoveType.Vector:
                            isNeedRefreshDirRad = false;
                            break;
                    }
                }

                if (isNeedRefreshDirRad)
                    targetDirRad = MapCharacter.convertDirectionToRadian(dir);

                // Unwraps startDirRad so interpolation takes the short way round. Example: start
                // 0.1 and target 6.0 differ by 5.9, so start becomes about 6.38, only about 0.38
                // from the target.
                if (System.Math.Abs(startDirRad - targetDirRad) > System.Math.PI)
                {
                    if (startDirRad < targetDirRad)
                        startDirRad += 2.0f * (float)System.Math.PI;
                    else
                        startDirRad -= 2.0f * (float)System.Math.PI;
                }

                turn180degree = System.Math.Abs(startDirRad - targetDirRad) >= System.Math.PI ? true : false;
                if (turn180degree && startDirRad < targetDirRad)
                    startDirRad += 2.0f * (float)System.Math.PI;

                // Covers every MoveType value from DestTurnRight to DestTurnLeft inclusive. For
                // these, refreshDir runs again at each whole step.
                needRefreshDirByStep = moveType >= (int)MoveType.DestTurnRight && moveType <= (int)MoveType.DestTurnLeft;
            }

            /// <summary>
            /// A zero-length value is treated as having no previous sample.
            /// </summary>
            SharpKmyMath.Vector3 lastPosition = SharpKmyMath.Vector3.zero;
            internal override void update()
            {
                MapCharacter chr = owner;
                if (chr != null)
                {
                    // A destroyed or body-less owner ends the macro at once, and finishAction
                    // still runs.
                    if (chr.DestroyReserved || chr.isDestroyed || chr.getRigidbody() == null)
                    {
                        finalize();
                        return;
                    }
                }

                var nowPos = chr.getRigidbody().getWorldMatrix().translation();
                // walkCount drops by the horizontal distance the rigid body actually moved since
                // the last frame, not by the requested step.
                if (lastPosition.length() != 0.0f)
                {
                    var diff = (lastPosition - chr.getRigidbody().getWorldMatrix().translation());
                    diff.y = 0.0f;
                    walkCount -= diff.length();
                }
                lastPosition = nowPos;

                if (walkCount > 0.0f)
                {
                    if (interpolate)
                    {
                        // time runs from 1 down to 0 as distance is used. Example: start 0, target
                        // pi/2 and half the walk left give a heading of pi/4.
                        float time = walkCount / totalWalk;
                        dirRad = startDirRad * time + targetDirRad * (1 - time);
                    }
                    else
                        dirRad = targetDirRad;

                    var oldDirMethod = chr.dirMethod;
                    // fixDir forces FIX facing for this frame only; the previous method is
                    // restored at the end of the block.
                    if (fixDir)
                        chr.dirMethod = MapCharacter.DirectionMethods.FIX;

                    // The step is scaled to a 60 FPS frame and capped at the remaining distance. A
                    // remainder under 0.01 is zeroed, so the next frame finalizes.
                    var moveStep = chr.mMoveStep * GameMain.getRelativeParam60FPS();
                    if (moveStep > walkCount)
                    {
                        moveStep = walkCount;
                        if (walkCount < 0.01f)
                            walkCount = 0.0f;
                    }

                    // Clips the step to end exactly on a whole step so the direction refresh
                    // happens there. Example: stepCount 0.9 and step 0.3 become a step of 0.1.
                    if (stepCount + moveStep > 1.0f && needRefreshDirByStep)
                        moveStep = 1 - stepCount;

                    // Angle 0 points along +Z, matching the atan2(x, z) used to build headings.
                    float dirX = (float)System.Math.Sin(dirRad);
                    float dirZ = (float)System.Math.Cos(dirRad);

                    bool movable = false;
                    // Rays ignore EVENT and HERO collision.
                    var filter = (ushort)((chr.collisionStatus.lastColMask) & CollisionUtil.getInvertedImpl(CollisionType.EVENT) & CollisionUtil.getInvertedImpl(CollisionType.HERO));
                    // The walk path hands Walk a unit direction and skips the area, limit, height
                    // and ray checks, so it never counts as blocked.
                    if (useWalkMethod)
                    {
                        movable = true;
                        chr.Walk(dirX, dirZ);
                        if (!fixDir)
                            chr.setDirectionFromRadian(dirRad);
                    }
                    else
                    {
                        dirX *= moveStep;
                        dirZ *= moveStep;

                        // A position outside the map data or the limits cancels the move and marks
                        // it blocked; with no map it counts as inside.
                        float posX = chr.pos.X + dirX;
                        float posZ = chr.pos.Z + dirZ;
                        bool movableInField = owner.owner?.map.InnerOfData(posX, posZ) ?? true;
                        if (limits != null && (posX < limits[0] || posX > limits[1] || posZ < limits[2] || posZ > limits[3]))
                            movable = movableInField = false;
                        else
                            movable = movableInField;
                        if (movableInField && owner.owner != null)
                        {
                            var dir = new Microsoft.Xna.Framework.Vector3(dirX, 0, dirZ);
                            if (ignoreHeight == false)
                            {
                                // The height check runs for any character other than the hero, or
                                // for the hero too when diving is disabled.
                                if (owner.owner.hero != chr || owner.owner.getCatalog().getGameSettings().actionSettings.player.disableDive == true)
                                {
                                    var moveVec = MapEngine.checkMoveVector(Common.Util.ToKmyVector(dir), chr, chr.getRadius());
                                    // The checked vector is capped at the requested length. A
                                    // shortfall above 0.01 marks the move blocked, and a result
                                    // under 0.01 cancels it.
                                    if (moveVec.length() > dir.Length())
                                        moveVec = SharpKmyMath.Vector3.normalize(moveVec) * dir.Length();
                                    dirX = moveVec.x;
                                    dirZ = moveVec.z;

                                    // 移動先が崖の場合や、歩きモーション実行中に壁にぶつかった場合はここが来る
                                    if (Math.Abs(dir.Length() - moveVec.length()) > 0.01f)
                                        movable = false;

                                    if (moveVec.length() < 0.01f)
                                        movableInField = false;

                                    dir = new Microsoft.Xna.Framework.Vector3(dirX, 0, dirZ);
                                }
                            }

                            // Casts a one-unit ray from the character position lifted by
                            // mdlToRbOffset.m31. A hit closer than the step, less radius and a 0.1
                            // margin, shortens the move to that length and marks it blocked.
                            if (dir.Length() > 0.01f)
                            {
                                var start = Common.Util.ToKmyVector(chr.pos);
                                start.y += chr.collisionStatus.mdlToRbOffset.m31;
                                var end = start + SharpKmyMath.Vector3.normalize(Common.Util.ToKmyVector(dir));
                                SharpKmyPhysics.RayCastHit result = new SharpKmyPhysics.RayCastHit();
                                if (chr.getRigidbody().getPhysicsBase().rayCast(start, end, filter, result))
                                {
                                    var len = result.distance - chr.getRadius() - 0.1f;
                                    if (len < dir.Length())
                                    {
                                        dir.Normalize();
                                        dirX = dir.X * len;
                                        dirZ = dir.Z * len;

                                        movable = false;
                                    }
                                }
                            }
                        }

                        if (movableInField)
                            chr.Move(dirX, dirZ, !fixDir, drawer, ignoreHeight, false, owner.owner?.mapEngine);

                    }

                    // The walk motion is replayed every moving frame unless shouldKeepMotion is
                    // set.
                    if (!shouldKeepMotion)
                        chr.playMotion("walk", 0.2f, true, false);

                    // Each completed unit step reports one walk to UpdateRestWalkCnt and keeps the
                    // fractional remainder.
                    stepCount += moveStep;
                    if (stepCount >= 1.0f)
                    {
                        if (needRefreshDirByStep)
                        {
                            refreshDir();
                        }
                        chr.UpdateRestWalkCnt(1);
                        stepCount -= 1;
                    }

                    if (movable == false)
                    {
                        isCollided = true;

                        // When ignoring height, an upward ray up to 50 units finds the ceiling.
                        // Forward rays are then cast from height 1 in steps of 0.5 below it, and
                        // the first clear height triggers an upward velocity instead of aborting.
                        if (ignoreHeight)
                        {
                            float checkHeight = 50;
                            var start = Common.Util.ToKmyVector(chr.pos);
                            start.y += chr.collisionStatus.mdlToRbOffset.m31;
                            var end = start + new SharpKmyMath.Vector3(0, checkHeight, 0);
                            SharpKmyPhysics.RayCastHit result = new SharpKmyPhysics.RayCastHit();
                            if (chr.getRigidbody().getPhysicsBase().rayCast(start, end, filter, result))
                                checkHeight = result.distance;
                            float point = 1;
                            float foundPoint = -1;
                            while (point <= checkHeight)
                            {
                                start = Common.Util.ToKmyVector(chr.pos);
                                start.y += point;
                                var dir = new Microsoft.Xna.Framework.Vector3(dirX, 0, dirZ);
                                end = start + SharpKmyMath.Vector3.normalize(Common.Util.ToKmyVector(dir));
                                if (!chr.getRigidbody().getPhysicsBase().rayCast(start, end, filter, result))
                                {
                                    foundPoint = point;
                                    break;
                                }
                                point += 0.5f;
                            }

                            // A clear height found exactly at the ceiling distance counts as not
                            // found.
                            if (foundPoint == checkHeight)
                                foundPoint = -1;

                            if (foundPoint < 0.0f)
                            {
                                if (abortOnFail)
                                {
                                    if (!shouldKeepMotion)
                                        chr.playMotion("wait", 0.2f, false, false);
                                    walkCount = 0.0f;
                                }
                            }
                            else
                            {
                                // The upward velocity of 4 per 60 FPS frame is scaled by the
                                // frame-rate factor.
                                chr.getRigidbody().setLinearVelocity(new SharpKmyMath.Vector3(0f, 4.0f * GameMain.getRelativeParam60FPS(), 0f));
                            }
                        }
                        else if (abortOnFail)
                        {
                            if (!shouldKeepMotion)
                                chr.playMotion("wait", 0.2f, false, false);
                            walkCount = 0.0f;
                        }
                    }

                    chr.dirMethod = oldDirMethod;
                }
                else
                {
                    chr.UpdateRestWalkCnt(1);
                    finalize();
                }
            }
        }

        /// <summary>
        /// Moves one unit in direction index or MoveType dir, with no interpolation, limits or
        /// collision changes.
        /// </summary>
        internal static MapCharacterMoveMacro addXZTweener(MapCharacter chr, int dir, bool shouldKeepMotion, bool fixDir, MapData drawer, bool useWalkMethod = false)
        {
            XZTweener ret = new XZTweener()
            {
                owner = chr,
                moveType = dir,
                fixDir = fixDir,
                shouldKeepMotion = shouldKeepMotion,
                totalWalk = 1,
                walkCount = 1,
                drawer = drawer,
                useWalkMethod = useWalkMethod,
            };
            ret.refreshDir();
            chr.moveMacros.Add(ret);
            return ret;
        }

        /// <summary>
        /// Walks straight to world point (x, y), where y is the Z coordinate. The heading is atan2
        /// of the offset and the walk length is its distance, facing and motion are kept, and the
        /// rigid body's velocity is cleared first if there is one.
        /// </summary>
        internal static MapCharacterMoveMacro addXZTweener(MapCharacter chr, float x, float y, MapData drawer)
        {
            var dir = new Microsoft.Xna.Framework.Vector2(x - chr.pos.X, y - chr.pos.Z);
            XZTweener ret = new XZTweener()
            {
                owner = chr,
                moveType = (int)MoveType.Vector,
                targetDirRad = (float)Math.Atan2(dir.X, dir.Y),
                fixDir = true,
                shouldKeepMotion = true,
                totalWalk = dir.Length(),
                walkCount = dir.Length(),
                drawer = drawer,
                useWalkMethod = false,
            };
            ret.refreshDir();
            chr.moveMacros.Add(ret);
            chr.getRigidbody()?.setLinearVelocity(new SharpKmyMath.Vector3(), new SharpKmyMath.Vector3(1, 0, 1));
            return ret;
        }

        /// <summary>
        /// self is recorded as triggerChr for the hero-relative directions. Collision flags are
        /// captured before through changes them, and finishAction restores them on finalize even
        /// when through is false.
        /// </summary>
        internal static MapCharacterMoveMacro addXZTweener(MapCharacter self, MapCharacter chr, int dir, bool fixDir, bool abortOnFail, bool through, bool ignoreHeight, bool shouldKeepMotion, float targetDirRad, float totalWalk, bool interpolate, float startDirRad)
        {
            var nowPlCollidableState = chr.collisionStatus.playerCollidable;
            var nowEvCollidableState = chr.collisionStatus.eventCollidable;
            if (through)
            {
                chr.collisionStatus.playerCollidable = false;
                chr.collisionStatus.eventCollidable = false;
                chr.refreshRigidBodyMask();
            }
            XZTweener ret = new XZTweener()
            {
                triggerChr = self,
                owner = chr,
                moveType = dir,
                fixDir = fixDir,
                abortOnFail = abortOnFail,
                through = through,
                ignoreHeight = ignoreHeight,
                shouldKeepMotion = shouldKeepMotion,
                targetDirRad = targetDirRad,
                totalWalk = totalWalk,
                walkCount = totalWalk,
                interpolate = interpolate,
                startDirRad = startDirRad,
                drawer = chr?.owner?.mapDrawer,
                finishAction = () =>
                {
                    chr.collisionStatus.playerCollidable = nowPlCollidableState;
                    chr.collisionStatus.eventCollidable = nowEvCollidableState;
                    chr.refreshRigidBodyMask();
                }
            };
            ret.refreshDir();
            chr.moveMacros.Add(ret);
            chr.getRigidbody()?.setLinearVelocity(new SharpKmyMath.Vector3(), new SharpKmyMath.Vector3(1, 0, 1));
            return ret;
        }

        /// <summary>
        /// Argument order maps to min X, max X, min Z, max Z, so limitUp and limitDown bound Z.
        /// </summary>
        internal void setLimit(float limitLeft, float limitRight, float limitUp, float limitDown)
        {
            this.limits = new float[]
            {
                limitLeft, limitRight, limitUp, limitDown
            };
        }
    }
}
