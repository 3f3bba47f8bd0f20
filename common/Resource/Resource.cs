/*
 * Gives resource items a file path and Guid references that resolve through the catalog, falling
 * back to the global catalog. Texture loads its image from path on first use, works out frame
 * sizes from its slice mode, and builds default common textures, with Guids derived from the enum
 * value, when the catalog lacks them. The remaining classes are XML data for icons, slice
 * animations, sprites made of textured nodes, and sprite sets listing named motions.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.Resource
{
    public partial class GfxResourceBase : ResourceItem
    {
        public string path = "";
        public ResourceRef gfxResourceId = new ResourceRef();
    }

    public partial class ResourceRef
    {
        /// <summary>
        /// Guid.Empty means no reference, and getResource returns null for it.
        /// </summary>
        public Guid guId;

        public ResourceRef()
        {
        }

        public ResourceRef(Guid guId)
        {
            this.guId = guId;
        }

        public GfxResourceBase getResource()
        {
            return getResource(Catalog.sInstance);
        }

        public GfxResourceBase getResource(Catalog catalog)
        {
            // A null catalog argument falls back to the global one.
            if (catalog == null)
            {
                catalog = Catalog.sInstance;
            }
            if (catalog == null || guId == Guid.Empty)
            {
                return null;
            }
            // An item that exists but is not a graphics resource also gives null.
            return catalog.getItemFromGuid(guId) as GfxResourceBase;
        }

        public static implicit operator Guid(ResourceRef r)
        {
            // A null reference converts to Guid.Empty, so a reference can be passed wherever a
            // Guid is expected.
            return r == null ? Guid.Empty : r.guId;
        }
    }

    public partial class Texture : GfxResourceBase
    {
        public enum CommonTexture
        {
            /// <summary>
            /// A member with no explicit value continues from the one before, and aliases share
            /// their target's value: Blank20x20x6 and its two aliases are 0, CURSOR is 1, PAGE_ICON
            /// and ItemPageIcon are 2, and Texture5 is 3.
            /// </summary>
            Blank20x20x6,
            system_icon_mono = Blank20x20x6,
            LUNAR_EQUIP = Blank20x20x6,
            CURSOR,
            PAGE_ICON,
            ItemPageIcon = PAGE_ICON,
            Texture5,
            WINDOW,
            SELECTED_BOX,
            UNSELECTED_BOX,
            MessageWindow, MenuWindow, SubMenuWindow, InformationPanel, ChoiceWindow, SelectableFrame, SelectedFrame,
            BattleMessage, BattleSkillItemList, BattleCommand2D, BattleCommand3D, BattleStatus3D, EscapeSprite, ReturnSprite,
            NewSprite, LevelUpSprite, DamageNumberSprite2, ResultCharSprite, MenuCusorSprite, BattleMessageSprite, BattleResult,
            BattleStatusBG, BattleStatusBGEffect, EquipIconsSprite, ExpBar, ExpBarMax, ExpPanel, GameSprite,
            InputCancelSprite, InputDeleteSprite, InputEndSprite, InputType0Sprite, InputType1Sprite, InputType2Sprite, InputType3Sprite,
            LvPanel, MenuCloseSprite, MenuPageLeftSprite, MenuPageRightSprite, PageIconsSprite, ShopLeftRightSprite, SkillPanel,
            StatusBar, StatusBarPanel, TitleCursorSprite, VRCtrlPartsBSprite, VRCtrlPartsSprite,
            VrpadASprite, VrpadBSprite, VrpadBackSprite, VrpadDownSprite, VrpadHomeSprite, VrpadLButtonSprite, VrpadLStickBaseSprite,
            VrpadLStickSprite, VrpadLTSprite, VrpadLThumbSprite, VrpadLeftSprite, VrpadRButtonSprite, VrpadRStickBaseSprite,
            VrpadRStickSprite, VrpadRTSprite, VrpadRThumbSprite, VrpadRightSprite, VrpadStartSprite, VrpadUpSprite, VrpadXSprite, VrpadYSprite,
        }

        public enum Slice
        {
            /// <summary>
            /// Values: NONE 0, Three and slice_mode1 1, Horizontal and CELL 2, GRID 3, Nine 4,
            /// Chara 5.
            /// </summary>
            NONE,
            Three,
            slice_mode1 = Three,
            Horizontal,
            CELL = Horizontal,
            GRID,
            Nine,
            Chara,
        }

        public enum Shape
        {
            Rect,
            Circle,
            Cube,
            Lut,
        }

        public Slice slice = Slice.NONE;
        /// <summary>
        /// Both default to 1, so a divided texture with no parameters set is a single frame.
        /// </summary>
        public int hsliceParam = 1;
        public int vsliceParam = 1;
        public Shape shape = Shape.Rect;

        /// <summary>
        /// Runtime image handle that is never written to XML.
        /// </summary>
        [XmlIgnore]
        private SharpKmyGfx.Texture texture;

        public void attachTexture(SharpKmyGfx.Texture texture)
        {
            // Replaces the cached handle, so getTexture returns it without loading from path.
            this.texture = texture;
        }

        public SharpKmyGfx.Texture getTexture()
        {
            // Loads from path on first use and caches the result for later calls.
            if (texture == null)
            {
                texture = SharpKmyGfx.Texture.load(path);
            }
            return texture;
        }

        [XmlIgnore]
        public int Width
        {
            // Reading Width or Height loads the image if it is not loaded yet.
            get { return getTexture().getWidth(); }
        }

        [XmlIgnore]
        public int Height
        {
            get { return getTexture().getHeight(); }
        }

        // 1 コマの大きさ: Chara は slice の値がコマのピクセル数、Horizontal と GRID は分割数
        public int GetDivWidth()
        {
            return divide(Width, hsliceParam);
        }

        public int GetDivHeight()
        {
            return divide(Height, vsliceParam);
        }

        private int divide(int size, int param)
        {
            // GRID with a width of 192 and hsliceParam 6 gives 32. A parameter of 0 or less
            // returns the whole size, and NONE, Three and Nine also return the whole size.
            switch (slice)
            {
                case Slice.Chara:
                    return param;
                case Slice.Horizontal:
                case Slice.GRID:
                    return param > 0 ? size / param : size;
                default:
                    return size;
            }
        }

        public static Guid GetCommonTextureGuid(CommonTexture kind)
        {
            // The enum value plus one becomes the last Guid group as 12 hex digits. CURSOR is 1,
            // so its Guid ends in 000000000002, and an alias gets the same Guid as its target.
            return new Guid("00000000-0000-0000-00ff-" + ((int)kind + 1).ToString("x12"));
        }

        public static Texture getDefaultCommonTexture(CommonTexture kind)
        {
            var guid = GetCommonTextureGuid(kind);
            // A texture already in the catalog under that Guid is returned as is.
            var tex = Catalog.sInstance == null ? null : Catalog.sInstance.getItemFromGuid(guid) as Texture;
            if (tex == null)
            {
                // Otherwise a new default is built on each call and is not added to the catalog.
                tex = new Texture();
                tex.guId = guid;
                // For an aliased value, ToString can return any of the names sharing it, so the
                // name and path follow whichever name it returns.
                tex.name = kind.ToString();
                tex.path = "res/system/" + kind.ToString() + ".png";
                // Texture5 is set up as a 6 by 1 grid, so GetDivWidth gives a sixth of its width.
                if (kind == CommonTexture.Texture5)
                {
                    tex.slice = Slice.GRID;
                    tex.hsliceParam = 6;
                    tex.vsliceParam = 1;
                }
            }
            return tex;
        }
    }

    public partial class Icon : GfxResourceBase
    {
        public class Ref
        {
            public Guid guId;
            public int x;
            public int y;

            public Ref()
            {
            }

            public Ref(Guid guId, int x, int y)
            {
                this.guId = guId;
                this.x = x;
                this.y = y;
            }
        }
    }

    /// <summary>
    /// The item type mapped from the signature in Catalog's sSignatureTypes table.
    /// </summary>
    public class Character : Character2DAnimSet
    {
    }

    public partial class SliceAnimationSet : GfxResourceBase
    {
        public class Item
        {
            public string name = "";
            /// <summary>
            /// Texture reference for this named entry; an empty Guid resolves to nothing.
            /// </summary>
            public ResourceRef texture = new ResourceRef();
        }

        public List<Item> items = new List<Item>();
    }

    public partial class NSprite : GfxResourceBase
    {
        public class PosDef
        {
            public float x;
            public float y;
            public float z;
        }

        // 百分率
        public class ScaleDef
        {
            /// <summary>
            /// A value of 100 leaves that axis unscaled.
            /// </summary>
            public float x = 100;
            public float y = 100;
        }

        // 度
        public class RotateDef
        {
            public float angle;
        }

        // textures の何番目の画像の、どのコマか
        public class CellDef
        {
            public int graphicIndex;
            public int srcX;
            public int srcY;
        }

        public class ColorDef
        {
            public byte r = 255;
            public byte g = 255;
            public byte b = 255;
            public byte a = 255;
        }

        public class NodeDef
        {
            public ResourceRef texture = new ResourceRef();
            /// <summary>
            /// pos, scale and cell start null, and XmlSerializer leaves null members out, so they
            /// appear only once set; texture, color and rotate always exist.
            /// </summary>
            public PosDef pos;
            public ScaleDef scale;
            public ColorDef color = new ColorDef();
            public RotateDef rotate = new RotateDef();
            public CellDef cell;
        }

        /// <summary>
        /// Each entry is written as a texture element.
        /// </summary>
        [XmlArrayItem("texture")]
        public List<ResourceRef> textures = new List<ResourceRef>();
        public List<NodeDef> nodes = new List<NodeDef>();
    }

    public partial class NSpriteSet : GfxResourceBase
    {
        public class Motion
        {
            public Guid guId;
            public string name = "";
            /// <summary>
            /// Reference to the sprite this motion shows.
            /// </summary>
            public ResourceRef sprite = new ResourceRef();
        }

        /// <summary>
        /// Named motions, each with its own Guid.
        /// </summary>
        public List<Motion> motions = new List<Motion>();
    }
}
