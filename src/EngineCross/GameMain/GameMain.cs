/*
 * Owns the game loop and the objects shared by all scenes. The constructor fixes the working
 * folder, loads the catalog and converts it if needed, and sets up the save and input paths. Run
 * then drives frames until SharpKmy.Entry.update returns false. Scene switches requested during a
 * frame are queued in reservedScene and carried out at the start of the next frame, before Update
 * and Draw. The constructor also sets the static instance, and the static elapsed time is
 * refreshed every frame.
 */
using System.IO;
using Mellero.Common;
using Mellero.Common.GameData;

namespace Mellero.Engine
{
    public class GameMain
    {
        public enum Scenes
        {
            TITLE,
            MAP,
        }

        internal class SoundEffects
        {
            internal int select;
            internal int cancel;
            internal int decide;
            internal int item;
            internal int skill;
        }

        public const string INPUT_CONFIG_NAME = "input";
        public const string PAD_CONFIG_NAME = "padConfig.xml";

        internal static GameMain instance;
        internal static bool sIsPlayEngine = true;
        internal static uint sDefaultDisplayID = 0;
        static float elapsedTime;

        internal string gamePath;
        internal Catalog catalog;
        internal GameDataManager data;
        internal SoundEffects se = new SoundEffects();
        internal MapScene mapScene;
        internal SceneBase scene;
        internal int frameCount;

        Scenes? reservedScene;
        GameSpeedChanger gameSpeedChanger = GameSpeedChanger.GetInstance();

        public GameMain(string gamePath)
        {
            instance = this;
            this.gamePath = Path.GetFullPath(gamePath);
            // windowParameters.xml や res/ などフォルダなしで書かれたファイルはゲームのフォルダのもの
            Directory.SetCurrentDirectory(this.gamePath);
            catalog = Catalog.load(this.gamePath);
            // 古いバージョンで作られたゲームは、始める前に今の形へ変換する
            if (Catalog.sLoadRomVersion < Catalog.ROM_VERSION)
                DataConverter.doConvert(catalog);
            // タイトルの設定（音量など）はゲームが始まる前からここに入る
            data = new GameDataManager();
            // gamePath is already absolute, so the save path and input paths do not depend on the
            // working folder.
            GameDataManager.sSaveDir = Path.Combine(this.gamePath, "save");
            Input.Initialize(new TextInputConfigStreamer(), Path.Combine(this.gamePath, INPUT_CONFIG_NAME + TextInputConfigStreamer.CONFIG_EXTENSION), Path.Combine(this.gamePath, PAD_CONFIG_NAME));
        }

        public static float getElapsedTime()
        {
            return elapsedTime;
        }

        public static void setElapsedTime(float time)
        {
            elapsedTime = time;
        }

        // 60FPS で1フレームを 1 とした経過時間
        public static float getRelativeParam60FPS()
        {
            // For example, an elapsed time of 1/30 gives 2, and one frame at 60 FPS gives 1.
            return elapsedTime * 60f;
        }

        public void Run()
        {
            SharpKmy.Entry.initialize();
            ChangeScene(Scenes.TITLE);
            while (SharpKmy.Entry.update())
            {
                elapsedTime = SharpKmy.Entry.getElapsedTime();
                gameSpeedChanger.Update();
                // Play time accumulates on whatever data is current, including the title-screen
                // data before a game starts.
                data.system.playTime += elapsedTime;
                Input.Update();
                // Switching here, before Update, lets the scene that asked for the change finish
                // its own Update and Draw first.
                if (reservedScene != null)
                {
                    ChangeScene(reservedScene.Value);
                }
                scene.Update();
                scene.Draw();
                SharpKmy.Entry.endFrame();
                frameCount++;
            }
            // Only the scene that is active when the loop ends is finalized here.
            scene.finalize();
        }

        internal void ReservationChangeScene(Scenes next)
        {
            reservedScene = next;
        }

        void ChangeScene(Scenes next)
        {
            // The reservation is cleared first, so a request made during the new scene's
            // initialize is kept for the next frame.
            reservedScene = null;
            scene?.finalize();
            if (next == Scenes.MAP)
            {
                mapScene = new MapScene();
                scene = mapScene;
            }
            else
            {
                mapScene = null;
                scene = new TitleScene();
            }
            scene.owner = this;
            scene.initialize();
        }

        internal void StartNewGame()
        {
            // The new data takes over the current settings first, and the map scene starts on the
            // next frame through the reservation.
            TakeOverSettings(GameDataManager.CreateNew(catalog));
            ReservationChangeScene(Scenes.MAP);
        }

        // 新しいゲームデータに、いまの設定（音量・メッセージ速度・カーソル記憶）を引き継ぐ
        internal void TakeOverSettings(GameDataManager next)
        {
            next.system.bgmVolume = data.system.bgmVolume;
            next.system.seVolume = data.system.seVolume;
            next.system.messageSpeed = data.system.messageSpeed;
            next.system.cursorPosition = data.system.cursorPosition;
            // Anything not copied above, such as play time, comes from the new data.
            data = next;
        }

        internal void DoSave(int index)
        {
            GameDataManager.Save(data, index);
        }
    }
}
