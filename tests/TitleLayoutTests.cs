/*
 * Drives the title screen by scripted key input through PlayerStartTests.Play, checking the
 * Continue save list, loading a slot, and the Option screen's sliders and choices. Each key string
 * is newline-separated key names read in order. PlayWithSaves writes saves into the game copy
 * before it runs. Their HP and BGM values differ from a new game's, so the tests can tell loaded
 * data from defaults. The tests check both the printed screens and the resulting game state.
 */
using System;
using System.IO;
using Mellero.Common;
using Mellero.Common.Rom;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class TitleLayoutTests
    {
        // 見本のゲームを写し、slots の番号にセーブを作ってから keys で走らせる（セーブは 2 番目のマップ、先頭の HP 77、BGM 40）
        static GameMain PlayWithSaves(string keys, out string output, params int[] slots)
        {
            return PlayerStartTests.Play(keys, out output, gamePath =>
            {
                var catalog = Catalog.load(gamePath);
                // The save directory is pointed into the game copy before saving, so Continue
                // finds these saves; with no slots given it stays empty and Continue is greyed.
                GameDataManager.sSaveDir = Path.Combine(gamePath, "save");
                foreach (var slot in slots)
                {
                    var data = GameDataManager.CreateNew(catalog);
                    data.currentMap = new Guid("00000000-0000-0000-0000-000000000102");
                    data.party.Players[0].hitpoint = 77;
                    data.system.bgmVolume = 40;
                    GameDataManager.Save(data, slot);
                }
            });
        }

        [Fact]
        public void ContinueListsTheSavesAndLoadsTheChosenSlot()
        {
            string output;
            // Down selects Continue, Z opens the list, and Down then Z pick and load the slot-1
            // save; its label, map, leader and HP must appear in the output.
            var game = PlayWithSaves("Down\nZ\nDown\nZ\n", out output, 1);

            Assert.Contains("Save 1", output);
            Assert.Contains("Forest Path", output);
            Assert.Contains("Aren", output);
            Assert.Contains("HP 77/120", output);
            Assert.IsType<MapScene>(game.scene);
            Assert.Equal("Forest Path", game.mapScene.map.name);
            Assert.Equal(77, game.data.party.Players[0].hitpoint);
            // BGM 40 is not the default, so this shows system settings were restored from the
            // save.
            Assert.Equal(40, game.data.system.bgmVolume);
        }

        [Fact]
        public void ATitleSaveListWithThePartyImageTagOpensAndLoads()
        {
            string output;
            var game = PlayerStartTests.Play("Down\nZ\nZ\n", out output, gamePath =>
            {
                var xml = Path.Combine(gamePath, "game.xml");
                // The save list's \savemap text is swapped for \savepartyimage, so the list draws
                // party images; the save in slot 0 is chosen without moving the cursor.
                File.WriteAllText(xml, File.ReadAllText(xml).Replace(@"<text>\savemap</text>", @"<text>\savepartyimage</text>"));
                GameDataManager.sSaveDir = Path.Combine(gamePath, "save");
                GameDataManager.Save(GameDataManager.CreateNew(Catalog.load(gamePath)), 0);
            });

            Assert.IsType<MapScene>(game.scene);
        }

        [Fact]
        public void OptionChangesTheVolumeAndNewGameKeepsIt()
        {
            // Continue is greyed without saves: Down goes to Option
            string output;
            // Two Lefts lower BGM to 98, X leaves Option, and Up then Z start a new game. SE
            // staying at its default shows only the chosen slider moved.
            var game = PlayWithSaves("Down\nZ\nLeft\nLeft\nX\nUp\nZ\n", out output);

            Assert.Contains("98", output);
            Assert.IsType<MapScene>(game.scene);
            Assert.Equal(98, game.data.system.bgmVolume);
            Assert.Equal(Common.GameData.SystemData.DEFAULT_VOLUME, game.data.system.seVolume);
        }

        [Fact]
        public void SettingsChangedAtTheTitleOverrideTheLoadedOnes()
        {
            string output;
            // With a save, Continue is enabled, so two Downs reach Option. Message speed is
            // changed there before the slot-1 save is loaded. The default BGM and SLOW speed
            // afterwards show title settings win over the saved 40.
            var game = PlayWithSaves("Down\nDown\nZ\nDown\nDown\nRight\nX\nUp\nZ\nDown\nZ\n", out output, 1);

            Assert.Equal("Forest Path", game.mapScene.map.name);
            Assert.Equal(Common.GameData.SystemData.DEFAULT_VOLUME, game.data.system.bgmVolume);
            Assert.Equal(Common.GameData.SystemData.MessageSpeed.SLOW, game.data.system.messageSpeed);
        }

        [Fact]
        public void TheSaveListPagesOnAndWrapsWithinThePage()
        {
            string output;
            // Right turns the list to the page showing Save 5; Up wraps within that page to the
            // slot-7 save, which loads.
            var game = PlayWithSaves("Down\nZ\nRight\nUp\nZ\n", out output, 7);

            Assert.Contains("Save 5", output);
            Assert.Equal("Forest Path", game.mapScene.map.name);
        }

        [Fact]
        public void SlidersAndSpinsStopAtTheirLimitsAndRestoreDefaults()
        {
            string output;
            var game = PlayWithSaves("Down\nZ\nRight\nDown\nDown\nRight\nRight\nDown\nLeft\nX\nUp\nZ\n", out output);

            Assert.Equal(100, game.data.system.bgmVolume);
            Assert.Equal(Common.GameData.SystemData.MessageSpeed.SLOW, game.data.system.messageSpeed);
            Assert.Equal(Common.GameData.SystemData.CursorPosition.KEEP, game.data.system.cursorPosition);

            // Lefts move BGM and message speed off their values, then Z on the entry two rows
            // further down restores both defaults before X leaves.
            game = PlayWithSaves("Down\nZ\nLeft\nDown\nDown\nLeft\nDown\nDown\nZ\nX\n", out output);

            Assert.Equal(Common.GameData.SystemData.DEFAULT_VOLUME, game.data.system.bgmVolume);
            Assert.Equal(Common.GameData.SystemData.MessageSpeed.NORMAL, game.data.system.messageSpeed);
        }
    }
}
