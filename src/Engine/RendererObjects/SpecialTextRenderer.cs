/*
 * Renders a menu item whose text a GameContentCreator resolves against game data into a
 * RenderContent, which may carry display text, party and reserve images, chip icons, thumbnails
 * and a map renderer. ChangeText, CreateSpecialRenderObject and UpdateGameContent each build a
 * RenderContent, release whichever one is dropped, and set Drawable only when the kept content
 * reports IsContentIncluded. DrawCallback does nothing until one of them has run. Each update
 * refreshes only the display text and rebuilds fully when the linked menu container changes page.
 * The draw pass lays out text lines top-down, then draws every image at the resulting position.
 */
using System;
using SharpKmyGfx;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using System.Diagnostics.Contracts;
using Mellero.Common;
using Mellero.Common.Rom;
using Mellero.Common.Resource;
using System.Diagnostics;

namespace Mellero.Engine
{
    class SpecialTextRenderer : AbstractRenderObject
    {
        /// <summary>
        /// エリアや装備の改行数
        /// [ポート注]しぶとく出現する.
        ///            影響範囲が一部分なら自分１人で改行処理をするべきである.
		///            本来ならクラス設計でどうとでもなる話である
        /// </summary>
        private const int EQUIP_ICON_AMOUNT = 6;

        /// <summary>
        /// Bundles the text, effect and layout switches for the constructor; the defaults are empty
        /// text, no effect, a single line and clipping on.
        /// </summary>
        internal class SpecialTextProperty
        {
            internal string Text { get; set; }
            internal MenuSettings.MenuItem.TextEffect TextEffect { get; set; }
            internal bool UseMultiLine { get; set; }

            internal bool UseClipRect { get; set; }

            internal SpecialTextProperty()
            {
                Text = string.Empty;
                TextEffect = MenuSettings.MenuItem.TextEffect.None;
                UseMultiLine = false;
                UseClipRect = true;
            }
            /// <summary>
            /// Chains to the default constructor and then overwrites all four values.
            /// </summary>
            internal SpecialTextProperty(string text, MenuSettings.MenuItem.TextEffect textEffect, bool useMultiLine, bool useClipRect) : this()
            {
                Text = text;
                TextEffect = textEffect;
                UseMultiLine = useMultiLine;
                UseClipRect = useClipRect;
            }
        }

        /// <summary>
        /// Reset to false at the start of every rebuild and by Release; set to true only when the
        /// content built or kept reports IsContentIncluded.
        /// </summary>
        internal bool Drawable { get; private set; }
        private GameMain gameMain;

        Catalog catalog;
        Vector2 offset = Vector2.Zero;
        TextDrawer textDrawer;
        SharpKmyGfx.Font font;
        string text;
        string[] texts;
        Color color;
        float textScale;
        TextDrawer.VerticalAlignment verticalAlignment;
        TextDrawer.HorizontalAlignment horizontalAlignment;
        MenuSettings.MenuItem.TextEffect textEffect;
        /// <summary>
        /// After SetContentPropery at most one of menuSubContainer and renderPanel is non-null, and
        /// that one supplies the ContentIndex and ContentPage given to gameContentCreator.
        /// </summary>
        MenuSubContainer menuSubContainer;
        RenderPanel renderPanel;

        GameContentCreator gameContentCreator;
        GameContentCreator.RenderContent renderContent;
        /// <summary>
        /// Holds the game data last passed to UpdateGameContent; ChangeText,
        /// CreateSpecialRenderObject and UpdateCallback build from it.
        /// </summary>
        GameContent currentGameContent;
        bool useMultiLine;
        bool useClipRect;

        internal SpecialTextRenderer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, RenderProperty renderProperty, MenuSettings.MenuItem.Origin origin, SpecialTextProperty specialTextProperty, bool isPreview) : base(Guid.Empty, parent, renderProperty)
        {
            this.gameMain = gameMain;
            this.catalog = catalog;
            Drawable = false;
            // The content creator is made once here and kept for the node's life, while
            // renderContent stays null until a build method runs.
            this.gameContentCreator = new GameContentCreator(gameMain, catalog, 0, 0, this, isPreview);
            this.renderContent = null;

            this.offset = renderProperty.Offset;
            this.textDrawer = new TextDrawer(0);
            // Text always uses the shared large font, so its size is controlled only through the
            // scale.
            this.font = Graphics.sInstance.mLargeFont;
            this.text = specialTextProperty.Text;
            this.texts = null;
            this.color = renderProperty.Color;
            // The text scale is one third of the property's horizontal scale, e.g. Scale.X = 1.5
            // gives 0.5; the vertical scale is not used for text.
            this.textScale = renderProperty.Scale.X * 0.33333334f;
            // Maps each of the nine origins to a vertical and horizontal alignment pair; any other
            // value leaves both fields at their defaults.
            switch (origin)
            {
                case MenuSettings.MenuItem.Origin.TopLeft:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Top;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
                    break;

                case MenuSettings.MenuItem.Origin.TopCenter:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Top;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
                    break;

                case MenuSettings.MenuItem.Origin.TopRight:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Top;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
                    break;

                case MenuSettings.MenuItem.Origin.CenterLeft:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Center;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
                    break;

                case MenuSettings.MenuItem.Origin.Center:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Center;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
                    break;

                case MenuSettings.MenuItem.Origin.CenterRight:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Center;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
                    break;

                case MenuSettings.MenuItem.Origin.BottomLeft:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Left;
                    break;

                case MenuSettings.MenuItem.Origin.BottomCenter:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Center;
                    break;

                case MenuSettings.MenuItem.Origin.BottomRight:
                    this.verticalAlignment = TextDrawer.VerticalAlignment.Bottom;
                    this.horizontalAlignment = TextDrawer.HorizontalAlignment.Right;
                    break;
            }
            this.textEffect = specialTextProperty.TextEffect;
            this.menuSubContainer = null;
            this.renderPanel = null;

            this.currentGameContent = new GameContent();
            this.useMultiLine = specialTextProperty.UseMultiLine;
            this.useClipRect = specialTextProperty.UseClipRect;
        }

        /// <summary>
        /// Copies this renderer's stored color and offset onto the base property, so a property
        /// built from this node keeps them.
        /// </summary>
        internal override RenderProperty CreateRenderProperty()
        {
            var renderProperty = base.CreateRenderProperty();
            renderProperty.Color = this.color;
            renderProperty.Offset = this.offset;

            return renderProperty;
        }

        protected override void UpdateCallback()
        {
            // The map renderer, when present, is advanced once per update before any content
            // refresh.
            if (renderContent != null && renderContent.MapRenderer != null)
            {
                renderContent.MapRenderer.Update();
            }

            if (this.gameContentCreator != null)
            {
                if (this.menuSubContainer != null)
                {
                    // The content index follows the container's selection on every update. A page
                    // change triggers a full rebuild, which also stores the new page so the next
                    // update compares equal.
                    gameContentCreator.ContentIndex = menuSubContainer.MenuIndex;
                    if (gameContentCreator.ContentPage != menuSubContainer.Page)
                    {
                        CreateSpecialRenderObject();
                    }
                }

                // Each update re-resolves the text against the current game data. Only a non-empty
                // result replaces the shown text, so an empty one keeps the previous text, and
                // images are not refreshed here.
                var copiedRenderContent = gameContentCreator.CreateUpdateItem(text, currentGameContent);
                if (!string.IsNullOrEmpty(copiedRenderContent.DrawText) && renderContent != null)
                {
                    renderContent.DrawText = copiedRenderContent.DrawText;
                }
            }
        }

        protected override void DrawCallback()
        {
            if (this.renderContent == null)
            {
                return;
            }

            var position = this.GetRenderPosition();
            position += this.offset;
            var size = this.GetScaledSizeWithoutMyself();

            float alpha = this.GetRenderAlpha();
            Color color = this.color * alpha;
            var cliprect = this.GetClipRectAngle();
            if (!this.useClipRect)
            {
                cliprect = new Rectangle(0, 0, 10000, 10000);
            }

            // レンダリング時に色の変更があるなら適用する
            if (this.overrideRenderColor.HasValue)
            {
                color = overrideRenderColor.Value * alpha;
            }

            // Text scale combines textScale with the parent's horizontal scale, e.g. 0.5 * 2 =
            // 1.0.
            float scale = this.textScale * GetRenderScaleWithoutMyself().X;
            // The lines are split again on every draw, so width or scale changes take effect at
            // once; an empty DrawText skips text and leaves the position unchanged.
            if (!string.IsNullOrEmpty(renderContent.DrawText))
            {
                // テキストの初期化
                InitializeText();

                // Lines are drawn top to bottom, each starting at the position left by the
                // previous one.
                foreach (string text in texts)
                {
                    float padding;
                    // None and Shadow draw in a single color, while Outline uses DrawString with
                    // the same arguments.
                    switch (textEffect)
                    {
                        case MenuSettings.MenuItem.TextEffect.None:
                            textDrawer.DrawStringSoloColor(this.font, text, position, size, this.horizontalAlignment, this.verticalAlignment, color, cliprect, scale);
                            break;

                        case MenuSettings.MenuItem.TextEffect.Outline:
                            textDrawer.DrawString(this.font, text, position, size, this.horizontalAlignment, this.verticalAlignment, color, cliprect, scale);
                            break;

                        case MenuSettings.MenuItem.TextEffect.Shadow:
                            // The shadow is black at half the current alpha, drawn 3 * scale
                            // pixels right and down before the main text so the text covers it.
                            Color shadowColor = new Color(0, 0, 0, alpha / 2);
                            textDrawer.DrawStringSoloColor(this.font, text, position + new Vector2(3 * scale, 3 * scale), size, this.horizontalAlignment, this.verticalAlignment, shadowColor, cliprect, scale);
                            textDrawer.DrawStringSoloColor(this.font, text, position, size, this.horizontalAlignment, this.verticalAlignment, color, cliprect, scale);
                            break;

                        // Mask and MaskShadow draw nothing yet still advance the line position
                        // below; any other unlisted effect trips a debug assertion.
                        case MenuSettings.MenuItem.TextEffect.Mask:
                            break;

                        case MenuSettings.MenuItem.TextEffect.MaskShadow:
                            break;

                        default:
                            Debug.Assert(false);
                            break;
                    }

                    // Each line moves the position down by its measured height times the scale,
                    // e.g. 30 * 0.5 = 15 pixels; the images drawn below start from this shifted
                    // position.
                    padding = textDrawer.MeasureString(this.font, text).Y * scale;
                    position.Y += padding;
                }
            }

            // 画像の描画
            if (renderContent.PartyImageId != null)
            {
                // Fits the party image into the frame while keeping its aspect ratio. For example,
                // a 200x100 image in a 100x100 frame gets height 100 * 0.5 = 50 and moves down
                // (100 - 50) / 2 = 25.
                float iw = Graphics.GetImageWidth(renderContent.PartyImageId);
                float ih = Graphics.GetImageHeight(renderContent.PartyImageId);
                float imageRatio = 1.0f;
                if (iw > ih)
                {
                    // 横に長い画像の場合はアスペクト比を元にリサイズする
                    imageRatio = ih / iw;
                    size.Y = size.X * imageRatio;

                    float padding = size.X - size.Y;
                    position.Y += padding / 2.0f;
                }
                else
                {
                    // 縦に長い画像の場合はアスペクト比を元にリサイズする
                    imageRatio = iw / ih;
                    // Square images also take this branch, with ratio 1 and no shift; a 100x200
                    // image in a 100x100 frame becomes 50 wide and moves right 25.
                    size.X = size.Y * imageRatio;

                    float padding = size.Y - size.X;
                    position.X += padding / 2.0f;

                }
                // The adjusted position and size remain in effect for every thumbnail, icon and
                // reserve image drawn after this.
                var rect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
                var texturerect = new Rectangle(1, 1, Graphics.GetImageWidth(renderContent.PartyImageId), Graphics.GetImageHeight(renderContent.PartyImageId));
                Graphics.DrawImage(renderContent.PartyImageId, rect, texturerect, cliprect, color, 1);
            }
            // Thumbnails are passed to DrawThumbnail whether or not a party image exists, using
            // the current position, size, clip rectangle and color.
            Graphics.DrawThumbnail(renderContent.PartyThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);
            if (renderContent.PartyIconImageId != null)
            {
                // Chip icons take their cell coordinates from the matching icon field and the
                // color as separate components; no clip rectangle is passed to them.
                Graphics.DrawChipImageSpecifiedSize(renderContent.PartyIconImageId, (int)position.X, (int)position.Y, (int)renderContent.PartyImageIcon.x, (int)renderContent.PartyImageIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }
            Graphics.DrawThumbnail(renderContent.PartyIconThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);

            if (renderContent.ItemIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.ItemIconImageId, (int)position.X, (int)position.Y, (int)renderContent.ItemIcon.x, (int)renderContent.ItemIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }
            Graphics.DrawThumbnail(renderContent.ItemIconThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);

            if (renderContent.SkillIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.SkillIconImageId, (int)position.X, (int)position.Y, (int)renderContent.SkillIcon.x, (int)renderContent.SkillIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }

            if(renderContent.EquipmentIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.EquipmentIconImageId, (int)position.X, (int)position.Y, (int)renderContent.EquipmentIcon.x, (int)renderContent.EquipmentIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }

            if(renderContent.EquipmentItemIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.EquipmentItemIconImageId, (int)position.X, (int)position.Y, (int)renderContent.EquipmentItemIcon.x, (int)renderContent.EquipmentItemIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }
            Graphics.DrawThumbnail(renderContent.EquipmentItemIconThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);

            if (renderContent.ConditionIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.ConditionIconImageId, (int)position.X, (int)position.Y, (int)renderContent.ConditionIcon.x, (int)renderContent.ConditionIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }
            Graphics.DrawThumbnail(renderContent.ConditionIconThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);

            // The map renderer draws itself without the position, size or color computed here.
            if (renderContent.MapRenderer != null)
            {
                renderContent.MapRenderer.Draw();
            }
            // 画像の描画
            if (renderContent.ReserveImageId != null)
            {
                // The reserve image repeats the aspect fit, starting from whatever size and
                // position the party image step left behind.
                float iw = Graphics.GetImageWidth(renderContent.ReserveImageId);
                float ih = Graphics.GetImageHeight(renderContent.ReserveImageId);
                float imageRatio = 1.0f;
                if (iw > ih)
                {
                    // 横に長い画像の場合はアスペクト比を元にリサイズする
                    imageRatio = ih / iw;
                    size.Y = size.X * imageRatio;

                    float padding = size.X - size.Y;
                    position.Y += padding / 2.0f;
                }
                else
                {
                    // 縦に長い画像の場合はアスペクト比を元にリサイズする
                    imageRatio = iw / ih;
                    size.X = size.Y * imageRatio;

                    float padding = size.Y - size.X;
                    position.X += padding / 2.0f;

                }
                var rect = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y);
                var texturerect = new Rectangle(1, 1, Graphics.GetImageWidth(renderContent.ReserveImageId), Graphics.GetImageHeight(renderContent.ReserveImageId));
                Graphics.DrawImage(renderContent.ReserveImageId, rect, texturerect, cliprect, color, 1);
            }
            Graphics.DrawThumbnail(renderContent.ReserveThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);
            if (renderContent.ReserveIconImageId != null)
            {
                Graphics.DrawChipImageSpecifiedSize(renderContent.ReserveIconImageId, (int)position.X, (int)position.Y, (int)renderContent.ReserveImageIcon.x, (int)renderContent.ReserveImageIcon.y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
            }
            Graphics.DrawThumbnail(renderContent.ReserveIconThumbnail, (int)position.X, (int)position.Y, (int)size.X, (int)size.Y, cliprect, color);
        }

        internal override void Release()
        {
            // Drawable is cleared first, and the content is released and dropped before the base
            // class releases the rest.
            this.Drawable = false;
            if (renderContent != null)
            {
                renderContent.Release();
                renderContent = null;
            }

            base.Release();
        }

        /// <summary>
        /// Copies the container's index, page and page size into the creator; maximumContent is
        /// only passed on to the children.
        /// </summary>
        internal override void ConfigureContentProperty(int maximumContent)
        {
            if (this.menuSubContainer != null)
            {
                gameContentCreator.ContentIndex = this.menuSubContainer.MenuIndex;
                gameContentCreator.ContentPage = this.menuSubContainer.Page;
                gameContentCreator.OnePageContenAmount = this.menuSubContainer.OnePageContenAmount;
            }
            foreach (var child in Children)
            {
                child.ConfigureContentProperty(maximumContent);
            }
        }

        /// <summary>
        /// Rebuilds the content for new text against the last stored game data. The old content is
        /// released first, and when there is no creator the method stops after that.
        /// </summary>
        internal void ChangeText(string text)
        {
            this.Drawable = false;
            this.text = text;
            if (renderContent != null)
            {
                renderContent.Release();
            }

            if (gameContentCreator == null)
            {
                return;
            }

            renderContent = gameContentCreator.Create(text, currentGameContent);
            if (renderContent.IsContentIncluded())
            {
                Drawable = true;
            }
        }

        /// <summary>
        /// コンポーネント枠の表示サイズを返す。サイズ変更を考慮するNOTE: 但し自身のスケールを考慮しない
        /// </summary>
        /// <returns>コンポーネント枠の大きさ</returns>
        internal Vector2 GetScaledSizeWithoutMyself()
        {
            // For example, Size 200x50 under a parent scale of 1.5 gives 300x75.
            Vector2 renderScaleWithoutMyself = this.GetRenderScaleWithoutMyself();
            return new Vector2(
                this.Size.X * renderScaleWithoutMyself.X,
                this.Size.Y * renderScaleWithoutMyself.Y);
        }

        /// <summary>
        /// レンダリング用のスケールを取得する。NOTE: 親も含む
        /// </summary>
        /// <returns>レンダリング用のスケール値</returns>
        private Vector2 GetRenderScaleWithoutMyself()
        {
            // A node without a parent gets a scale of 1 on both axes.
            Vector2 renderScale = Vector2.One;
            if (this.Parent != null)
            {
                renderScale *= this.Parent.GetRenderScale();
            }

            return renderScale;
        }

        internal void SetContentPropery(AbstractRenderObject menuSubContainer, AbstractRenderObject renderPanel)
        {
            this.menuSubContainer = null;
            this.renderPanel = null;

            // A target that is not a MenuSubContainer is retried through its parent, one level
            // only.
            if (menuSubContainer != null)
            {
                this.menuSubContainer = menuSubContainer as MenuSubContainer;

                // たまにコンテナの親が取れてしまう.
                if (this.menuSubContainer == null && menuSubContainer.Parent != null)
                {
                    this.menuSubContainer = menuSubContainer.Parent as MenuSubContainer;
                }
            }

            // Finding a container ends the lookup, so renderPanel stays null and the container
            // alone drives index and page.
            if (this.menuSubContainer != null)
            {
                return;
            }

            this.renderPanel = renderPanel as RenderPanel;
        }
        internal void CreateSpecialRenderObject()
        {
            this.Drawable = false;
            if (this.renderContent != null)
            {
                this.renderContent.Release();
            }

            if (this.gameContentCreator == null)
            {
                return;
            }

            // A container supplies both index and page, and a render panel supplies its index with
            // page 0. With neither, the creator keeps its previous index and page.
            if (this.menuSubContainer != null)
            {
                this.gameContentCreator.ContentIndex = this.menuSubContainer.MenuIndex;
                this.gameContentCreator.ContentPage = this.menuSubContainer.Page;
            }
            else if (this.renderPanel != null)
            {
                gameContentCreator.ContentIndex = this.renderPanel.MenuIndex;
                gameContentCreator.ContentPage = 0;
            }

            this.renderContent = this.gameContentCreator.Create(text, this.currentGameContent);
            if (this.renderContent.IsContentIncluded())
            {
                Drawable = true;
            }
        }

        /// <summary>
        /// Must run before DrawCallback reads texts, which is null until the first call. With
        /// multiline on, DrawText is wrapped to the frame width in pixels at the current text
        /// scale; otherwise it stays one line.
        /// </summary>
        internal void InitializeText()
        {
            Vector2 size = GetScaledSizeWithoutMyself();
            float scale = this.textScale * GetRenderScaleWithoutMyself().X;
            if (useMultiLine)
            {
                texts = MessageWindow.SplitStringInnerWidth(renderContent.DrawText, (int)size.X, textDrawer, scale, font);
            }
            else
            {
                texts = new string[] { this.renderContent.DrawText };
            }
        }

        internal override void UpdateGameContent(GameContent gameContent)
        {
            // Drawable is cleared and the new game data is stored before rebuilding, so later
            // updates and rebuilds use it; renderContent must already exist, since the branch
            // below reads it directly.
            this.Drawable = false;

            currentGameContent = gameContent;
            // With a thumbnail, new content is built anyway but kept only when its thumbnail GUID
            // differs; otherwise the new one is released and the existing content, with its loaded
            // thumbnail, stays.
            if (renderContent.IsIncludedThumbnail())
            {
                // サムネイル参照時は「古いコンテンツ」と「新しいコンテンツ」でGuidを比較する
                // 違う場合のみ更新するようにする
                GameContentCreator.RenderContent newRenderContent = gameContentCreator.Create(text, gameContent);
                if (renderContent.GetThumbnailGuid() == newRenderContent.GetThumbnailGuid())
                {
                    // 新しいほうを破棄
                    newRenderContent.Release();
                }
                else
                {
                    // 情報を更新
                    renderContent?.Release();
                    // The old content is released before the swap, so its resources are freed only
                    // when it is actually replaced.
                    renderContent = newRenderContent;
                }
                if (renderContent.IsContentIncluded())
                {
                    Drawable = true;
                }
            }
            else
            {
                // Without a thumbnail, the content is always rebuilt from the new game data.
                if (renderContent != null)
                {
                    renderContent.Release();
                }
                renderContent = gameContentCreator.Create(text, gameContent);
                if (renderContent.IsContentIncluded())
                {
                    Drawable = true;
                }
            }

            // The new game data is passed to every child whether or not this node's content
            // changed.
            foreach (var child in Children)
            {
                child.UpdateGameContent(gameContent);
            }
        }
    }
}
