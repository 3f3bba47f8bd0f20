using System.Diagnostics;

namespace Mellero.Engine
{
    class GameSpeedChanger
    {
        float gameSpeed = 1.0f;

        GameSpeedChanger() { }

        public static GameSpeedChanger GetInstance()
        {
#if DEBUG
            return new GameSpeedChanger();
#else
            return null;
#endif
        }

        [Conditional("DEBUG")]
        public void ChangeGameSpeed(float gameSpeed)
        {
            this.gameSpeed = gameSpeed;
        }

        [Conditional("DEBUG")]
        public void Update()
        {
            GameMain.setElapsedTime(GameMain.getElapsedTime() * gameSpeed);
        }

        [Conditional("DEBUG")]
        public static void DisableVsync()
        {
            SharpKmy.Entry.enableVSync(false);
        }
    }
}
