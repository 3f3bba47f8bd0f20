/*
 * LoadSound with a Se forwards its path, or null when the Se is null, to the path overload, which
 * returns -1. Play and volume calls return at once.
 */
namespace Mellero.Engine
{
    // 音の窓口: この環境には音の装置がないので何も鳴らさない (音量の設定はシステムデータが持つ)
    public static class Audio
    {

        public static int LoadSound(string path, bool loop)
        {
            return -1;
        }

        public static int LoadSound(Mellero.Common.Resource.Se se, bool loop)
        {
            return LoadSound(se?.path, loop);
        }

        public static void PlaySound(int soundId, float pan = 0f, float volume = 1f, float tempo = 1f)
        {
        }

        public static void setMasterVolume(float bgm, float se)
        {
        }
    }
}
