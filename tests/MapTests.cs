/*
 * Plays the sample game with key lines through PlayerStartTests.Play and checks movement blocking,
 * the saved position, the hero's sprite, events, the lantern script and the guide's key-frame
 * camera. Other tests build a CameraManager, a collision map or a MapCharacter on their own and
 * check key-frame interpolation, the collision bits and the tweeners directly. Frames drops blank
 * frames, so Last() is the last frame that printed something.
 */
using System;
using System.IO;
using System.Linq;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class MapTests
    {
        static string[] Frames(string output)
        {
            return output.Split(new[] { "----" }, StringSplitOptions.None).Where(f => f.Trim().Length > 0).ToArray();
        }

        [Fact]
        public void TheHeroWalksOneCellPerKeyIsStoppedByWallWellAndCliffAndTheSaveHoldsWhereHeStands()
        {
            string output;
            // 壁 (4,1)、井戸 (2,4)、高さ3の台地 (8,5) の手前で止まる
            var game = PlayerStartTests.Play("Z\nUp\nUp\nUp\nDown\nDown\nLeft\nLeft\nDown\nRight\nRight\nRight\nRight\nRight\n", out output);

            Assert.Contains("Aren 4,4", output);
            Assert.Contains("Aren 4,2", output);
            Assert.DoesNotContain("Aren 4,1", output);
            Assert.Contains("Aren 3,4", output);
            Assert.DoesNotContain("Aren 2,4", output);
            Assert.DoesNotContain("Aren 8,5", output);
            Assert.Contains("Aren 7,5", Frames(output).Last());
            // Cell 8,5 stands at height 3, and every terrain vertex of that cell in the first
            // cluster is at y 3 as well.
            Assert.Equal(3, game.mapScene.mapEngine.getStandHeight(8, 5));
            // 地形の頂点と井戸の当たり
            Assert.All(game.mapScene.mapDrawer.terrain.getClusterBuilder(0, 0).op_vlist[8, 5], vtx => Assert.Equal(3f, vtx.pos.y));
            // The map has a single physics collider, which is the well's.
            Assert.Single(game.mapScene.mapDrawer.mapObjectPhysics.colliders);
            Assert.Single(game.mapScene.mapDrawer.skyDrawer.skyModelList);
            Assert.True(game.mapScene.mapDrawer.envEffect.inited);

            // Saving to slot 0 and loading it back keeps the map and the cell where the hero
            // stopped (7,5).
            game.DoSave(0);
            var loaded = GameDataManager.Load(game.catalog, 0);
            Assert.Equal(game.mapScene.map.guId, loaded.currentMap);
            Assert.Equal(7, loaded.x);
            Assert.Equal(5, loaded.z);
        }

        [Fact]
        public void TheHerosSpriteFollowsHimAndPlaysItsWalkMotionWhileHeSteps()
        {
            string output;
            var game = PlayerStartTests.Play("Z\n", out output);
            var hero = game.mapScene.hero;
            var sprite = hero.mapSprite;
            // currentMotionName is private, so it is read by reflection; it stays "wait" while the
            // hero stands still after the game starts.
            var motion = typeof(MapSprite).GetField("currentMotionName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Equal("wait", motion.GetValue(sprite));

            // 一歩の間、マップ画面をゲームの繰り返しと同じ順に回す
            SharpKmy.Entry.setInput(new StringReader("Down\n"));
            var motions = new System.Collections.Generic.List<string>();
            while (SharpKmy.Entry.update())
            {
                Input.Update();
                game.mapScene.Update();
                game.mapScene.Draw();
                SharpKmy.Entry.endFrame();
                motions.Add((string)motion.GetValue(sprite));
                Assert.Equal(hero.pos.Z, sprite.getPosition().z, 3);
            }
            // The walk motion starts on the first frame and returns to wait after the step. The
            // sprite ends at the centre of cell 4,5, one cell below the start, at height 1.
            Assert.Equal("walk", motions[0]);
            Assert.Equal("wait", motions.Last());
            Assert.Equal(4.5f, sprite.getPosition().x, 3);
            Assert.Equal(1f, sprite.getPosition().y, 3);
            Assert.Equal(5.5f, sprite.getPosition().z, 3);
        }

        [Fact]
        public void TalkingToTheOldManRunsHisMessageWalkAndJump()
        {
            string output;
            // After the hero walks down two cells and talks, "Z" advances the message and "wait
            // 60" runs 60 more frames so the walk and the jump can finish.
            var game = PlayerStartTests.Play("Z\nDown\nDown\nZ\nZ\nwait 60\n", out output);

            var frames = Frames(output);
            int welcome = Array.FindIndex(frames, f => f.Contains("Welcome to Mellero!"));
            // The walk must print the Old Man at 6,6 on the ground before any frame shows him in
            // the air, and "Hop!" must come after the jump.
            int walked = Array.FindIndex(frames, f => f.Contains("Old Man 6,6") && !f.Contains("in the air"));
            int jumped = Array.FindIndex(frames, f => f.Contains("Old Man 6,6 (in the air)"));
            int hop = Array.FindIndex(frames, f => f.Contains("Hop!"));
            Assert.True(welcome > 0 && welcome < walked && walked < jumped && jumped < hop);
            var oldMan = game.mapScene.eventCharacters.First(c => c.name == "Old Man");
            // After the jump he lands back at height 1 and no move macros are left.
            Assert.Equal(1f, oldMan.pos.Y, 3);
            Assert.Empty(oldMan.moveMacros);
        }

        [Fact]
        public void TheLanternScriptRunsStartAndUpdateAndABrokenScriptShowsTheCompilerMessage()
        {
            string output;
            // Up, Up, Right takes the hero to 5,2, next to the lantern at 6,2. The lantern's
            // script must have lit it and printed its message in the last frame.
            PlayerStartTests.Play("Z\nUp\nUp\nRight\n", out output);
            Assert.Contains("Lantern (lit) 6,2", output);
            Assert.Contains("The lantern glows as you come near.", Frames(output).Last());

            // A Lantern.cs that does not compile is written into the copied game folder. The
            // output must name the file, and the lantern must never be lit.
            PlayerStartTests.Play("Z\n", out output, dir => File.WriteAllText(Path.Combine(dir, "Lantern.cs"), "namespace SGB { public class Lantern : Mellero.Engine.SgbObject { int x = ; } }"));
            Assert.Contains("Lantern.cs", output);
            Assert.DoesNotContain("Lantern (lit)", output);
        }

        [Fact]
        public void TheGuidePlaysTheKeyFrameCameraBeforeHisLastMessage()
        {
            string output;
            // "Left" moves the hero to 3,4; the following keys talk to the guide and "wait 100"
            // lets the camera animation finish.
            var game = PlayerStartTests.Play("Z\nLeft\nUp\nZ\nZ\nwait 100\n", out output);

            var frames = Frames(output);
            int before = Array.FindIndex(frames, f => f.Contains("Let me show you the village."));
            int after = Array.FindIndex(frames, f => f.Contains("That is Mellero."));
            Assert.True(before > 0 && after > before);
            // The animation has stopped, and the view matrix still holds its last key.
            Assert.False(game.mapScene.cameraManager.isPlayAnim);
            // 最後のキー: ヒーロー (3.5, 1, 4.5) から (0, 4, -8) 離れて、ヒーローを見る
            var p = SharpKmyMath.Matrix4.identity();
            var v = SharpKmyMath.Matrix4.identity();
            SharpKmyGfx.Render.getRenderL().getViewMatrix(ref p, ref v);
            // Inverting the view matrix gives the camera's world transform; its translation is the
            // eye. The last key puts the eye at the hero's cell centre (3.5, 1, 4.5) plus (0, 4,
            // -8), which is (3.5, 5, -3.5).
            var eye = SharpKmyMath.Matrix4.inverse(v).translation();
            Assert.Equal(3.5f, eye.x, 3);
            Assert.Equal(5f, eye.y, 3);
            Assert.Equal(-3.5f, eye.z, 3);
        }

        [Theory]
        [InlineData(false, 4f, 7f, 4f)]
        [InlineData(true, 4.75f, 7.5625f, 4.25f)]
        public void TheCameraMovesLinearlyOrAlongACatmullRomSplineBetweenKeyFrames(bool interpolate, float x, float y, float z)
        {
            var catalog = new Mellero.Common.Catalog();
            catalog.items.Add(new Mellero.Common.Rom.GameSettings());
            var camera = new Mellero.Common.Rom.Camera { guId = Guid.NewGuid() };
            foreach (var k in new[] { new[] { 0f, 0, 4, 8 }, new[] { 45f, 8, 10, 0 }, new[] { 90f, 0, 4, -8 } })
                camera.keyFrameList.Add(new Mellero.Common.Rom.Camera.KeyFrame { frame = k[0], position = new Microsoft.Xna.Framework.Vector3(k[1], k[2], k[3]), Interpolate = interpolate });
            catalog.items.Add(camera);

            var cm = new CameraManager(null);
            cm.setCameraFromGuid(catalog, camera.guId);
            cm.playAnimation();
            // An elapsed time of 22.5/60 s puts the animation at frame 22.5, halfway between the
            // first two keys, as the linear case shows.
            GameMain.setElapsedTime(22.5f / 60);
            SharpKmyMath.Matrix4 p, v;
            SharpKmyMath.Vector3 lookat;
            var hero = new SharpKmyMath.Vector3(1, 2, 3);
            cm.animationCameraMatrix(catalog, null, hero, new SharpKmyMath.Vector2(), 16f / 9, 1000, out p, out v, out lookat);

            var eye = SharpKmyMath.Matrix4.inverse(v).translation();
            // The key positions are offsets from the hero at (1,2,3), so the eye is the hero's
            // position plus the interpolated point. The camera looks at the hero's height, and the
            // animation is still playing because frame 22.5 is before the last key at 90.
            Assert.Equal(1 + x, eye.x, 2);
            Assert.Equal(2 + y, eye.y, 2);
            Assert.Equal(3 + z, eye.z, 2);
            Assert.Equal(2f, lookat.y, 3);
            Assert.True(cm.isPlayAnim);
        }

        [Fact]
        public void CollisionBitsBlockTheLevelsUnderTheTerrainAndUnderAMapObjectAcrossTheIntBoundary()
        {
            // Three cells with terrain heights 5, 6 and 1, and an object on the third cell with
            // height 11, under a maxHeight of 12.
            var map = new Mellero.Common.Rom.Map { Width = 3, Height = 1, maxHeight = 12 };
            map.terrainHeight.AddRange(new[] { 5, 6, 1 });
            map.mapObjects.Add(new Mellero.Common.Rom.Map.MapObjectRef { x = 2, z = 0, height = 11 });
            var bits = MapData.buildCollisionMap(map, null);

            // 一つの int に 6 段: 5 と 6 の段は別の int
            Assert.False(bits.CanMove(0, 0, 4));
            Assert.True(bits.CanMove(0, 0, 5));
            Assert.False(bits.CanMove(1, 0, 5));
            Assert.True(bits.CanMove(1, 0, 6));
            // In both cells checked, GetMapObjectHeight returns the highest blocked level: 5 under
            // terrain 6, and 11 for the object standing on terrain 1.
            Assert.Equal(5, bits.GetMapObjectHeight(1, 0));
            // 部品は地形の上から maxHeight まで: それより上の段は塞がない
            Assert.False(bits.CanMove(2, 0, 1));
            Assert.False(bits.CanMove(2, 0, 11));
            Assert.True(bits.CanMove(2, 0, 12));
            Assert.Equal(11, bits.GetMapObjectHeight(2, 0));
        }

        [Fact]
        public void TweenersEndExactlyOnTheirTargets()
        {
            // Each Update advances by 1/60 s. The loops below stop after 1000 updates, so a tween
            // that never finishes makes the asserts fail instead of hanging the test.
            GameMain.setElapsedTime(1f / 60);
            var chr = new MapCharacter(null, false);
            chr.setup(new SharpKmyPhysics.PhysicsBase(), 2, 3, 1);

            MapCharacterMoveMacro.addXZTweener(chr, 5.5f, 7.5f, null);
            for (int i = 0; i < 1000 && chr.moveMacros.Count > 0; i++)
                chr.Update();
            Assert.Empty(chr.moveMacros);
            Assert.Equal(5.5f, chr.pos.X, 2);
            Assert.Equal(7.5f, chr.pos.Z, 2);

            // A vertical move lasting 0.5 s from 1 to 3 with EaseOut must land exactly on 3.
            MapCharacterMoveMacro.addYTweener(chr, 0.5f, 1f, 3f, MapCharacterMoveMacro.UsingEasingFunction.EaseOut, false);
            for (int i = 0; i < 1000 && chr.moveMacros.Count > 0; i++)
                chr.Update();
            Assert.Equal(3f, chr.pos.Y, 3);
            // The rigid body is moved together with the character: its height, minus the
            // model-to-body offset, is also 3.
            Assert.Equal(3f, chr.getRigidbody().getWorldMatrix().translation().y - chr.collisionStatus.mdlToRbOffset.m31, 3);

            // 時間 0 の上下移動 (時間 0 のジャンプ) はその場で終わる
            MapCharacterMoveMacro.addYTweener(chr, 0f, 3f, 4f, MapCharacterMoveMacro.UsingEasingFunction.EaseOut, false);
            chr.Update();
            Assert.Empty(chr.moveMacros);
            Assert.Equal(4f, chr.pos.Y, 3);
        }
    }
}
