/*
 * Tags catalog resources with their source and adds helpers for guid references. It also converts
 * older Face and Effect entries into the SliceAnimationSet and NSprite forms.
 * SliceAnimationSet.convert builds a texture and a one-frame animation set from a face and adds
 * both to the current catalog when one is loaded. Character2DAnimSet describes a strip image and
 * can nest further sets of the same type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Mellero.Common.Rom;

namespace Mellero.Common.Resource
{
    public enum ResourceSource
    {
        User,
        System,
        DLC,
    }

    // 素材の出どころ (ユーザー / システム / DLC)
    public class ResourceItem : RomItem
    {
        /// <summary>
        /// Defaults to User, so an entry written without a source counts as a user resource.
        /// </summary>
        public ResourceSource source = ResourceSource.User;
        public Guid dlcGuid;

        public bool isSystemResource()
        {
            return source == ResourceSource.System;
        }

        public bool isDLCResource()
        {
            return source == ResourceSource.DLC;
        }
    }

    public partial class GfxResourceBase
    {
        public string category = "";
        public bool distantView;
    }

    public partial class ResourceRef
    {
        public Guid getGuid()
        {
            return guId;
        }

        public void setGuid(Guid guid)
        {
            guId = guid;
        }

        /// <summary>
        /// A null resource clears the reference to Guid.Empty instead of throwing.
        /// </summary>
        public void setResource(RomItem res)
        {
            guId = res == null ? Guid.Empty : res.guId;
        }
    }

    // 2D キャラクターの帯画像 (4 方向か 8 方向のコマを縦に並べる)
    public class Character2DAnimSet : GfxResourceBase
    {
        public enum DisplayType
        {
            Normal,
            Animation,
        }

        public enum DirectionType
        {
            Vertical,
            Quad,
            Octa,
        }

        public DisplayType displayType = DisplayType.Normal;
        public DirectionType directionType = DirectionType.Vertical;
        [XmlArrayItem("anim")]
        public List<Character2DAnimSet> subItemList = new List<Character2DAnimSet>();

        public DisplayType getDisplayType()
        {
            return displayType;
        }
    }

    public partial class Texture
    {
        public bool Srgb;
    }

    public partial class Icon
    {
        public int DivideX = 1;
        public int DivideY = 1;
        public int width;
        public int height;

        /// <summary>
        /// XmlIgnore keeps this read-only alias of path out of the file, so only path is stored.
        /// </summary>
        [XmlIgnore]
        public string SourcePath
        {
            get
            {
                return path;
            }
        }

        /// <summary>
        /// Records only the image's pixel size; DivideX and DivideY are left unchanged.
        /// </summary>
        public void SetSize(System.Drawing.Image image)
        {
            width = image.Width;
            height = image.Height;
        }
    }

    public partial class SliceAnimationSet
    {
        public string getCategory()
        {
            return category;
        }

        // 旧 Face を 1 コマのアニメーションセットにする
        public static SliceAnimationSet convert(Face face)
        {
            // A face with no path gives null, and nothing is added to the catalog.
            if (face == null || string.IsNullOrEmpty(face.path))
                return null;
            var set = new SliceAnimationSet();
            // The set reuses the face's guid, while the texture gets a fresh one from
            // Guid.NewGuid.
            set.guId = face.guId;
            set.name = face.name;
            set.path = face.path;
            var tex = new Texture();
            tex.guId = Guid.NewGuid();
            tex.name = face.name;
            tex.path = face.path;
            // With no catalog loaded, the ?. skips both additions and the set is only returned.
            Catalog.sInstance?.addItem(tex);
            var item = new Item();
            item.name = face.name;
            // setResource stores only the texture's guid, so the frame reaches the texture through
            // a catalog lookup.
            item.texture.setResource(tex);
            set.items.Add(item);
            Catalog.sInstance?.addItem(set);
            return set;
        }
    }

    public partial class NSprite
    {
        public Guid srcGuid;

        public NSprite()
        {
        }

        public NSprite(Effect effect)
        {
            // The effect's guid goes into srcGuid, not guId, together with its name, path and
            // source fields.
            srcGuid = effect.guId;
            name = effect.name;
            path = effect.path;
            source = effect.source;
            dlcGuid = effect.dlcGuid;
        }
    }

    // 旧形式のエフェクトと顔グラフィック
    public class Effect : GfxResourceBase
    {
    }

    public class Face : GfxResourceBase
    {
    }
}
