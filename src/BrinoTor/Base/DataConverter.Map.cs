/*
 * Map conversion data for DataConverter: a table from old system icon GUIDs to current ones, and a
 * pass that clamps each map object into its map's grid.
 */
using System;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public partial class DataConverter
    {
        // 旧システムアイコンの guId -> 今のシステムアイコンの guId
        static readonly Dictionary<Guid, Guid> SystemIconReplaceDic = new Dictionary<Guid, Guid>
        {
            { new Guid("ee379aa0-cc30-4d1f-897f-e6771cd9ef3d"), new Guid("2df74ef4-0b65-4223-9ce8-ae471aa76a5b") },
        };

        // 旧サンプルはマップの外 (端の外側) にも部品を置いていた: マップの中の一番近いマスに寄せる
        static void convertMapObjectsPosition(Catalog catalog)
        {
            foreach (Map map in catalog.getFilteredItemList(typeof(Map)))
            {
                foreach (var mor in map.mapObjects)
                {
                    // Clamps into 0..Width-1: on a map 20 wide, x -3 becomes 0 and x 25 becomes
                    // 19. z is clamped the same way against Height.
                    mor.x = Math.Max(0, Math.Min(map.Width - 1, mor.x));
                    mor.z = Math.Max(0, Math.Min(map.Height - 1, mor.z));
                }
            }
        }
    }
}
