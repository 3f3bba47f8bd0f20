/*
 * Draws the battle screen from a MenuSettings layout and holds the figures of the battle result.
 * BattleViewer rebuilds its LayoutDrawer on each Refresh, keeps the selection and the root render
 * objects, and draws the roots matched by index to the layout's top-level items. ResultViewer
 * counts dropped items and looks up their icon textures.
 */
using System.Collections.Generic;
using System.Linq;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // 戦闘画面: 戦闘のレイアウトを描く。テキストとバーは BattleContentReplacer が戦闘の値に置き換える
    // レイアウトの一番上の項目のうち、名前が "command" のものは結果の前だけ、"result" のものは結果のときだけ描く
    public class BattleViewer
    {
        internal const string LAYOUT_COMMAND = "command";
        internal const string LAYOUT_RESULT = "result";

        internal ChoiceWindowDrawer battleCommandChoiceWindowDrawer = new ChoiceWindowDrawer();
        internal ChoiceWindowDrawer itemSelectWindowDrawer;
        internal string displayMessageText;
        internal bool showResult;

        protected GameMain gameMain;
        MenuSettings layout;
        LayoutDrawer layoutDrawer;
        List<AbstractRenderObject> roots = new List<AbstractRenderObject>();

        internal BattleViewer(GameMain gameMain, MenuSettings layout)
        {
            this.gameMain = gameMain;
            this.layout = layout;
        }

        // 戦闘の値が変わったらレイアウトを作り直す (テキストもバーも作るときに値を読む)
        internal void Refresh()
        {
            // The selection is read before the old drawer is released, so it carries over to the
            // rebuilt one; the first build starts at 0.
            int select = layoutDrawer == null ? 0 : layoutDrawer.GetSelectIndex();
            layoutDrawer?.Release();
            layoutDrawer = new LayoutDrawer(gameMain, gameMain.catalog, layout, false);
            layoutDrawer.Show();
            layoutDrawer.SetSelectIndex(select);
            // Draw pairs these roots with layout.items by position, so their order must follow the
            // layout's top-level items.
            roots = layoutDrawer.getRenderObjects().Where(x => x.Parent == null).ToList();
        }

        internal int GetSelectIndex()
        {
            // Returns -1 before the first Refresh and after Release.
            return layoutDrawer == null ? -1 : layoutDrawer.GetSelectIndex();
        }

        internal virtual void Update()
        {
            layoutDrawer?.Update();
        }

        internal virtual void Draw()
        {
            // Stops at the shorter of the two lists, so extra roots or extra layout items are not
            // drawn.
            for (int i = 0; i < roots.Count && i < layout.items.Count; i++)
            {
                var name = layout.items[i].name;
                if ((name == LAYOUT_COMMAND && showResult) || (name == LAYOUT_RESULT && !showResult))
                {
                    continue;
                }
                roots[i].Draw();
            }
        }

        internal virtual void Release()
        {
            layoutDrawer?.Release();
            // With the drawer cleared, Update does nothing and the next Refresh starts at
            // selection 0.
            layoutDrawer = null;
            roots.Clear();
        }
    }

    // 戦闘の結果: 手に入れた経験値、お金、アイテム (dropItemCountTable は結果が出るまで null)
    internal class ResultViewer
    {
        internal Dictionary<NItem, int> dropItemCountTable;
        internal Dictionary<NItem, Texture> itemIconTable;
        internal int exp;
        internal int money;

        internal void SetResult(Catalog catalog, int exp, int money, List<NItem> items)
        {
            this.exp = exp;
            this.money = money;
            // Each call replaces both tables, and an empty list leaves them empty but not null.
            dropItemCountTable = new Dictionary<NItem, int>();
            itemIconTable = new Dictionary<NItem, Texture>();
            foreach (var item in items)
            {
                int num;
                // TryGetValue leaves num at 0 for a new item, so counting starts at 1; [potion,
                // potion, herb] gives potion 2 and herb 1.
                dropItemCountTable.TryGetValue(item, out num);
                dropItemCountTable[item] = num + 1;
                // The icon is null when the guid is missing or the item is not a Texture; a
                // repeated item repeats the same lookup.
                itemIconTable[item] = catalog.getItemFromGuid(item.icon.guId) as Texture;
            }
        }
    }
}
