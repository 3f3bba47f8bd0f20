/*
 * Describes one entry of the main menu: its position and size, the selection object that fixes
 * which controller state it leads to and which label it shows, and an optional definition from the
 * menu settings. Each nested SelectType class passes one MenuControllerBase.State value, stored as
 * an int, to the base class together with its label, and SelectTypeUnknown stores -1 instead. Text
 * is read through Select, and IconRef is read through the settings definition, so IconRef needs a
 * non-null definition. The XML loader builds items with a null definition, so IconRef can't be
 * used on those items.
 */
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    public class MenuItem
    {
        public int PosX { get; private set; }
        public int PosY { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        /// <summary>
        /// May be null; the XML loader passes null here.
        /// </summary>
        private MenuSettings.MenuItem menuItem;   // ウインドウの画像等を差し替えるときに情報が必要（コモン頼み）
        internal Texture loadedImageId;
        internal EffectDrawer loadedAnimation;

        /// <summary>
        /// The setter is empty, so the text always comes from Select.
        /// </summary>
        public virtual string Text { get { return this.Select.Text; } private set { } }
        public SelectTypeBase Select { get; private set; }
        /// <summary>
        /// Starts as true; MenuItemCollection.GetMenuItems overwrites it for save entries.
        /// </summary>
        public bool Enabled { get; internal set; } = true;

        public Icon.Ref IconRef { get { return this.menuItem.icon; } }

        public MenuSettings.MenuItem Def { get { return menuItem; } }

        public MenuItem(int posX, int posY, int width, int height, SelectTypeBase selectType, MenuSettings.MenuItem menuItem)
        {
            PosX = posX;
            PosY = posY;
            Width = width;
            Height = height;
            Select = selectType;
            this.menuItem = menuItem;
        }

        /// <summary>
        /// State is an int rather than the enum, so the Unknown value -1 can be held even though it
        /// lies outside the enum range.
        /// </summary>
        public abstract class SelectTypeBase
        {
            public static readonly int Unknown = -1;
            internal int State { get; private set; }
            public string Text { get; private set; }
            
            protected SelectTypeBase(int state, string text)
            {
                State = state;
                Text = text;
            }
        }

        public class SelectTypeItem : SelectTypeBase
        {
            public SelectTypeItem(string text) : base((int)MenuControllerBase.State.ITEM, text)
            {
            }
        }

        public class SelectTypeSkill : SelectTypeBase
        {
            public SelectTypeSkill(string text) : base((int)MenuControllerBase.State.SKILL, text)
            {
            }
        }

        public class SelectTypeEquipment : SelectTypeBase
        {
            public SelectTypeEquipment(string text) : base((int)MenuControllerBase.State.EQUIP, text)
            {
            }
        }

        public class SelectTypeMember : SelectTypeBase
        {
            public SelectTypeMember(string text) : base((int)MenuControllerBase.State.MEMBER, text)
            {
            }
        }

        public class SelectTypeDictionary : SelectTypeBase
        {
            public SelectTypeDictionary(string text) : base((int)MenuControllerBase.State.DICTIONARY, text)
            {
            }
        }

        public class SelectTypeMap : SelectTypeBase
        {
            public SelectTypeMap(string text) : base((int)MenuControllerBase.State.MAP, text)
            {
            }
        }

        public class SelectTypeStatus : SelectTypeBase
        {
            public SelectTypeStatus(string text) : base((int)MenuControllerBase.State.STATUS, text)
            {
            }
        }

        public class SelectTypeSave : SelectTypeBase
        {
            public SelectTypeSave(string text) : base((int)MenuControllerBase.State.SAVE, text)
            {
            }
        }

        public class SelectTypeExit : SelectTypeBase
        {
            public SelectTypeExit(string text) : base((int)MenuControllerBase.State.EXIT, text)
            {
            }
        }

        public class SelectTypeConfig : SelectTypeBase
        {
            public SelectTypeConfig(string text) : base((int)MenuControllerBase.State.CONFIG, text)
            {
            }
        }

        public class SelectTypeClose : SelectTypeBase
        {
            /// <summary>
            /// Maps to HIDE, so choosing this entry targets the closed state.
            /// </summary>
            public SelectTypeClose(string text) : base((int)MenuControllerBase.State.HIDE, text)
            {
            }
        }

        public class SelectTypeVariable : SelectTypeBase 
        {
            public SelectTypeVariable(string text) : base((int)MenuControllerBase.State.CHANGE_VARIABLE, text)
            {
            }
        }

        public class SelectTypeUnknown : SelectTypeBase
        {
            /// <summary>
            /// Tagged with -1, which the XML loader checks to decide whether to warn.
            /// </summary>
            public SelectTypeUnknown(string text) : base(Unknown, text)
            {
            }
        }
    }
}
