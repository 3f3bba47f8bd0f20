/*
 * Variable and event-sheet helpers: they pad the game's variable name list to at least 100 entries
 * and hold the default name for new sheets.
 */
using System;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    // 変数の一覧を作る: 番号で参照されている変数の名前を、使われていない番号も含めて並べる
    public static class VariableUtils
    {
        public const int DEFAULT_VARIABLE_NUM = 100;

        public static void addUsingVariableIndexList(Catalog catalog, string defaultName)
        {
            var varDefs = catalog.getGameSettings().varDefs;
            // Each added name is defaultName plus its index, so with "var" and 98 existing names,
            // "var98" and "var99" are added. Lists with 100 or more names are left as they are,
            // and loaded is set either way.
            while (varDefs.names.Count < DEFAULT_VARIABLE_NUM)
            {
                varDefs.names.Add(defaultName + varDefs.names.Count);
            }
            varDefs.loaded = true;
        }
    }

    // イベントシートの扱い
    public static class EventUtil
    {
        // 新しく作るシートの名前
        public static string newSheetName = "Sheet";
    }
}
