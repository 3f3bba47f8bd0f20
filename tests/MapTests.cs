using System;
using System.IO;
using System.Linq;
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
            Assert.Equal(3, game.mapScene.mapEngine.getStandHeight(8, 5));

            game.DoSave(0);
            var loaded = GameDataManager.Load(game.catalog, 0);
            Assert.Equal(game.mapScene.map.guId, loaded.currentMap);
            Assert.Equal(7, loaded.x);
            Assert.Equal(5, loaded.z);
        }

        [Fact]
        public void TalkingToTheOldManRunsHisMessageWalkAndJump()
        {
            string output;
            var game = PlayerStartTests.Play("Z\nDown\nDown\nZ\nZ\nwait 60\n", out output);

            var frames = Frames(output);
            int welcome = Array.FindIndex(frames, f => f.Contains("Welcome to Mellero!"));
            int walked = Array.FindIndex(frames, f => f.Contains("Old Man 6,6") && !f.Contains("in the air"));
            int jumped = Array.FindIndex(frames, f => f.Contains("Old Man 6,6 (in the air)"));
            int hop = Array.FindIndex(frames, f => f.Contains("Hop!"));
            Assert.True(welcome > 0 && welcome < walked && walked < jumped && jumped < hop);
            var oldMan = game.mapScene.eventCharacters.First(c => c.name == "Old Man");
            Assert.Equal(1f, oldMan.pos.Y, 3);
            Assert.Empty(oldMan.moveMacros);
        }

        [Fact]
        public void TheLanternScriptRunsStartAndUpdateAndABrokenScriptShowsTheCompilerMessage()
        {
            string output;
            PlayerStartTests.Play("Z\nUp\nUp\nRight\n", out output);
            Assert.Contains("Lantern (lit) 6,2", output);
            Assert.Contains("The lantern glows as you come near.", Frames(output).Last());

            PlayerStartTests.Play("Z\n", out output, dir => File.WriteAllText(Path.Combine(dir, "Lantern.cs"), "namespace SGB { public class Lantern : Mellero.Engine.SgbObject { int x = ; } }"));
            Assert.Contains("Lantern.cs", output);
            Assert.DoesNotContain("Lantern (lit)", output);
        }

        [Fact]
        public void CollisionBitsBlockTheLevelsUnderTheTerrainAndUnderAMapObjectAcrossTheIntBoundary()
        {
            var map = new Mellero.Common.Rom.Map { Width = 3, Height = 1, maxHeight = 12 };
            map.terrainHeight.AddRange(new[] { 5, 6, 1 });
            map.mapObjects.Add(new Mellero.Common.Rom.Map.MapObjectRef { x = 2, z = 0, height = 11 });
            var bits = MapData.buildCollisionMap(map, null);

            // 一つの int に 6 段: 5 と 6 の段は別の int
            Assert.False(bits.CanMove(0, 0, 4));
            Assert.True(bits.CanMove(0, 0, 5));
            Assert.False(bits.CanMove(1, 0, 5));
            Assert.True(bits.CanMove(1, 0, 6));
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
            GameMain.setElapsedTime(1f / 60);
            var chr = new MapCharacter(null, false);
            chr.setup(new SharpKmyPhysics.PhysicsBase(), 2, 3, 1);

            MapCharacterMoveMacro.addXZTweener(chr, 5.5f, 7.5f, null);
            for (int i = 0; i < 1000 && chr.moveMacros.Count > 0; i++)
                chr.Update();
            Assert.Empty(chr.moveMacros);
            Assert.Equal(5.5f, chr.pos.X, 2);
            Assert.Equal(7.5f, chr.pos.Z, 2);

            MapCharacterMoveMacro.addYTweener(chr, 0.5f, 1f, 3f, MapCharacterMoveMacro.UsingEasingFunction.EaseOut, false);
            for (int i = 0; i < 1000 && chr.moveMacros.Count > 0; i++)
                chr.Update();
            Assert.Equal(3f, chr.pos.Y, 3);
            Assert.Equal(3f, chr.getRigidbody().getWorldMatrix().translation().y - chr.collisionStatus.mdlToRbOffset.m31, 3);
        }
    }
}
