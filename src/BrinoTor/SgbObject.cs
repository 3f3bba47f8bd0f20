/*
 * Base class for compiled character scripts: subclasses override the empty lifecycle hooks, and
 * SharpScriptProvider.createBind calls setInfo right after creating an instance, so catalog,
 * mapChr and mapScene are filled before a script is handed out.
 */
namespace Mellero.Engine
{
    /// <summary>
    /// スクリプトから実行可能な関数等を継承するクラス
    /// </summary>
    public class SgbObject
    {
        public Common.Catalog catalog = null;
        public MapCharacter mapChr = null;
        public MapScene mapScene = null;

        // オブジェクトの生成。
        public virtual void Start() { }

        // 毎フレーム呼ばれる。
        public virtual void Update() { }

        // オブジェクトの破棄。
        public virtual void Destroy() { }

        // 毎フレームイベント実行前にコールされる。
        public virtual void BeforeUpdate() {; }

        // 情報のセット
        internal void setInfo(Common.Catalog catalog, MapCharacter mapChr, MapScene mapScene) {
            this.catalog = catalog;
            this.mapChr = mapChr;
            this.mapScene = mapScene;
        }
    }
}
