/*
 * Collects choice entries in the order they are added, each with text, an optional icon and a
 * number string. GetChoicesData hands out the live list, not a copy, so later AddChoice calls show
 * up in it and callers can change it.
 */
using System.Collections.Generic;
using Mellero.Common.Resource;

namespace Mellero.Engine
{
    // 選択肢の並び: 戦闘のコマンドなど。描くのはレイアウトの \commandname
    internal class ChoiceWindowDrawer
    {
        internal class ChoiceItemData
        {
            internal string text;
            internal Icon.Ref iconRef;
            internal string number;
        }

        List<ChoiceItemData> choices = new List<ChoiceItemData>();

        internal void AddChoice(string text, Icon.Ref iconRef = null, string number = "")
        {
            // Nothing is deduplicated: adding the same text twice gives two choices.
            choices.Add(new ChoiceItemData { text = text, iconRef = iconRef, number = number });
        }

        internal List<ChoiceItemData> GetChoicesData()
        {
            return choices;
        }
    }
}
