/*
 * 3D battle view that plays one effect at a time between a source and a target actor. PlayEffect
 * finalizes any earlier effect before loading a new one. Update and Draw advance and draw it only
 * while it is still playing, and Release finalizes it before the base cleanup. center is static,
 * so all instances share it.
 */
using System;
using Microsoft.Xna.Framework;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // 戦闘の3D表示: カメラが注視する戦闘の中心と、キャラクターからキャラクターへのエフェクト
    public partial class BattleViewer3D : BattleViewer
    {
        internal static Vector3 center;

        // 最後に出したエフェクト (終わっても戦闘が終わるまで持つ)
        internal EffectDrawer3D effect;
        BattleActor effectSource;
        BattleActor effectTarget;

        internal BattleViewer3D(GameMain gameMain, MenuSettings layout)
            : base(gameMain, layout)
        {
        }

        // guid は Particle (gfxResourceId がその粒子を指すもの)
        internal void PlayEffect(Guid guid, BattleActor src, BattleActor dest)
        {
            // The old effect is finalized first, so if the new GUID turns out unusable, effect
            // stays null and nothing plays.
            effect?.finalize();
            effect = null;
            var rom = gameMain.catalog.getItemFromGuid(guid) as GfxResourceBase;
            // Returns with no effect if the GUID is not a GfxResourceBase or its resource is not a
            // Particle.
            if (rom == null || !(rom.gfxResourceId.getResource(gameMain.catalog) is Particle))
            {
                return;
            }
            effect = new EffectDrawer3D();
            effect.load(rom, gameMain.catalog);
            effect.initialize();
            // The actors are kept so each Draw can aim the effect from source to target.
            effectSource = src;
            effectTarget = dest;
        }

        internal bool IsEffectPlaying()
        {
            return effect != null && !effect.isEndPlaying;
        }

        internal override void Update()
        {
            if (IsEffectPlaying())
            {
                effect.update();
            }
            base.Update();
        }

        internal override void Draw()
        {
            if (IsEffectPlaying())
            {
                effect.drawFor3D(effectSource, effectTarget, 1);
            }
            base.Draw();
        }

        internal override void Release()
        {
            effect?.finalize();
            effect = null;
            base.Release();
        }
    }
}
