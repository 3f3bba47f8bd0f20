/*
 * Keeps a list of layout nodes, each naming a menu layout with its in-game usage and its
 * MenuSettings, and finds the nodes for a given usage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public class LayoutProperties
    {
        public class LayoutNode
        {
            public enum UsageInGame
            {
                none,
                title,
                config,
                save,
                mainMenu,
                dictionary,
                equipmentCategory,
                equipmentItem,
            }

            public Guid Guid;
            public string Name = "";
            public UsageInGame Usage = UsageInGame.none;
            public bool UseInGame;
            public MenuSettings MenuSettings = new MenuSettings();
        }

        public Guid TitleGuid;

        /// <summary>
        /// Written as one layouts element with a layout child for each node.
        /// </summary>
        [XmlArray("layouts"), XmlArrayItem("layout")]
        public List<LayoutNode> AllLayoutNodes = new List<LayoutNode>();

        public List<LayoutNode> FindAllLayoutsWithUsage(LayoutNode.UsageInGame usage)
        {
            // A linear filter that keeps list order. No matches give an empty list. The result is
            // a new list, so adding to or removing from it leaves AllLayoutNodes alone, though the
            // nodes themselves are shared.
            return AllLayoutNodes.Where(x => x.Usage == usage).ToList();
        }
    }
}
