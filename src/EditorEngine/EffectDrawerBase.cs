/*
 * Abstract contract for effect drawers. load takes a rom item and the catalog, initialize and
 * finalize bracket use, and update takes a sound flag and elapsed time. draw paints at a screen
 * target, and drawFor3D paints between two battle actors. isEndPlaying is the shared end flag.
 */
using System;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // エフェクトの描き手の元: 読み込み、更新、2D と 3D (戦闘のキャラクターからキャラクターへ) の描画
    public abstract class EffectDrawerBase
    {
        public bool isEndPlaying;

        public abstract void load(RomItem inRom, Catalog catalog);
        public abstract void initialize();
        public abstract void finalize();
        public abstract void update(bool playSE = true, float elapsed = -1);
        public abstract void draw(int targetX, int targetY, bool withFlash = true);
        internal abstract void drawFor3D(BattleActor src, BattleActor dest, int totalCount);
        public abstract void drawFlash();
        public abstract Color getNowTargetColor();
        public abstract bool isSameRom(Guid guid);
    }
}
