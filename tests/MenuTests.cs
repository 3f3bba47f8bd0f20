/*
 * These tests play the sample game with scripted input: Z starts the game, X opens the pause menu,
 * then each test's own keys follow. Some tests put an Action between steps to change party or
 * system data, some rewrite game.xml or the menu item XML before play, and some read private
 * fields by reflection. The checks cover the printed output, the party, the inventory, equipment,
 * save files and the current scene.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    // ポーズメニュー: New Game のあと X で開き、項目は
    // 0 Items, 1 Skills, 2 Equipment, 3 Party, 4 Bestiary, 5 World Map, 6 Save, 7 Settings, 8 Quit, 9 Pray, 10 Close
    public class MenuTests
    {
        static readonly Guid Potion = new Guid("00000000-0000-0000-0000-000000000301");
        static readonly Guid Armour = new Guid("00000000-0000-0000-0000-000000000303");
        static readonly Guid Monster = new Guid("00000000-0000-0000-0000-000000000501");

        /// <summary>
        /// The party is read through GameMain.instance, so prepare actions running inside a play
        /// see the game being played. After Play returns, this gives the game that ran last.
        /// </summary>
        static Party Party
        {
            get { return GameMain.instance.data.party; }
        }

        // New Game, 準備の操作, メニューを開く, それから keys (空白区切り)
        static GameMain Menu(Action prepare, string keys, out string output)
        {
            // A null prepare becomes a no-op, so the step layout stays the same. Empty entries are
            // dropped, so extra spaces add no steps. For example, Menu(null, "Z Right") yields
            // "Z", the no-op, "X", "Z", "Right".
            var steps = new object[] { "Z", prepare ?? (() => { }), "X" }.Concat(keys.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).ToArray();
            return PlayerStartTests.Play(new PlayerStartTests.ScriptedInput(steps), out output);
        }

        static string Down(int n)
        {
            return string.Join(" ", Enumerable.Repeat("Down", n));
        }

        [Fact]
        public void MenuOpensWithTheEntriesOfTheGameSettingsAndCloses()
        {
            string output;
            bool openAfterKey = false;
            // The Action step samples visibility between the two X presses, while the menu is
            // open.
            var game = PlayerStartTests.Play(new PlayerStartTests.ScriptedInput("Z", "X", (Action)(() => openAfterKey = GameMain.instance.mapScene.menuWindow.isVisible()), "X"), out output);

            Assert.True(openAfterKey);
            Assert.False(game.mapScene.menuWindow.isVisible());
            foreach (var entry in new[] { "Items", "Skills", "Equipment", "Party", "Bestiary", "World Map", "Save", "Settings", "Quit", "Pray", "Close" })
                Assert.Contains(entry, output);
            // Opening the menu has written the window parameter XML under the game path.
            Assert.True(File.Exists(Path.Combine(game.gamePath, WindowParameterXmlStorage.XmlFilePath)));
        }

        [Fact]
        public void TheMenuItemFileMakesPartyBestiaryAndWorldMapEntries()
        {
            PlayerStartTests.NewGame();   // the game folder becomes the current directory
            // The relative XmlPath lands in the game folder, so the three written entries replace
            // the menu's item list.
            File.WriteAllText(MenuItemCollectionCreatorWithXml.XmlPath, "<menuitems>" + string.Concat(new[] { "MEMBER", "DICTIONARY", "MAP" }.Select(type =>
                "<menuitem><position_x>0</position_x><position_y>0</position_y><width>160</width><height>40</height><type>" + type + "</type></menuitem>")) + "</menuitems>");

            var entries = new MenuItemCollectionCreatorWithXml().Create().MenuItemCollection.GetMenuItems(true);

            // The entries come back in file order, each mapped to its State.
            Assert.Equal(new[] { MenuControllerBase.State.MEMBER, MenuControllerBase.State.DICTIONARY, MenuControllerBase.State.MAP }, entries.Select(x => (MenuControllerBase.State)x.Select.State).ToArray());
        }

        [Fact]
        public void TheExplanationWindowOfTheMenuSettingsShowsWithTheMenu()
        {
            string output;
            Action<string> addExplanation = dir =>
            {
                var file = Path.Combine(dir, "game.xml");
                // The explanation item is inserted at the start of the menuSettings items. The
                // Replace only matches this exact newline and indentation; if it does not match,
                // the file is left unchanged.
                File.WriteAllText(file, File.ReadAllText(file).Replace("<menuSettings>\n        <items>",
                    "<menuSettings>\n        <items><item><itemType>LongExplanationWindow</itemType><text>Choose an entry</text></item>"));
            };
            var game = PlayerStartTests.Play("Z\nX\n", out output, addExplanation);

            Assert.Contains("Choose an entry", output);
        }

        [Fact]
        public void PotionHealsTheChosenMemberAndIsUsedUp()
        {
            string output;
            // Aren is set to 20 HP. Z picks Items, Z the potion and Z the first member, so a heal
            // of 50 gives 70.
            var game = Menu(() => Party.Players[0].hitpoint = 20, "Z Z Z", out output);

            Assert.Equal(70, Party.Players[0].hitpoint);
            Assert.Equal(2, Party.GetItemNum(Potion, false));
            Assert.Contains("Aren Lv3 HP 70/120", output);
        }

        [Fact]
        public void AnItemThatCallsACommonEventClosesTheMenuAndTheEventRuns()
        {
            string output;
            Action<string> bell = dir =>
            {
                var file = Path.Combine(dir, "game.xml");
                // The potion's hitpoint element is swapped for a commonExec pointing at event 901.
                // That Event is then appended at the end of the items, just before
                // layoutProperties.
                File.WriteAllText(file, File.ReadAllText(file)
                    .Replace("<hitpoint>50</hitpoint>", "<commonExec>00000000-0000-0000-0000-000000000901</commonExec>")
                    .Replace("  </items>\n  <layoutProperties>", "<Event><guId>00000000-0000-0000-0000-000000000901</guId><name>Bell</name><commands><cmd type=\"Message\" text=\"The bell rings.\" /></commands></Event></items>\n  <layoutProperties>"));
            };
            var game = PlayerStartTests.Play("Z\nX\nZ\nZ\nZ\n", out output, bell);

            Assert.False(game.mapScene.menuWindow.isVisible());
            Assert.Contains("The bell rings.", output);
            // The potion is used up even though it heals nothing, going from 3 to 2.
            Assert.Equal(2, Party.GetItemNum(Potion, false));
        }

        [Fact]
        public void ItemsAreRefusedOnAFullMemberAndWhenNotUsableInTheField()
        {
            string output;
            // 満タンの Lisa に薬、それから剣 (道具として使えない) を選ぶ
            var game = Menu(null, "Z Z Down Z X Down Z", out output);

            Assert.Equal(3, Party.GetItemNum(Potion, false));
            Assert.Equal(80, Party.Players[1].hitpoint);
            // Only the output after the last sword row is searched, so the prompt from the earlier
            // potion attempt does not count.
            Assert.DoesNotContain("Use it on whom?", output.Substring(output.LastIndexOf("Bronze Sword x1")));
        }

        [Fact]
        public void HealSkillCostsTheCasterMpAndHealsTheTarget()
        {
            string output;
            // Down and Z open Skills, Down and Z choose Lisa, the next Z picks the heal skill and
            // the last Z targets Aren.
            var game = Menu(() => Party.Players[0].hitpoint = 20, "Down Z Down Z Z Z", out output);

            var lisa = Party.Players[1];
            Assert.Equal(34, lisa.magicpoint);
            // The expected heal is 20 plus twice Lisa's magic, added to Aren's 20 HP and capped at
            // his maximum of 120.
            Assert.Equal(Math.Min(120, 20 + 20 + lisa.magic * 2), Party.Players[0].hitpoint);
        }

        [Fact]
        public void SkillIsRefusedWithoutEnoughMp()
        {
            string output;
            // With only 5 MP the skill is refused, so both values stay as the prepare step left
            // them.
            var game = Menu(() => { Party.Players[0].hitpoint = 20; Party.Players[1].magicpoint = 5; }, "Down Z Down Z Z Z", out output);

            Assert.Equal(5, Party.Players[1].magicpoint);
            Assert.Equal(20, Party.Players[0].hitpoint);
        }

        [Fact]
        public void ArmourFromTheInventoryIsEquippedAndTheInventoryFollows()
        {
            string output;
            // Down Down Z opens Equipment and Z picks Aren. Down Down Z picks the protector slot,
            // and Down Z picks the armour below (Remove).
            var game = Menu(null, "Down Down Z Z Down Down Z Down Z", out output);

            var aren = Party.Players[0];
            Assert.Equal(Armour, aren.equipments[(int)ItemType.PROTECTOR].guId);
            Assert.Equal(0, Party.GetItemNum(Armour, false));
            Assert.True(aren.defenseBase > 0);
            // LastIndexOf starts 6 characters before the end, so a separator at the very end is
            // skipped and the last full frame is searched.
            Assert.Contains("Leather Armour", output.Substring(output.LastIndexOf("----", output.Length - 6)));
        }

        [Fact]
        public void AFixedSlotIsRefused()
        {
            string output;
            // Marking the protector slot as fixed makes the same key sequence leave the slot empty
            // and the armour in the inventory.
            var game = Menu(() => Party.Players[0].rom.fixEquipments.Add((int)ItemType.PROTECTOR), "Down Down Z Z Down Down Z Down Z", out output);

            Assert.Null(Party.Players[0].equipments[(int)ItemType.PROTECTOR]);
            Assert.Equal(1, Party.GetItemNum(Armour, false));
        }

        [Fact]
        public void SaveWritesAnEmptySlotAtOnceAndAsksBeforeOverwriting()
        {
            string output;
            // Down(6) reaches Save. Z opens it and Z picks slot 0, which is empty, so it is
            // written without a prompt.
            var game = Menu(null, Down(6) + " Z Z", out output);
            var path = GameDataManager.GetSavePath(0);
            Assert.True(File.Exists(path));
            Assert.Equal(500, GameDataManager.Load(game.catalog, 0).party.money);

            // 使用済みの枠: いいえなら書かない、はいなら上書き
            game = PlayerStartTests.Play(new PlayerStartTests.ScriptedInput("Z", (Action)(() => Party.money = 77), "X", "Down", "Down", "Down", "Down", "Down", "Down", "Z", "Z", "Down", "Z", "Z", "Z"), out output);
            Assert.Contains("Overwrite this save?", output);
            // Loading 77 from the slot shows the overwrite happened.
            Assert.Equal(77, GameDataManager.Load(game.catalog, 0).party.money);
        }

        [Fact]
        public void TheCursorSkipsSaveWhenSavingIsNotAvailable()
        {
            string output;
            // With saving off, the cursor skips Save, so Down(6) lands on Settings. Z then opens
            // Settings, which prints "Message speed".
            var game = Menu(() => GameMain.instance.data.system.saveAvailable = false, Down(6) + " Z", out output);

            Assert.False(File.Exists(GameDataManager.GetSavePath(0)));
            Assert.Contains("Message speed", output);
        }

        [Fact]
        public void SettingsLandInTheSystemData()
        {
            string output;
            // BGM を1つ下げ、SE を1つ下げてキャンセルで閉じる
            var game = Menu(null, Down(7) + " Z Left Down Left X", out output);

            Assert.Equal(SystemData.DEFAULT_VOLUME - 1, game.data.system.bgmVolume);
            Assert.Equal(SystemData.DEFAULT_VOLUME - 1, game.data.system.seVolume);
        }

        [Fact]
        public void QuitReturnsToTheTitleOnYesAndStaysOnNo()
        {
            string output;
            // Z on the Quit prompt's first choice keeps the map scene. Up then Z picks the other
            // choice, which goes to the title.
            var game = Menu(null, Down(8) + " Z Z", out output);
            Assert.IsType<MapScene>(game.scene);

            game = Menu(null, Down(8) + " Z Up Z", out output);
            Assert.IsType<TitleScene>(game.scene);
        }

        [Fact]
        public void PartyAndReserveMembersSwap()
        {
            string output;
            // Z opens Party, the next Z picks Aren and the last Z swaps him with the first
            // reserve, Mira.
            var game = Menu(null, Down(3) + " Z Z Z", out output);

            Assert.Equal("Mira", Party.Players[0].rom.name);
            Assert.Equal("Aren", Party.Reserves[0].rom.name);
        }

        [Fact]
        public void APoisonedMemberDoesNotHideTheRowsOfThePartyWindow()
        {
            var poison = new Guid("00000000-0000-0000-0000-000000000601");
            string output;
            // Down(3) Z opens the Party window with Aren poisoned. Borg still appearing shows the
            // rows below him are drawn.
            Menu(() => Party.Players[0].conditionInfoDic[poison] = new Common.GameData.Hero.ConditionInfo { condition = poison }, Down(3) + " Z", out output);

            Assert.Contains("Ailments: Poison", output);
            Assert.Contains("Borg", output);
        }

        [Fact]
        public void BestiaryListsTheMonstersMet()
        {
            string output;
            // The monster added to Casts counts as met, so its catalog name is printed.
            var game = Menu(() => Party.Casts.Add(Monster), Down(4) + " Z", out output);

            Assert.Contains(game.catalog.getItemFromGuid(Monster).name, output);
        }

        [Fact]
        public void WorldMapShowsWhereTheHeroIs()
        {
            string output;
            var game = Menu(null, Down(5) + " Z", out output);

            // The private states array is indexed by State.MAP to reach the map state and its map
            // window.
            var states = (MenuControllerState[])typeof(ModernMenuController).GetField("states", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.mapScene.menuWindow);
            var mapWindow = (MapWindow)typeof(StateMap).GetField("mapWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(states[(int)MenuControllerBase.State.MAP]);
            Assert.Equal(CommonWindow.WindowState.SHOW_WINDOW, mapWindow.windowState);
            // The hero's marker sits at the start tile's X plus 0.5, which is the middle of the
            // tile.
            Assert.Equal(game.catalog.getGameSettings().startX + 0.5f, (float)typeof(MapWindow).GetField("playerPositionX", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(mapWindow));
        }

        [Fact]
        public void PrayEntrySetsTheVariableAndClosesTheMenu()
        {
            string output;
            // Down(9) reaches Pray. Choosing it sets the variable to 7 and closes the menu.
            var game = Menu(null, Down(9) + " Z", out output);

            Assert.Equal(7, game.data.system.variables.Single(v => v.guId == new Guid("00000000-0000-0000-0000-000000000701")).value);
            Assert.False(game.mapScene.menuWindow.isVisible());
        }

        [Fact]
        public void FormulasFollowOperatorPrecedenceFunctionsAndTheHeroesStats()
        {
            string output;
            // Only the game is started here; EvalFormula is called directly, with Lisa as a and
            // Aren as b.
            var game = PlayerStartTests.Play("Z\n", out output);
            var menu = game.mapScene.menuWindow;
            var aren = Party.Players[0];
            var lisa = Party.Players[1];

            // Multiplication binds first: 2 + 12 = 14, while the brackets in the next line give 5
            // * 4 = 20.
            Assert.Equal(14f, menu.EvalFormula("2 + 3 * 4", lisa, aren, Guid.Empty));
            Assert.Equal(20f, menu.EvalFormula("(2 + 3) * 4", lisa, aren, Guid.Empty));
            Assert.Equal(lisa.magic * 2 + aren.maxHitpoint - 1f, menu.EvalFormula("a.mgc * 2 + b.mhp - 1", lisa, aren, Guid.Empty));
            Assert.Equal(5f, menu.EvalFormula("max(2, 5)", lisa, aren, Guid.Empty));
            Assert.Equal(-3f, menu.EvalFormula("-3", lisa, aren, Guid.Empty));
            for (int i = 0; i < 20; i++)
            {
                // Twenty draws all fall within 3 to 6, bounds included.
                var r = menu.EvalFormula("rand(3, 6)", lisa, aren, Guid.Empty);
                Assert.InRange(r, 3f, 6f);
            }
        }

        [Fact]
        public void TakingOffEquipmentIntoAFullInventoryIsRefused()
        {
            string output;
            Action fill = () =>
            {
                // The inventory loses a sword, then gets junk stacks until checkInventoryEmptyNum
                // reports no free place.
                Party.AddItem(new Guid("00000000-0000-0000-0000-000000000302"), -1);
                while (Party.checkInventoryEmptyNum() > 0)
                    Party.Items.Add(new Party.ItemStack(new NItem { guId = Guid.NewGuid(), name = "junk" }, 1));
            };
            // Aren の武器欄で「外す」を選ぶ
            var game = Menu(fill, "Down Down Z Z Z Z", out output);

            Assert.Equal("Bronze Sword", Party.Players[0].equipments[0].name);
            Assert.Contains("The inventory is full.", output);
        }

        [Fact]
        public void ListsPageWithLeftAndRight()
        {
            string output;
            Action fill = () =>
            {
                for (int i = 0; i < 10; i++)
                    Party.Items.Add(new Party.ItemStack(new NItem { guId = Guid.NewGuid(), name = "gem" + i }, 1));
            };
            // Z opens Items and Right turns to the next page.
            var game = Menu(fill, "Z Right", out output);

            // The last frame shows gem5 but not the potion row, so Right has replaced the first
            // page.
            var lastFrame = output.Substring(output.LastIndexOf("----", output.Length - 6));
            Assert.Contains("gem5", lastFrame);
            Assert.DoesNotContain("Potion x3", lastFrame);
        }
    }
}
