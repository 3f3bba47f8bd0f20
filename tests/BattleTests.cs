/*
 * Checks battles in the sample game in two ways. The first test plays the game through
 * PlayerStartTests.ScriptedInput, whose Action steps run when the next key line is read, so they
 * can look at the live MapScene in the middle of the battle; what they see is kept in locals and
 * asserted after the run. The printed frames are then searched for the order of the battle
 * messages. The other tests bypass the map: DrawInBattle builds a BattleSequenceManager by hand,
 * puts it in a bare MapScene and compares the text that TextTagTests.DrawPanels draws.
 */
using System;
using System.IO;
using System.Linq;
using Mellero.Common.Rom;
using Mellero.Engine;
using Xunit;

namespace Mellero.Tests
{
    public class BattleTests
    {
        /// <summary>
        /// Fixed Guids from the sample game's catalog: the Potion the slime drops, the Green Slime
        /// cast (looked up as a Cast and expected in party.Casts), and the effect expected as the
        /// hero's attack effect.
        /// </summary>
        static readonly Guid Potion = new Guid("00000000-0000-0000-0000-000000000301");
        static readonly Guid Slime = new Guid("00000000-0000-0000-0000-000000000501");
        static readonly Guid Slash = new Guid("00000000-0000-0000-0000-000000000714");

        [Fact]
        public void TheSlimeEventStartsABattleWhoseLayoutShowsItAndAttackWinsTheResult()
        {
            string output;
            MapScene scene = null;
            // Starts true so that Assert.False(menuOpened) fails if the mid-battle Action never
            // ran; expBefore and particle stay null in that case and also make the later checks
            // fail.
            bool menuOpened = true;
            int[] expBefore = null;
            SharpKmyGfx.ParticleInstance particle = null;
            // 主人公の右上 (5,3) のスライムに話しかけ、メニューと歩く入力が効かないのを確かめてから攻撃し、結果を閉じる
            var game = PlayerStartTests.Play(new PlayerStartTests.ScriptedInput(
                "Z", "Up", "Right", "Z", "X", "Left", "Down", "Up",
                (Action)(() =>
                {
                    scene = GameMain.instance.mapScene;
                    menuOpened = scene.menuWindow.isVisible();
                    expBefore = GameMain.instance.data.party.Players.Select(p => p.exp).ToArray();
                    Assert.True(scene.isBattle);
                    Assert.True(scene.cameraManager.isWaitCameraPlaying);
                    // The hero starts at 4,4, so "Up" gives 4,3. "Right" is blocked by the slime
                    // at 5,3 and only turns him to face it. The later "Left", "Down" and "Up" must
                    // leave him at 4,3, which shows that walking input is ignored during the
                    // battle.
                    Assert.Equal("Aren 4,3", scene.hero.name + " " + scene.hero.cellX + "," + scene.hero.cellZ);
                    Assert.Equal(new[] { "Aren", "Lisa", "Borg" }, scene.battleMembers.Select(c => c.battleStatus.Name));
                    Assert.Equal(Slash, scene.hero.battleStatus.AttackEffect);
                }),
                "Z",
                (Action)(() => particle = ((BattleViewer3D)scene.battleSequenceManager.battleViewer).effect.chrs[0]),
                "Z"), out output);

            // "----" separates the printed frames; "\r" is stripped first so the "\n"-based
            // substrings below also match on Windows line endings.
            var frames = output.Replace("\r", "").Split(new[] { "----" }, StringSplitOptions.None);
            int start = Array.FindIndex(frames, f => f.Contains("Green Slime appears!"));
            int attack = Array.FindIndex(frames, f => f.Contains("Aren attacks!"));
            int result = Array.FindIndex(frames, f => f.Contains("Green Slime is defeated!"));
            // Requiring start > 0 also rules out -1 (a message that was never printed), so the
            // three messages must appear in this order in separate frames.
            Assert.True(start > 0 && start < attack && attack < result);
            // The first battle frame shows the command list, every party member's HP and the
            // slime's full HP.
            foreach (var text in new[] { "\nAttack\nEscape\n", "\nAren\nHP 120/120\nLisa\nHP 80/80\nBorg\nHP 150/150\n", "\nGreen Slime\nHP 40/40\n" })
                Assert.Contains(text, frames[start]);
            // The result frame shows the slime at 0 HP and the reward line, and no longer shows
            // the command list; the attack frame must not show the rewards yet.
            Assert.Contains("\nGreen Slime\nHP 0/40\n", frames[result]);
            Assert.Contains("\nEXP 8  12 G\nPotion x1\n", frames[result]);
            Assert.DoesNotContain("Attack", frames[result]);
            Assert.DoesNotContain("EXP", frames[attack]);
            // The last non-blank frame comes after the result is closed. The map still lists its
            // event character as "Slime 5,3", so that text is removed before checking that no
            // battle text naming the Green Slime remains.
            Assert.DoesNotContain("Green Slime", frames.Last(f => f.Trim().Length > 0).Replace("Slime 5,3", ""));
            Assert.False(menuOpened);

            // 効果は剣のエフェクトがスライムの位置に出た
            Assert.True(particle.visible);
            // The sword effect is placed at the centre of the slime's cell (5,3): 5 + 0.5 on x and
            // 3 + 0.5 on z.
            var at = particle.l2w.translation();
            Assert.Equal(5.5f, at.x, 3);
            Assert.Equal(3.5f, at.z, 3);

            // 戦闘は終わり、パーティが結果を受け取った
            Assert.False(game.mapScene.isBattle);
            // Ending the battle clears the manager and stops the wait camera, not just the
            // isBattle flag.
            Assert.Null(game.mapScene.battleSequenceManager);
            Assert.False(game.mapScene.cameraManager.isWaitCameraPlaying);
            var party = game.data.party;
            // Each member gains exactly the 8 EXP shown on the result line, which is the slime's
            // battleStatus.Exp checked below.
            Assert.Equal(expBefore.Select(e => e + 8), party.Players.Select(p => p.exp));
            Assert.Equal(512, party.GetMoney());
            // The party's potion count after the Potion x1 drop has been added.
            Assert.Equal(4, party.GetItemNum(Potion, false));
            // The defeated monster's Guid is added to party.Casts, the list that LayoutMenuTests
            // fills by hand to make the Green Slime appear in a menu.
            Assert.Contains(Slime, party.Casts);
            var slime = game.mapScene.eventCharacters.First(c => c.name == "Slime");
            Assert.Equal(8, slime.battleStatus.Exp);
            Assert.Equal(12, slime.battleStatus.Money);
        }

        // 見本のゲームを新しく始め、戦闘中 (スライム1匹、パーティ3人) として RenderContainer の中のパネルを1フレーム描く
        static string DrawInBattle(int containerIndex, Action<BattleSequenceManager> change, params MenuSettings.MenuItem[] panels)
        {
            // The party members and the one enemy are filled in directly from the new game's data
            // and the catalog, with no map event or battle start. change can then alter them, for
            // example by setting HP to 0, before anything is drawn.
            var game = PlayerStartTests.NewGame();
            var battle = new BattleSequenceManager(game, game.catalog);
            foreach (var hero in game.data.party.Players)
                battle.playerData.Add(new BattlePlayerData { player = hero, Name = hero.rom.name, HitPoint = hero.hitpoint, MaxHitPointBase = hero.maxHitpoint });
            var slime = game.catalog.getItemFromGuid<Cast>(Slime);
            battle.enemyData.Add(new BattleEnemyData { monster = slime, Name = slime.name, HitPoint = slime.HP, MaxHitPointBase = slime.HP });
            change(battle);
            // A fresh MapScene holding only the battle manager and isBattle = true replaces the
            // game's scene, so the battle tags read this manager's data.
            game.mapScene = new MapScene { battleSequenceManager = battle, isBattle = true };
            return TextTagTests.DrawPanels(game, containerIndex, panels);
        }

        static MenuSettings.MenuItem Bar(string variable)
        {
            // A slider panel bound to a tag expression; as the expected output at the end shows,
            // each bar is printed as its current value on its own line.
            return new MenuSettings.MenuItem { layoutObjectType = MenuSettings.MenuItem.LayoutObjectType.SliderPanel, sliderVariable = variable, size = new Microsoft.Xna.Framework.Vector2(200, 20) };
        }

        [Fact]
        public void EnemyTagsPastTheLastEnemyShowNoValue()
        {
            // The enemystatus indices used here resolve as 0 to level, 1 to max HP and 2 to HP,
            // giving "HP 40/40 Lv 2" for the slime.
            Assert.Equal("[Green Slime] HP 40/40 Lv 2\n----\n", DrawInBattle(0, b => { }, TextTagTests.Panel(@"[\enemyname] HP \enemystatus[2]/\enemystatus[1] Lv \enemystatus[0]")));
            // Container index 1 points past the single enemy, so every enemy tag draws as an empty
            // string while the literal text around it is kept.
            Assert.Equal("[] HP / Lv \n----\n", DrawInBattle(1, b => { }, TextTagTests.Panel(@"[\enemyname] HP \enemystatus[2]/\enemystatus[1] Lv \enemystatus[0]")));
        }

        [Fact]
        public void BarsOfMembersAndEnemiesAtZeroHitPointsAreEmpty()
        {
            var output = DrawInBattle(0, b => { b.enemyData[0].HitPoint = 0; b.playerData[1].HitPoint = 0; }, Bar(@"\partyhp[0]"), Bar(@"\partyhp[1]"), Bar(@"\enemyhp[0]"));

            // Aren keeps his 120 HP; Lisa (party index 1) and the slime were set to 0 by change,
            // so their bars give 0.
            Assert.Equal("120\n0\n0\n----\n", output);
        }
    }
}
