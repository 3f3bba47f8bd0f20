/*
 * Plays a particle effect in 3D during battle and fires its sound once. load resolves the Particle
 * and its battle settings, builds the particle instances and loads the sound, and initialize
 * rewinds the clock and hides the instances. Each frame, update plays the sound when its timing is
 * reached, flags the end, advances the clock and resets the per-frame counters. drawFor3D is then
 * called once per target to place, aim and draw an instance. finalize releases the instances.
 */
using Microsoft.Xna.Framework;
using SharpKmyGfx;
using SharpKmyMath; using Vector3 = SharpKmyMath.Vector3;
using System;
using System.Collections.Generic;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public class EffectDrawer3D : EffectDrawerBase
    {
        /// <summary>
        /// Built by load: six instances when the settings generate for ALL, otherwise one;
        /// drawFor3D picks among them by usedInstance.
        /// </summary>
        public List<ParticleInstance> chrs = new List<ParticleInstance>();

        // ロム情報
        public Particle rom = null;
        /// <summary>
        /// Handle from Audio.LoadSound, -1 until load runs; soundPlayed limits playback to once per
        /// initialize.
        /// </summary>
        public int soundId = -1;
        public bool soundPlayed = false;

        ParticleBattleSetting sub = null;

        /// <summary>
        /// Sum of GameMain.getElapsedTime since initialize, compared with the settings' soundTiming
        /// and time.
        /// </summary>
        float elapsedTime = 0;
        /// <summary>
        /// Per-frame draw state: usedInstance counts drawFor3D calls and posTotal sums their start
        /// positions; update zeroes both so each frame starts fresh.
        /// </summary>
        int usedInstance = 0;
        Vector3 posTotal = new Vector3(0, 0, 0);


        // ロードします
        public override void load(RomItem inRom, Common.Catalog catalog)
        {
            //Particleでない場合と分ける
            if (inRom is GfxResourceBase)
            {
                rom = (inRom as GfxResourceBase).gfxResourceId.getResource(null) as Particle;
            }
            else if(inRom is Particle)
            {
                rom = inRom as Particle;
            }
            sub = rom.btlSetting;

            // キャラロード.
            int charaNum = sub.genType == ParticleBattleSetting.GenerateType.ALL ? 6 : 1;
            for (int i = 0; i < charaNum; i++)
            {
                var chr = new ParticleInstance(rom.path, 300);
                chrs.Add(chr);
            }

            // サウンド.
            var se = catalog.getItemFromGuid(sub.se) as Se;
            soundId = Audio.LoadSound(se, false);
            elapsedTime = 0;
        }


        // 初期化します.
        public override void initialize()
        {
            elapsedTime = 0;
            isEndPlaying = false;
            soundPlayed = false;
            foreach (var chr in chrs)
            {
                // Restart every instance at the identity posture with the Particle's prewarm
                // value, then hide it until drawFor3D shows it.
                chr.start(Matrix4.identity(), rom.prewarm);
                chr.setVisibility(false);
            }
        }


        // 解放します.
        public override void finalize()
        {
            if (chrs.Count > 0)
            {
                foreach (var chr in chrs)
                {
                    chr.Release();
                }
            }
            chrs.Clear();
            rom = null;
        }


        // トゥイーンなどの更新処理
        public override void update(bool playSE=true, float elapsed=-1)
        {
            if (chrs.Count == 0) return ;

            if (elapsedTime >= sub.soundTiming && soundPlayed == false)
            {
                Audio.PlaySound(soundId, 0, 1, 1);
                soundPlayed = true;
            }

            // Ends when the first instance finishes or, if time is nonzero, once the clock passes
            // it; a time of 0 leaves the end to the particle alone.
            if (chrs[0].isEndPlaying() || sub == null || ( sub.time != 0 && sub.time < elapsedTime) )
            {
                isEndPlaying = true;
            }

            // The clock advances after the checks, so the sound and end tests see the total
            // without this frame's time.
            elapsedTime += GameMain.getElapsedTime();
            usedInstance = 0;
            posTotal = new Vector3(0, 0, 0);
        }


        // 2D描画.
        public override void draw(int targetX, int targetY, bool withFlash = true)
        {
            // Nothing to do here.
        }


        // 3D描画.
        internal override void drawFor3D( BattleActor src, BattleActor dest, int totalCount )
        {
            if (chrs.Count == 0) return;

            var allAttack = sub.genType == ParticleBattleSetting.GenerateType.ALL;
            // In ALL mode each call in a frame takes the next instance; otherwise every call
            // reuses the first.
            var chr = chrs[allAttack ? usedInstance : 0];
            chr.setVisibility(true);

            // Get directions.
            var dir = src.getPos() - dest.getPos();
            float rotY = 0;
            // Yaw is the origin's or target's own facing, or the heading of dir = src - dest via
            // Atan2(x, z); TARGET_ORIGIN adds π. With src (0,0,0) and dest (0,0,1), dir is
            // (0,0,-1), so ORIGIN_TARGET gives π and TARGET_ORIGIN gives 2π, which is the same as
            // 0.
            switch (sub.direction)
            {
                case ParticleBattleSetting.TargetType.ORIGIN: rotY = src.mapChr.getDirectionRadian(); break;
                case ParticleBattleSetting.TargetType.TARGET: rotY = dest.mapChr.getDirectionRadian(); break;
                case ParticleBattleSetting.TargetType.TARGET_ORIGIN: rotY = (float)(Math.Atan2(dir.x, dir.z) + Math.PI); break;
                case ParticleBattleSetting.TargetType.ORIGIN_TARGET: rotY = (float)Math.Atan2(dir.x, dir.z); break;
            }

            var src_pos = sub.start == ParticleBattleSetting.TargetType.ORIGIN ? src.getPos() : dest.getPos();
            var dest_pos = sub.end == ParticleBattleSetting.TargetType.ORIGIN ? src.getPos() : dest.getPos();
            posTotal += src_pos;
            // ALL mode puts each instance at its own start position. Single mode sets the posture
            // only on the last call, using the mean of the summed starts: starts at x=0 and x=4
            // with totalCount 2 give x=2.
            if (allAttack)
            {
                // Set pos and rotY.
                var mat = Matrix4.translate(src_pos.x, src_pos.y, src_pos.z) * Matrix4.rotateY(rotY);
                chr.setPosture(mat);
            }
            else if (usedInstance == totalCount - 1)
            {
                // Set pos and rotY using average position.
                var ave = posTotal = posTotal / totalCount;
                var mat = Matrix4.translate(ave.x, ave.y, ave.z) * Matrix4.rotateY(rotY);
                chr.setPosture(mat);
            }

            // Set target.
            var target = dest_pos - src_pos;
            // The src-to-dest offset is rotated by the same yaw and cut down to xyz before it
            // becomes the particle's target.
            target = (Matrix4.rotateY(rotY) * target).getXYZ();
            chr.setTarget(target);

            // Draw chrs.
            chr.draw(null);

            usedInstance++;
        }


        // フラッシュ無しの描画.
        public override void drawFlash()
        {
            // Nothing to do here.
        }

        // 「常に前面に表示する」のRGB値
        public override Color getNowTargetColor()
        {
            return Color.White;
        }

        /// <summary>
        /// With no Particle loaded, only Guid.Empty matches; otherwise the Particle's guId must
        /// equal guid.
        /// </summary>
        public override bool isSameRom(Guid guid)
        {
            if (rom == null)
                return Guid.Empty == guid;

            return rom.guId == guid;
        }

    }
}
