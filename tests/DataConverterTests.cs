/*
 * Checks DataConverter's upgrade of old data. The first test replaces the copied sample catalog
 * with an old-format one, plays it, and checks that the old Hero, Monster and Item entries come
 * back as Cast and NItem entries under the same Guids and that a new game uses them. The other
 * tests each call ConvertSmallCatalog again, because conversion changes the catalog it is given.
 * That helper builds a small catalog by hand (three maps, an event whose script switches to the
 * old third-person camera, and two layouts), points Catalog.sInstance at it and runs doConvert.
 * The tests then read back the map heights, the generated camera entries and the layouts.
 */
using System;
using System.IO;
using System.Linq;
using Mellero.Common;
using Mellero.Common.Rom;
using Mellero.Engine;
using Microsoft.Xna.Framework;
using Xunit;

namespace Mellero.Tests
{
    public class DataConverterTests
    {
        [Fact]
        public void AnOlderGameLoadsConvertedAndNewGameStarts()
        {
            string output;
            // game-old: 版が古く、旧形式のヒーロー・モンスター・アイテムを持つ見本
            var game = PlayerStartTests.Play("Z\nRight\nX\nZ\n", out output, gamePath =>
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game-old", Catalog.FILE_NAME), Path.Combine(gamePath, Catalog.FILE_NAME), true));

            var catalog = game.catalog;
            // A static that records the version of the catalog just loaded; 0 here shows the old
            // file was actually read before conversion.
            Assert.Equal(0, Catalog.sLoadRomVersion);
            // No entries of the old types remain after conversion; the same Guids now resolve to
            // Cast and NItem, as checked below.
            Assert.Empty(catalog.getFilteredItemList(typeof(Hero)));
            Assert.Empty(catalog.getFilteredItemList(typeof(Monster)));
            Assert.Empty(catalog.getFilteredItemList(typeof(Item)));
            var aren = catalog.getItemFromGuid<Cast>(new Guid("00000000-0000-0000-0000-000000000201"));
            Assert.Equal(3, aren.Level);
            Assert.Equal(120, aren.HP);
            Assert.True(catalog.getItemFromGuid<Cast>(new Guid("00000000-0000-0000-0000-000000000501")).enemy);
            var potion = catalog.getItemFromGuid<NItem>(new Guid("00000000-0000-0000-0000-000000000301"));
            Assert.True(potion.IsExpandable);
            Assert.Equal(50, potion.expendable.hitpoint);

            Assert.IsType<MapScene>(game.scene);
            // The party's first member holds the converted Cast object itself, so the new game was
            // built from the converted data.
            Assert.Same(aren, game.data.party.Players[0].rom);
            // "Z" starts the game at 4,4 and "Right" moves the hero to 5,4.
            Assert.Contains("Aren 5,4", output);
            Assert.Contains("Old Potion x3", output);
        }

        // 変換の決まり: 高さファクター、旧カメラから新カメラ、古いレイアウトはプリセットに戻る
        static Catalog ConvertSmallCatalog()
        {
            var catalog = new Catalog();
            var settings = new GameSettings();
            // Start and Half set their old height factors explicitly; Current keeps the default
            // factor, so its heights show what the conversion does to a map left at that default.
            var start = new Map { guId = Guid.NewGuid(), name = "Start", Width = 2, Height = 1 };
            start.mapHeightScaleFactor = 1;
            start.terrainHeight.AddRange(new[] { 1, 2 });
            var half = new Map { guId = Guid.NewGuid(), name = "Half", Width = 1, Height = 1 };
            half.mapHeightScaleFactor = 2;
            half.terrainHeight.Add(3);
            var current = new Map { guId = Guid.NewGuid(), name = "Current", Width = 1, Height = 1 };
            current.terrainHeight.Add(5);
            settings.startMap = start.guId;
            // 旧イベント: 三人称カメラに切り替えるコマンド (ずらし 0,1,0、角度 -30,10、画角 20、距離 12、0.5 秒)
            var ev = new Event { guId = Guid.NewGuid(), name = "Old" };
            // The map holds only a reference carrying the event's Guid; the event itself, with its
            // sheet and script, is a separate catalog item.
            start.events.Add(new Event { guId = ev.guId });
            var script = new Script { guId = Guid.NewGuid() };
            ev.sheetList.Add(new Event.Sheet { script = script.guId });
            var command = new Script.Command { type = Script.Command.FuncType.ChangeCameraMode };
            // The values follow the order in the comment above: first the mode, then the offset x,
            // y, z, two angles, field of view, distance and time in seconds.
            command.pushAttr(3);
            foreach (var value in new float[] { 0, 1, 0, -30, 10, 20, 12, 0.5f })
                command.pushAttr(value);
            script.commands.Add(command);
            // This item gives no version and should count as an older layout; the title item says
            // version 5 and is expected to be kept as it is.
            settings.menuSettings.items.Add(new MenuSettings.MenuItem { name = "custom" });
            settings.titleSettings.items.Add(new MenuSettings.MenuItem { name = "mine", version = 5 });
            catalog.items.AddRange(new RomItem[] { settings, start, half, current, ev, script });
            // doConvert runs against the shared static instance as well as the argument; the
            // disabled test parallelization keeps other tests from changing it in the meantime.
            Catalog.sInstance = catalog;
            DataConverter.doConvert(catalog);
            return catalog;
        }

        [Fact]
        public void MapHeightsBecomeQuarterStepsWithFactorFour()
        {
            var maps = ConvertSmallCatalog().getFilteredItemList(typeof(Map)).Cast<Map>().ToList();

            // Heights are scaled by 4 divided by the old factor: Start 1 and 2 with factor 1
            // become 4 and 8, Half 3 with factor 2 becomes 6, and Current, left at its default,
            // keeps 5. Maps come back in the order they were added.
            Assert.Equal(new[] { 4, 8 }, maps[0].terrainHeight);
            Assert.Equal(new[] { 6 }, maps[1].terrainHeight);
            Assert.Equal(new[] { 5 }, maps[2].terrainHeight);
            Assert.All(maps, m => Assert.Equal(4, m.mapHeightScaleFactor));
        }

        [Fact]
        public void TheOldThirdPersonCameraBecomesKeyFramesAroundTheTarget()
        {
            var catalog = ConvertSmallCatalog();

            // 既定の旧カメラ: 距離 22、40 度見下ろし、画角 10、目の高さ 0.6
            var map = Camera.findCamera(catalog, "", "cam_default");
            Assert.Equal(2, map.keyFrameList.Count);
            var key = map.keyFrameList[0];
            Assert.Equal(22 * Math.Sin(MathHelper.ToRadians(40)), key.position.Y, 3);
            Assert.Equal(22 * Math.Cos(MathHelper.ToRadians(40)), key.position.Z, 3);
            Assert.Equal(0, key.position.X, 3);
            Assert.Equal(10, key.others.X);
            Assert.Equal(0.6f, key.offset.Y);
            Assert.Equal(Camera.TargetType.None, key.targetType);

            var battleStart = Camera.findCamera(catalog, "BATTLE", Camera.NAME_BATTLE_START);
            var start = catalog.getGameSettings().battleCamera.start;
            Assert.Equal(Camera.CameraType.Battle, battleStart.cameraType);
            // The battle start camera is built from GameSettings.battleCamera: its first key frame
            // sits at the configured distance, and its last key frame falls on startTime.
            Assert.Equal(start.distance, battleStart.keyFrameList[0].position.Z, 3);
            Assert.Equal(0.5f, battleStart.keyFrameList[0].position.Y, 3);
            Assert.Equal(catalog.getGameSettings().battleCamera.startTime, battleStart.getLastKeyFrame().frame);

            // イベントのカメラコマンドはマップのカメラを再生するコマンドになり、最後のキーは 30 フレーム目に角度と距離の位置
            var script = catalog.getFilteredItemList(typeof(Script)).Cast<Script>().Single();
            // The single old camera command becomes more than one ChangeCameraByAction command;
            // the second one refers, by the Guid in its first attribute, to a camera generated for
            // the map named "Start".
            Assert.All(script.commands, c => Assert.Equal(Script.Command.FuncType.ChangeCameraByAction, c.type));
            var tracking = catalog.getItemFromGuid<Camera>(script.commands[1].attrList[0].GetGuid());
            Assert.Equal("Start", tracking.path);
            var last = tracking.getLastKeyFrame();
            // 0.5 seconds at 60 frames per second gives frame 30. The angles -30 and 10 with
            // distance 12 give Y = 12·sin 30 = 6 and X = 12·cos 30·sin 10 ≈ 1.80, and the field of
            // view 20 is kept in others.X.
            Assert.Equal(30, last.frame, 3);
            Assert.Equal(12 * Math.Sin(MathHelper.ToRadians(30)), last.position.Y, 3);
            Assert.Equal(12 * Math.Cos(MathHelper.ToRadians(30)) * Math.Sin(MathHelper.ToRadians(10)), last.position.X, 3);
            Assert.Equal(20, last.others.X);
        }

        [Fact]
        public void AnOlderLayoutIsResetToItsPreset()
        {
            var settings = ConvertSmallCatalog().getGameSettings();

            // The older main menu layout is replaced by the version 5 preset, with Item as its
            // first entry and Close Window as its last. The member window gets its preset "party"
            // and "reserve" items, and the current-version title layout is left as it was.
            var main = settings.menuSettings.items.Single();
            Assert.Equal(5, main.version);
            Assert.Equal(MenuSettings.MenuItem.ItemType.Main, main.itemType);
            Assert.Equal(MenuSettings.MenuItem.ItemType.Item, main.subItems[0].itemType);
            Assert.Equal(MenuSettings.MenuItem.ActionType.CloseWindow, main.subItems.Last().actionType);
            Assert.Equal(new[] { "party", "reserve" }, settings.memberWindowSettings.items.Select(x => x.name));
            Assert.Equal("mine", settings.titleSettings.items.Single().name);
        }
    }
}
