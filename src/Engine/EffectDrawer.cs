/*
 * Holds a sprite's node list and its textures, looked up in the catalog, and plays them as a
 * single step. initialize clears isEndPlaying, and the first update sets it again. draw hands
 * painting over to the caller's delegate.
 */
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
        // ノードの cell.graphicIndex が指す画像 (見つからないものは null)
        internal List<Texture> Textures { get; private set; }
        internal bool isEndPlaying;

        internal EffectDrawer(NSprite sprite, Catalog catalog)
        {
            // 見つからないスプライトは何も無いノード 1 つ
            NodeList = sprite != null && sprite.nodes.Count > 0 ? sprite.nodes : new List<NSprite.NodeDef> { new NSprite.NodeDef() };
            // Resources that are not Textures become null entries, so list positions still match
            // each node's graphicIndex.
            Textures = sprite == null ? new List<Texture>() : sprite.textures.ConvertAll(t => t.getResource(catalog) as Texture);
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
            // The delegate runs once per draw call.
            drawContents();
        }

        internal void finalize()
        {
        }
    }
}
