/*
 * Describes a menu layout as a tree of MenuItem entries for XML. Each item carries its role,
 * action, drawing kind, text, placement, sub-item layout, slider, spin and animation settings, and
 * its own subItems. A MenuSettings either starts empty or is filled from MenuSettingsPreset for a
 * preset type. SetMapNameWidth then resizes its top-level items. Many enums list alias spellings
 * that share a value, so every spelling reads back as the same member.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Common.Rom
{
    public class MenuSettings
    {
        /// <summary>
        /// One node of the layout tree. subItems holds more items of the same type, so the tree has
        /// no fixed depth.
        /// </summary>
        public class MenuItem
        {
            public enum ItemType
            {
                background,
                Main,
                RootWindow,
                LongExplanationWindow,
                CloseButton,
                SideInput,
                Item,
                Skill,
                Equipment,
                Save,
                Exit,
                Config,
                Member,
                Dictionary,
                Map,
                Other,
            }

            /// <summary>
            /// Separate from ActionTypes below, and the two do not share numbering: ActionType.Save
            /// is 4 while ActionTypes.SAVE is 7.
            /// </summary>
            public enum ActionType
            {
                Nop,
                Item,
                Skill,
                Equipment,
                Save,
                Exit,
                Config,
                CloseWindow,
                Var,
                Member,
                Dictionary,
                Map,
            }

            // the layout menus' actions (LayoutMenuController.GetMenuControllerState)
            public enum ActionTypes
            {
                NONE,
                None = NONE,
                OPEN_MENU,
                CLOSE,
                ITEM,
                SKILL,
                EQUIPMENT,
                /// <summary>
                /// EQUIPMENT_CATEGORY shares the value 5 with EQUIPMENT, so EQUIPMENT_ITEM is 6 and
                /// SAVE is 7.
                /// </summary>
                EQUIPMENT_CATEGORY = EQUIPMENT,
                EQUIPMENT_ITEM,
                SAVE,
                CONFIG,
                DICTIONARY,
                EXIT,
                MEMBER,
                MAP,
            }

            // one position named in the spellings of the different renderers
            public enum Origin
            {
                /// <summary>
                /// The nine positions are numbered 0 to 8, row by row from the top: LeftTop is 0,
                /// Center 4 and RightBottom 8. Aliases add no values.
                /// </summary>
                LeftTop,
                LEFT_TOP = LeftTop,
                TOP_LEFT = LeftTop,
                TopLeft = LeftTop,
                UpperLeft = LeftTop,
                lefttop = LeftTop,
                CenterTop,
                CENT_TOP = CenterTop,
                TopCenter = CenterTop,
                UpperCenter = CenterTop,
                RightTop,
                RIGHT_TOP = RightTop,
                TopRight = RightTop,
                UpperRight = RightTop,
                LeftCenter,
                LEFT_CENT = LeftCenter,
                CenterLeft = LeftCenter,
                MiddleLeft = LeftCenter,
                Center,
                CENT_CENT = Center,
                MiddleCenter = Center,
                CENTER = Center,
                RightCenter,
                RIGHT_CENT = RightCenter,
                CenterRight = RightCenter,
                MiddleRight = RightCenter,
                LeftBottom,
                LEFT_BOTTOM = LeftBottom,
                BottomLeft = LeftBottom,
                LowerLeft = LeftBottom,
                CenterBottom,
                CENT_BOTTOM = CenterBottom,
                BottomCenter = CenterBottom,
                LowerCenter = CenterBottom,
                RightBottom,
                RIGHT_BOTTOM = RightBottom,
                BottomRight = RightBottom,
                LowerRight = RightBottom,
            }

            public enum TextEffect
            {
                /// <summary>
                /// None, NONE, none and Normal are all 0; Outline and OutLine are both 1, and
                /// Shadow follows as 2.
                /// </summary>
                None,
                NONE = None,
                none = None,
                Normal = None,
                Outline,
                OutLine = Outline,
                Shadow,
                Mask,
                MaskShadow,
                MoveRightToLeft,
                MoveLeftToRight,
            }

            public enum SubItemsLayoutType
            {
                Vertical,
                VERTICAL = Vertical,
                Column = Vertical,
                Horizontal,
                HORIZONTAL = Horizontal,
                Row = Horizontal,
                /// <summary>
                /// After the aliased Vertical (0) and Horizontal (1), O_or_X and X_or_O take 2 and
                /// 3.
                /// </summary>
                O_or_X,
                X_or_O,
            }

            public enum SizeType
            {
                Fix,
                BasedOnParent,
            }

            // what LayoutDrawer builds from the item (the items under a MenuContainer are its cells)
            public enum LayoutObjectType
            {
                RenderContainer,
                MenuContainer,
                RenderPanel,
                SliderPanel,
                SpinPanel,
            }

            public enum PosType
            {
                Absolute,
                RelativeAsPrevious,
            }

            public Guid guid;
            public string name = "";
            public ItemType itemType = ItemType.Other;
            /// <summary>
            /// actionType and actionTypes are independent fields of different enums, so setting one
            /// leaves the other at its default.
            /// </summary>
            public ActionType actionType = ActionType.Nop;
            public ActionTypes actionTypes = ActionTypes.NONE;
            /// <summary>
            /// An item read without this element comes back as RenderPanel.
            /// </summary>
            public LayoutObjectType layoutObjectType = LayoutObjectType.RenderPanel;
            public bool visible = true;
            public bool drawable = true;
            public bool hideMyself;
            public bool useText = true;
            public string text = "";
            public bool useMultiLineText;
            public bool useClipRect;
            public TextEffect textEffect = TextEffect.None;
            public int fontSize = 20;
            public Color textColor = Color.White;
            public Color windowColor = Color.White;
            /// <summary>
            /// A new Icon.Ref for each item, so items do not share one icon reference.
            /// </summary>
            public Icon.Ref icon = new Icon.Ref();

            /// <summary>
            /// pos is Absolute by default; RelativeAsPrevious is the only other choice.
            /// </summary>
            public PosType posType = PosType.Absolute;
            public SizeType sizeType = SizeType.Fix;
            public Vector2 pos;
            public Vector2 startPos;
            /// <summary>
            /// 100 by 40 by default, the same as subItemsBaseWidth and subItemsBaseHeight.
            /// </summary>
            public Vector2 size = new Vector2(100, 40);
            /// <summary>
            /// (1, 1) by default rather than the zero vector that an uninitialized Vector2 would
            /// hold.
            /// </summary>
            public Vector2 scale = Vector2.One;
            public Vector2 offset;
            public Origin origin = Origin.LeftTop;
            public Origin subItemOrigin = Origin.LeftTop;
            public float angle;
            public int flip;

            public int containerIndex;
            public bool useAsRect;
            public Guid window;
            public Guid image;
            public Guid openMenuGuid;
            public bool useHideContainerOptionWhenOpen;
            public Guid actionTargetVariable;
            public int actionInputNumber;

            public SubItemsLayoutType subItemsLayoutType = SubItemsLayoutType.Vertical;
            public int subItemsBaseWidth = 100;
            public int subItemsBaseHeight = 40;
            public Guid subItemSelectedBackground;
            public Guid subItemBaseBackground;
            public Guid subItemCursor;
            public Vector2 subItemMergin;
            public Vector2 subItemCursorOffset;
            public bool useBlinker = true;
            /// <summary>
            /// Starts at 1 rather than 0.
            /// </summary>
            public int sizeOfSubItemRowOrColumn = 1;

            /// <summary>
            /// The slider defaults to a range of 0 to 100 with a start value of 0. The three are
            /// independent fields and are not checked against each other here.
            /// </summary>
            public float sliderInitialValue;
            public float sliderMaximumValue = 100;
            public float sliderMinimumValue;
            public string sliderVariable = "";
            public Guid sliderBackgroundImage;
            public Guid sliderImage;
            public Guid sliderThumbImage;
            public bool drawSliderValue = true;
            /// <summary>
            /// Zero by default, like the other Vector2 fields that have no initializer.
            /// </summary>
            public Vector2 expandedColliderSize;

            /// <summary>
            /// Zero by default; the spin panel has no range fields of its own here.
            /// </summary>
            public int spinInitialValue;
            public Guid spinBackgroundImage;
            public Guid spinLeftButtonImage;
            public Guid spinRightButtonImage;

            public Guid animationSpriteId;
            public Guid appearAnimationMotionId;
            public Guid drawAnimationMotionId;
            public Guid disappearAnimationMotionId;

            /// <summary>
            /// Child items, written as item elements, the same element name the top-level items
            /// list uses.
            /// </summary>
            [XmlArrayItem("item")]
            public List<MenuItem> subItems = new List<MenuItem>();

            /// <summary>
            /// Returns the stored color unchanged, with no tint or alpha applied; GetTextColor does
            /// the same for the text color.
            /// </summary>
            public Color GetWindowColor()
            {
                return windowColor;
            }

            public Color GetTextColor()
            {
                return textColor;
            }

            // 旧データの変換で、プリセットより古いレイアウトを見分ける
            public int version;
        }

        public Guid guid;
        public string name = "";

        [XmlArrayItem("item")]
        public List<MenuItem> items = new List<MenuItem>();

        /// <summary>
        /// The preset kinds taken by the constructor below. Values follow the listed order, from
        /// MenuWindow as 0 to TitleWindow as 20.
        /// </summary>
        public enum PresetLayoutType
        {
            MenuWindow, LoadingScreen, MapDiscriptionWindow, GameoverScreen, GamestartMenu, GameclearScreen,
            MessageWindow, OpeningDemo, EndingDemo, StaffRoll, VirtualController, ChoicesWindow, ShopWindow,
            Battle2D, Battle3D, MapWindow, MemberWindow, DictionaryWindow, ScoreBoard, TitleSplash, TitleWindow,
        }

        /// <summary>
        /// Leaves items empty. XmlSerializer needs a public parameterless constructor like this one
        /// to read the type.
        /// </summary>
        public MenuSettings()
        {
        }

        public MenuSettings(PresetLayoutType type)
        {
            // Appends the preset items to the new empty list, leaving guid and name unset.
            items.AddRange(MenuSettingsPreset.Create(type));
        }

        public void SetMapNameWidth(int width)
        {
            // Only top-level items are resized, and only their width; subItems and heights keep
            // their values. With width 300, an item of size (100, 40) becomes (300, 40).
            foreach (var item in items)
            {
                // size is a field, so assigning X changes the stored vector in place rather than a
                // copy.
                item.size.X = width;
            }
        }
    }
}
