/*
 * Builds per-entry render data for text-driven menu content. Subclasses implement Create and
 * CreateUpdateItem and fill a RenderContent through the protected Set helpers. Those helpers
 * resolve images from the menu window's party and reserve lists, from cast faces and icons, or
 * from item, equipment and condition models through the catalog. Each helper either loads a
 * texture with Graphics.LoadImage or falls back to a Thumbnail, and returns whether either was
 * set. A Thumbnail requests a size-keyed texture from ThumbnailManager on first use and hands it
 * out once created. RenderContent.Release undoes the loads and thumbnail requests.
 */
using Mellero.Common;
using Mellero.Common.GameData; using Hero = Mellero.Common.GameData.Hero;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// Base for creators that turn a text string into a RenderContent while carrying the game, the
    /// catalog and the entry's index and page.
    /// </summary>
    abstract internal class AbstractContentCreatorFromText
    {
        /// <summary>
        /// Source of live party data and of the map scene's menu window; the party and index
        /// helpers dereference it, so it must be set through the full constructor before they run.
        /// </summary>
        protected GameMain gameMain = null;

        /// <summary>
        /// Resolves guids to animation sets, textures and graphic resources in the Cast, item and
        /// condition helpers; the save-data party helper uses gameMain.catalog instead.
        /// </summary>
        protected Catalog catalog = null;

        protected SpecialTextRenderer specialTextRenderer;

        /// <summary>
        /// ContentIndex and ContetnPage are set by the full constructor, while OnePageContenAmount
        /// is never assigned here and stays 0 until a caller sets it.
        /// </summary>
        internal int ContentIndex { get; set; }
        internal int ContetnPage { get; set; }
        internal int OnePageContenAmount { get; set; }
        /// <summary>
        /// Implementations build the RenderContent for one entry from its text, filling image
        /// fields with the Set helpers below.
        /// </summary>
        internal abstract RenderContent Create(string text, AbstractRenderObject.GameContent gameContent);
        /// <summary>
        /// Counterpart of Create used when an existing entry is rebuilt; it has the same inputs and
        /// result type.
        /// </summary>
        internal abstract RenderContent CreateUpdateItem(string text, AbstractRenderObject.GameContent gameContent);

        /// <summary>
        /// Resets every reference to null and both counters to 0; the full constructor chains here
        /// first and then overwrites them.
        /// </summary>
        protected AbstractContentCreatorFromText()
        {
            this.gameMain = null;
            this.catalog = null;
            this.ContentIndex = 0;
            this.ContetnPage = 0;
            this.specialTextRenderer = null;
        }

        internal AbstractContentCreatorFromText(GameMain gameMain, Catalog catalog, int contentIndex, int page, SpecialTextRenderer specialTextRenderer) : this()
        {
            this.gameMain = gameMain;
            this.catalog = catalog;
            this.ContentIndex = contentIndex;
            this.ContetnPage = page;
            this.specialTextRenderer = specialTextRenderer;
        }

        /// <summary>
        /// Produces the leader image for a saved party. Before touching the menu it captures the
        /// current party and the menu's partyChars array, because the RefreshPartyChr call for the
        /// saved party receives that array.
        /// </summary>
        protected bool SetPartyThumbnail(RenderContent inResult, GameDataManager savedata)
        {
            Party tmpBeforePartyPl = this.gameMain.data.party;
            var beforePartyInfo = this.gameMain.mapScene?.menuWindow?.Res?.partyChars;
            // savePlayerInfo holds the image list built for the saved party; it is null whenever
            // the map scene or the menu window is missing.
            var savePlayerInfo = this.gameMain.mapScene?.menuWindow?.RefreshPartyChr(savedata.party, this.gameMain.mapScene?.menuWindow?.Res.partyChars);
            // After the saved party is processed, partyChars is rebuilt from the live party and
            // the array captured earlier, but only when the menu's resource exists.
            if (null != this.gameMain.mapScene?.menuWindow?.Res)
            {
                this.gameMain.mapScene.menuWindow.Res.partyChars = this.gameMain.mapScene?.menuWindow?.RefreshPartyChr(tmpBeforePartyPl, beforePartyInfo);
            }
            // Whether the live party has a Trainer decides the source. Without one, the first
            // saved entry's image is used. With one, the first frame texture of the face animation
            // set of saved member 0 is used.
            Hero hero = this.gameMain.data.party.Trainer;
            if (null == hero)
            {
                inResult.PartyImageId = savePlayerInfo?[0].image;
            }
            else
            {
                var animationSet = this.gameMain.catalog.getItemFromGuid(savedata.party.getMemberFace(0)) as SliceAnimationSet;
                if (null != animationSet)
                {
                    inResult.PartyImageId = animationSet.items[0].texture.getResource(null) as Texture;
                }
            }
            // Falls back to a thumbnail of the matching graphic when no texture was found. The
            // result is false only when neither a texture nor a thumbnail could be made.
            if (null == inResult.PartyImageId)
            {
                if (null == hero)
                {
                    inResult.PartyThumbnail = Thumbnail.create(savePlayerInfo?[0].graphic, false);
                }
                else
                {
                    inResult.PartyThumbnail = Thumbnail.create(this.gameMain.catalog.getItemFromGuid<GfxResourceBase>(savedata.party.getMemberGraphic(0)), false);
                }
                return (null != inResult.PartyThumbnail);
            }
            else
            {
                // A found texture is loaded here, and RenderContent.Release later unloads it.
                Graphics.LoadImage(inResult.PartyImageId);
            }

            return true;
        }

        /// <summary>
        /// Takes the leader image from the menu's existing partyChars entry. It returns false when
        /// the menu resource is missing or the index is outside the array; for example, index 3 on
        /// a three-entry array gives false.
        /// </summary>
        protected bool SetPartyThumbnail(RenderContent inResult, int inImageInstanceIndex)
        {
            if (this.gameMain.mapScene?.menuWindow?.Res?.partyChars is CommonWindow.ImageInstance[] imageInstance && 0 <= inImageInstanceIndex && inImageInstanceIndex < imageInstance.Length)
            {
                inResult.PartyImageId = imageInstance[inImageInstanceIndex].image;
                // An entry without a texture falls back to a thumbnail of its graphic.
                if (null == inResult.PartyImageId)
                {
                    inResult.PartyThumbnail = Thumbnail.create(imageInstance[inImageInstanceIndex].graphic, false);
                    return (null != inResult.PartyThumbnail);
                }
                else
                {
                    Graphics.LoadImage(inResult.PartyImageId);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the first frame of the cast's face animation set as a texture and otherwise a
        /// thumbnail of the cast's Graphic. If the face isn't an animation set, PartyImageId keeps
        /// its prior value, which is null on a fresh RenderContent, so the thumbnail path runs.
        /// </summary>
        protected bool SetPartyThumbnail(RenderContent inResult, Cast inCast)
        {
            if (null == inCast)
            {
                return false;
            }

            var animationSet = catalog.getItemFromGuid(inCast.face) as SliceAnimationSet;
            if (null != animationSet)
            {
                inResult.PartyImageId = animationSet.items[0].texture.getResource(null) as Texture;
            }

            if (null == inResult.PartyImageId)
            {
                inResult.PartyThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inCast.Graphic), false);
                return (null != inResult.PartyThumbnail);
            }
            else
            {
                Graphics.LoadImage(inResult.PartyImageId);
            }

            return true;
        }

        /// <summary>
        /// The cast's icon guid is looked up as a Texture. When that lookup fails, the icon
        /// reference stays stored and the cast's Graphic is used for a thumbnail.
        /// </summary>
        protected bool SetPartyIconThumbnail(RenderContent inResult, Cast inCast)
        {
            if (null == inCast)
            {
                return false;
            }

            inResult.PartyImageIcon = inCast.icon;
            inResult.PartyIconImageId = catalog.getItemFromGuid(inResult.PartyImageIcon.guId) as Texture;
            if (null == inResult.PartyIconImageId)
            {
                inResult.PartyIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inCast.Graphic), false);
                return (null != inResult.PartyIconThumbnail);
            }
            else
            {
                Graphics.LoadImage(inResult.PartyIconImageId);
            }

            return true;
        }

        /// <summary>
        /// Here the model thumbnail comes first, the reverse of the cast helpers. The icon texture
        /// is tried only when the model resolves to no graphic. The result is true if either source
        /// succeeded.
        /// </summary>
        protected bool SetItemIconThumbnail(RenderContent inResult, NItem inItem)
        {
            if (null == inItem)
            {
                return false;
            }

            inResult.ItemIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inItem.model), false);
            if (null == inResult.ItemIconThumbnail)
            {
                // The icon reference is stored even when its texture lookup then fails; such a
                // result alone does not count in IsContentIncluded.
                inResult.ItemIcon = inItem.Icon;
                inResult.ItemIconImageId = catalog.getItemFromGuid(inResult.ItemIcon.guId) as Texture;
                if (null != inResult.ItemIconImageId)
                {
                    Graphics.LoadImage(inResult.ItemIconImageId);
                    return true;
                }
            }

            return (null != inResult.ItemIconThumbnail);
        }

        /// <summary>
        /// Same model-first, icon-second order as the item helper, writing to the equipment-item
        /// fields.
        /// </summary>
        protected bool SetEquipmentItemIconThumbnail(RenderContent inResult, NItem inEquipment)
        {
            if (null == inEquipment)
            {
                return false;
            }

            inResult.EquipmentItemIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inEquipment.model), false);
            if (null == inResult.EquipmentItemIconThumbnail)
            {
                inResult.EquipmentItemIcon = inEquipment.Icon;
                inResult.EquipmentItemIconImageId = catalog.getItemFromGuid(inResult.EquipmentItemIcon.guId) as Texture;
                if (null != inResult.EquipmentItemIconImageId)
                {
                    Graphics.LoadImage(inResult.EquipmentItemIconImageId);
                    return true;
                }
            }

            return (null != inResult.EquipmentItemIconThumbnail);
        }

        /// <summary>
        /// Same model-first, icon-second order, writing to the condition fields.
        /// </summary>
        protected bool SetConditionIconThumbnail(RenderContent inResult, Condition inCondition)
        {
            if (null == inCondition)
            {
                return false;
            }

            inResult.ConditionIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inCondition.model), false);
            if (null == inResult.ConditionIconThumbnail)
            {
                inResult.ConditionIcon = inCondition.icon;
                inResult.ConditionIconImageId = catalog.getItemFromGuid(inResult.ConditionIcon.guId) as Texture;
                if (null != inResult.ConditionIconImageId)
                {
                    Graphics.LoadImage(inResult.ConditionIconImageId);
                    return true;
                }
            }

            return (null != inResult.ConditionIconThumbnail);
        }

        /// <summary>
        /// Reserve counterpart of the party index helper, reading reserveChars and writing the
        /// Reserve fields; it gives false for a missing menu or an out-of-range index.
        /// </summary>
        protected bool SetReserveThumbnail(RenderContent inResult, int inImageInstanceIndex)
        {
            if (this.gameMain.mapScene?.menuWindow?.Res?.reserveChars is CommonWindow.ImageInstance[] imageInstance && 0 <= inImageInstanceIndex && inImageInstanceIndex < imageInstance.Length)
            {
                inResult.ReserveImageId = imageInstance[inImageInstanceIndex].image;
                if (null == inResult.ReserveImageId)
                {
                    inResult.ReserveThumbnail = Thumbnail.create(imageInstance[inImageInstanceIndex].graphic, false);
                    return (null != inResult.ReserveThumbnail);
                }
                else
                {
                    Graphics.LoadImage(inResult.ReserveImageId);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reserve counterpart of the cast face helper, with the same face-then-Graphic fallback.
        /// </summary>
        protected bool SetReserveThumbnail(RenderContent inResult, Cast inCast)
        {
            if (null == inCast)
            {
                return false;
            }

            var animationSet = catalog.getItemFromGuid(inCast.face) as SliceAnimationSet;
            if (null != animationSet)
            {
                inResult.ReserveImageId = animationSet.items[0].texture.getResource(null) as Texture;
            }

            if (null == inResult.ReserveImageId)
            {
                inResult.ReserveThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inCast.Graphic), false);
                return (null != inResult.ReserveThumbnail);
            }
            else
            {
                Graphics.LoadImage(inResult.ReserveImageId);
            }

            return true;
        }

        /// <summary>
        /// Reserve counterpart of the cast icon helper.
        /// </summary>
        protected bool SetReserveIconThumbnail(RenderContent inResult, Cast inCast)
        {
            if (null == inCast)
            {
                return false;
            }

            inResult.ReserveImageIcon = inCast.icon;
            inResult.ReserveIconImageId = catalog.getItemFromGuid(inResult.ReserveImageIcon.guId) as Texture;
            if (null == inResult.ReserveIconImageId)
            {
                inResult.ReserveIconThumbnail = Thumbnail.create(catalog.getItemFromGuid<GfxResourceBase>(inCast.Graphic), false);
                return (null != inResult.ReserveIconThumbnail);
            }
            else
            {
                Graphics.LoadImage(inResult.ReserveIconImageId);
            }

            return true;
        }

        /// <summary>
        /// Wraps one graphic and caches one ThumbnailManager request per requested size.
        /// </summary>
        internal class Thumbnail
        {
            private GfxResourceBase graphic;
            private bool isAnimation;
            /// <summary>
            /// Created only when the graphic is non-null and keyed by size, so 64x64 and 32x32 are
            /// separate requests.
            /// </summary>
            System.Collections.Generic.Dictionary<Vector2, common.ThumbnailManager.ThumbnailInfo> thumbnailInfoDic;

            /// <summary>
            /// Asynchronous lookup. The first call for a size registers a CreateThumbnail request
            /// and returns null. Later calls keep returning null until the request reports
            /// IsCreated, and only then do they give the texture, so callers must ask again on
            /// later frames.
            /// </summary>
            internal Texture GetTexture(Vector2 inSize)
            {
                if (null != thumbnailInfoDic)
                {
                    if (thumbnailInfoDic.ContainsKey(inSize))
                    {
                        common.ThumbnailManager.ThumbnailInfo thumbnailInfo = thumbnailInfoDic[inSize];
                        if (!thumbnailInfo.IsCreated)
                        {
                            // ここがnullを返しても、テクスチャが作られていないだけでしかない。
                            // 他の収録タイミングで作成されることを待てばいいだけなので、nullを返す場合がある
                            return null;
                        }

                        return thumbnailInfo.GetTexture();
                    }
                    else
                    {
                        // The new entry is only registered here; its texture becomes reachable on
                        // a later call for the same size.
                        thumbnailInfoDic.Add(inSize, common.ThumbnailManager.CreateThumbnail((int)inSize.X, (int)inSize.Y, this.graphic.guId, isAnimation));
                    }
                }

                return null;
            }

            /// <summary>
            /// Converts the integers to a Vector2, so GetTexture(64, 64) and GetTexture(new
            /// Vector2(64, 64)) share one cache entry.
            /// </summary>
            internal Texture GetTexture(int inWidth, int inHeight)
            {
                return GetTexture(new Vector2(inWidth, inHeight));
            }

            /// <summary>
            /// Private so that instances come only from create, which rejects a null graphic.
            /// </summary>
            private Thumbnail(GfxResourceBase inGraphic, bool inIsAnimation)
            {
                this.graphic = inGraphic;
                this.isAnimation = inIsAnimation;
                if (null != graphic)
                {
                    thumbnailInfoDic = new System.Collections.Generic.Dictionary<Vector2, common.ThumbnailManager.ThumbnailInfo>();
                }
            }

            /// <summary>
            /// Hands every size-keyed request back to ThumbnailManager; the dictionary entries
            /// themselves stay in place.
            /// </summary>
            public void Release()
            {
                foreach (System.Collections.Generic.KeyValuePair<Vector2, common.ThumbnailManager.ThumbnailInfo> info in thumbnailInfoDic)
                {
                    common.ThumbnailManager.ReleaseThumbnail(info.Value);
                }
            }

            /// <summary>
            /// Returns null for a null graphic, which the Set helpers read as no thumbnail
            /// available.
            /// </summary>
            public static Thumbnail create(GfxResourceBase inGraphic, bool inIsAnimation)
            {
                if (null != inGraphic)
                {
                    return new Thumbnail(inGraphic, inIsAnimation);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Everything one entry can draw: text, loaded textures, icon references, thumbnails and a
        /// map renderer. Each texture field set by a helper was passed to Graphics.LoadImage, and
        /// Release pairs that with UnloadImage.
        /// </summary>
        internal class RenderContent
        {
            internal string DrawText;
            internal Texture PartyImageId;
            internal Thumbnail PartyThumbnail;
            internal Icon.Ref PartyImageIcon;
            internal Texture PartyIconImageId;
            internal Thumbnail PartyIconThumbnail;
            internal Icon.Ref ItemIcon;
            internal Texture ItemIconImageId;
            internal Thumbnail ItemIconThumbnail;
            internal Icon.Ref SkillIcon;
            internal Texture SkillIconImageId;
            internal Icon.Ref EquipmentIcon;
            internal Texture EquipmentIconImageId;
            internal Icon.Ref EquipmentItemIcon;
            internal Texture EquipmentItemIconImageId;
            internal Thumbnail EquipmentItemIconThumbnail;
            internal Icon.Ref ConditionIcon;
            internal Texture ConditionIconImageId;
            internal Thumbnail ConditionIconThumbnail;
            internal MapRenderer MapRenderer;
            internal Texture ReserveImageId;
            internal Thumbnail ReserveThumbnail;
            internal Icon.Ref ReserveImageIcon;
            internal Texture ReserveIconImageId;
            internal Thumbnail ReserveIconThumbnail;

            /// <summary>
            /// Thumbnail fields are not listed because reference fields already default to null.
            /// </summary>
            internal RenderContent()
            {
                this.DrawText = null;
                this.PartyImageId = null;
                this.PartyImageIcon = null;
                this.PartyIconImageId = null;
                this.ItemIcon = null;
                this.ItemIconImageId = null;
                this.SkillIcon = null;
                this.SkillIconImageId = null;
                this.EquipmentIcon = null;
                this.EquipmentIconImageId = null;
                this.EquipmentItemIcon = null;
                this.EquipmentItemIconImageId = null;
                this.ConditionIcon = null;
                this.ConditionIconImageId = null;
                this.MapRenderer = null;
                this.ReserveImageId = null;
                this.ReserveImageIcon = null;
                this.ReserveIconImageId = null;
            }

            /// <summary>
            /// Unloads each non-null texture, releases the map renderer and every thumbnail, and
            /// clears text, icon references, the renderer and the thumbnails, in that order.
            /// </summary>
            internal void Release()
            {
                this.DrawText = null;

                if (null != this.PartyImageId)
                {
                    Graphics.UnloadImage(this.PartyImageId);
                }
                this.PartyImageIcon = null;
                if (null != this.PartyIconImageId)
                {
                    Graphics.UnloadImage(this.PartyIconImageId);
                }
                this.ItemIcon = null;
                if (null != this.ItemIconImageId)
                {
                    Graphics.UnloadImage(this.ItemIconImageId);
                }
                this.SkillIcon = null;
                if (null != this.SkillIconImageId)
                {
                    Graphics.UnloadImage(this.SkillIconImageId);
                }
                this.EquipmentIcon = null;
                if (null != this.EquipmentIconImageId)
                {
                    Graphics.UnloadImage(this.EquipmentIconImageId);
                }
                this.EquipmentItemIcon = null;
                if (null != this.EquipmentItemIconImageId)
                {
                    Graphics.UnloadImage(this.EquipmentItemIconImageId);
                }
                this.ConditionIcon = null;
                if (null != this.ConditionIconImageId)
                {
                    Graphics.UnloadImage(this.ConditionIconImageId);
                }
                this.MapRenderer?.Release();
                this.MapRenderer = null;

                if (null != this.ReserveImageId)
                {
                    Graphics.UnloadImage(this.ReserveImageId);
                }
                this.ReserveImageIcon = null;
                if (null != this.ReserveIconImageId)
                {
                    Graphics.UnloadImage(this.ReserveIconImageId);
                }

                this.PartyThumbnail?.Release();
                this.PartyThumbnail = null;
                this.PartyIconThumbnail?.Release();
                this.PartyIconThumbnail = null;

                this.ItemIconThumbnail?.Release();
                this.ItemIconThumbnail = null;
                this.EquipmentItemIconThumbnail?.Release();
                this.EquipmentItemIconThumbnail = null;
                this.ConditionIconThumbnail?.Release();
                this.ConditionIconThumbnail = null;
                this.ReserveThumbnail?.Release();
                this.ReserveThumbnail = null;
                this.ReserveIconThumbnail?.Release();
                this.ReserveIconThumbnail = null;
            }

            /// <summary>
            /// Reports true when text, any texture, any thumbnail or the map renderer is present.
            /// Icon references alone do not count, so an item whose icon lookup failed and that has
            /// no model thumbnail yields false.
            /// </summary>
            internal bool IsContentIncluded()
            {
                bool Result = false;

                if (null != this.DrawText)
                {
                    Result = true;
                }

                if (null != this.PartyImageId)
                {
                    Result = true;
                }
                if (null != this.PartyThumbnail)
                {
                    Result = true;
                }
                if (null != this.PartyIconImageId)
                {
                    Result = true;
                }
                if (null != this.PartyIconThumbnail)
                {
                    Result = true;
                }

                if (null != this.ItemIconImageId)
                {
                    Result = true;
                }
                if (null != this.ItemIconThumbnail)
                {
                    Result = true;
                }

                if (null != this.SkillIconImageId)
                {
                    Result = true;
                }

                if (null != this.EquipmentIconImageId)
                {
                    Result = true;
                }
                if (null != this.EquipmentItemIconImageId)
                {
                    Result = true;
                }
                if (null != this.EquipmentItemIconThumbnail)
                {
                    Result = true;
                }

                if (null != this.ConditionIconImageId)
                {
                    Result = true;
                }
                if (null != this.ConditionIconThumbnail)
                {
                    Result = true;
                }

                if (null != this.MapRenderer)
                {
                    Result = true;
                }

                if (null != this.ReserveImageId)
                {
                    Result = true;
                }
                if (null != this.ReserveThumbnail)
                {
                    Result = true;
                }
                if (null != this.ReserveIconImageId)
                {
                    Result = true;
                }
                if (null != this.ReserveIconThumbnail)
                {
                    Result = true;
                }

                return Result;
            }
        }
    }
}
