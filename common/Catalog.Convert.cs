/*
 * Adds catalog helpers for converting old data: a type signature maps to an item type, and
 * createItem builds a fresh instance of that type with a new Guid. The list methods read or change
 * the shared items collection. An unknown signature makes getTypeFromSignature return null, and
 * createItem then returns null too, so no item is made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Common
{
    // 旧バージョンのデータを変換するときに使う出し入れ
    public partial class Catalog
    {
        public static readonly Guid sSgb1DlcGuid = new Guid("d0000000-0000-0000-0000-000000000001");
        public static readonly Guid sSgb1hdDlcGuid = new Guid("d0000000-0000-0000-0000-000000000002");
        public static readonly Guid sSgb2DlcGuid = new Guid("d0000000-0000-0000-0000-000000000003");
        public static readonly List<Guid> sOldContentIds = new List<Guid> { sSgb1DlcGuid, sSgb2DlcGuid };

        // 型の印 (シグネチャ) と ROM の型
        private static readonly Dictionary<int, Type> sSignatureTypes = new Dictionary<int, Type>
        {
            { 0x1128, typeof(Character) },
        };

        // DLC の素材はゲームのフォルダに同梱されるので、ここで足すものはない
        public void addDlcRoms(Guid dlcGuid)
        {
        }

        public List<RomItem> getFullList()
        {
            // Returns a copy of the list, so callers can add or remove entries without changing
            // the catalog, but the items themselves are shared.
            return new List<RomItem>(items);
        }

        public void addItem(RomItem item)
        {
            // Null is ignored, and an item already in the list (by Equals) is not added a second
            // time.
            if (item != null && !items.Contains(item))
                items.Add(item);
        }

        public void deleteItem(RomItem item)
        {
            // Removing an item that is not in the list does nothing.
            items.Remove(item);
        }

        public RomItem getItemFromName(string name, Type type)
        {
            // Matches by exact name and by type compatibility, so a subclass instance matches its
            // base type. The first match in list order wins, and no match gives null.
            return items.FirstOrDefault(x => x.name == name && type.IsInstanceOfType(x));
        }

        public List<RomItem> getFilteredItemList<T>() where T : RomItem
        {
            return getFilteredItemList(typeof(T));
        }

        public static Type getTypeFromSignature(int signature)
        {
            Type type;
            // An unknown signature gives null rather than throwing.
            return sSignatureTypes.TryGetValue(signature, out type) ? type : null;
        }

        public static RomItem createItem(Type type)
        {
            if (type == null)
                return null;
            // The type needs a public parameterless constructor and must derive from RomItem, or
            // the activation or the cast throws.
            var item = (RomItem)Activator.CreateInstance(type);
            // Each call gives the new item its own fresh Guid.
            item.guId = Guid.NewGuid();
            return item;
        }
    }
}
