/*
 * Abstract base for game scenes: subclasses supply setup, teardown, per-frame Update and Draw, and
 * the scene keeps its owning GameMain internally.
 */
using Microsoft.Xna.Framework;
using Mellero.Common;

namespace Mellero.Engine
{
    /// <summary>
    /// 各シーンの親クラス
    /// </summary>
    public abstract class SceneBase
    {
        internal GameMain owner;

        /// <summary>
        /// Null whenever this scene is not a MapScene.
        /// </summary>
        public MapScene M { get { return this as MapScene; } }

        public abstract void initialize();
        public abstract void finalize();

        public abstract void Update();
        public abstract void Draw();
    }
}
