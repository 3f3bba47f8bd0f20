using System;
using System.Collections.Generic;
using System.IO;
using Mellero.Engine;
using Xunit;

// the engine keeps its input, settings and device stand-ins in static state
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Mellero.Tests
{
    public class PlayerStartTests
    {
        // 見本のゲームを一時フォルダに写し、標準入力の代わりに keys を与えて最後まで走らせる
        internal static GameMain Play(string keys, out string output, Action<string> prepare = null)
        {
            return Play(new StringReader(keys), out output, prepare);
        }

        // 標準入力の代わり: 文字列はキーの行、Action はその時点でテストが行う操作
        internal class ScriptedInput : TextReader
        {
            readonly Queue<object> steps;

            internal ScriptedInput(params object[] steps)
            {
                this.steps = new Queue<object>(steps);
            }

            public override string ReadLine()
            {
                while (steps.Count > 0 && steps.Peek() is Action)
                    ((Action)steps.Dequeue())();
                return steps.Count > 0 ? (string)steps.Dequeue() : null;
            }
        }

        // 見本のゲームを一時フォルダに写す
        internal static string CopyGame()
        {
            var gamePath = Path.Combine(Path.GetTempPath(), "mellero-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(gamePath);
            foreach (var file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "game")))
                File.Copy(file, Path.Combine(gamePath, Path.GetFileName(file)));
            return gamePath;
        }

        // 写した見本のゲームを新しく始めた GameMain (フレームは回さない)
        internal static GameMain NewGame()
        {
            var game = new GameMain(CopyGame());
            game.StartNewGame();
            return game;
        }

        internal static GameMain Play(TextReader keys, out string output, Action<string> prepare = null)
        {
            var gamePath = CopyGame();
            prepare?.Invoke(gamePath);
            var writer = new StringWriter();
            SharpKmy.Entry.setInput(keys);
            SharpKmy.Entry.setOutput(writer);
            Assert.Equal(0, Mellero.Player.Program.Main(new[] { gamePath }));
            output = writer.ToString();
            return GameMain.instance;
        }

        [Fact]
        public void StartLoadsTheGameShowsTheTitleAndNewGameOpensTheFirstMap()
        {
            string output;
            var game = Play("Z\n", out output);

            Assert.Equal("Mellero Sample Quest", game.catalog.getGameSettings().name);
            Assert.Contains("Mellero Sample Quest", output);
            Assert.True(game.frameCount > 1);
            Assert.IsType<MapScene>(game.scene);
            Assert.Equal("Village of Mellero", game.mapScene.map.name);
            Assert.Contains("Village of Mellero", output);
            Assert.Equal(3, game.data.party.Players.Count);
            Assert.True(game.data.system.playTime > 0);
        }

        [Fact]
        public void KeysOutsideTheBindingsDoNothing()
        {
            string output;
            var game = Play("Q\nUp\n", out output);

            Assert.IsType<TitleScene>(game.scene);
        }

        [Fact]
        public void TheFrameLoopAppliesTheGameSpeedInDebugBuilds()
        {
            string output;
            float elapsed = 0;
            Action doubleSpeed = () =>
            {
                var changer = typeof(GameMain).GetField("gameSpeedChanger", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(GameMain.instance);
                changer?.GetType().GetMethod("ChangeGameSpeed").Invoke(changer, new object[] { 2f });
            };
            Play(new ScriptedInput("Z", doubleSpeed, "wait 1", (Action)(() => elapsed = GameMain.getElapsedTime())), out output);

#if DEBUG
            Assert.Equal(2f / 60f, elapsed, 5);
#else
            Assert.Equal(1f / 60f, elapsed, 5);
#endif
        }
    }
}
