using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    // 2D スプライトアニメーション（1 フレーム分のノードを持つだけ。描画は中身をそのまま描く）
    internal class EffectDrawer
    {
        internal List<NSprite.NodeDef> NodeList { get; private set; }
        internal bool isEndPlaying;

        internal EffectDrawer(NSprite sprite, Catalog catalog)
        {
            NodeList = sprite.nodes.Count > 0 ? sprite.nodes : new List<NSprite.NodeDef> { new NSprite.NodeDef() };
        }

        internal void initialize()
        {
            isEndPlaying = false;
        }

        internal void update(bool isPlayEngine, float elapsed)
        {
            isEndPlaying = true;
        }

        internal void draw(Vector2 position, Action drawContents, int depth)
        {
            drawContents();
        }
    }
}
