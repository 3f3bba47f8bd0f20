/*
 * Finds the map holding an event by checking each Map in the catalog in order. It returns the
 * first map whose events include the GUID, or null if none does.
 */
using System;
using System.Linq;
using Mellero.Common.Rom;

namespace Mellero.Common
{
    public static partial class Util
    {
        // そのイベントが置かれているマップ
        public static Map searchEventContainsMap(Catalog catalog, Guid eventGuid)
        {
            return catalog.getFilteredItemList(typeof(Map)).Cast<Map>().FirstOrDefault(map => map.getEvents().Any(ev => ev.guId == eventGuid));
        }
    }
}
