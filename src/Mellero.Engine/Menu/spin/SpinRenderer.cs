/*
 * Renders a spin selector that steps through a list of text entries with left and right touch
 * buttons, drawn over an optional background image. The constructor loads the three images from
 * the catalog, splits the option text into entries and builds an inner SpecialTextRenderer for the
 * current entry. Each update places the two button colliders from the current render position and
 * scale, then reads touch input to move Value by one and swap the displayed text. Drawing uses the
 * same position and scale, so each button image sits on its hit area. SetValue and AddValue let
 * other code move Value with the same clamping, and Release unloads the images the constructor
 * loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Mellero.Common;
using Mellero.Common.GameData;
using Mellero.Common.Rom;
using Mellero.Common.Resource;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// Value indexes into texts. The touch handlers, SetValue and AddValue keep it between 0 and
    /// texts.Count - 1, and each change pushes the new entry to SpecialTextRenderer.
    /// </summary>
    class SpinRenderer : AbstractRenderObject
    {
        /// <summary>
        /// Construction settings for a spin: three image GUIDs resolved through the catalog, the
        /// option text, the starting index and an offset for the text.
        /// </summary>
        internal class SpinProperty
        {
            //親のメニューのコンテナ
            internal MenuSubContainer Parent
            {
                get;
                set;
            }

            //背景の画像
            internal Guid BackgroundTextureGuid
            {
                get;
                set;
            }

            //左ボタン画像
            internal Guid LeftTextureGuid
            {
                get;
                set;
            }

            //右ボタン画像
            internal Guid RightTextureGuid
            {
                get;
                set;
            }

            //初期値のテキスト
            internal string Text
            {
                get;
                set;
            }

            //初期値
            internal int InitialValue
            {
                get;
                set;
            }

            /// <summary>
            /// Used by the fallback text drawing and, through renderProperty.Offset, by the inner
            /// SpecialTextRenderer.
            /// </summary>
            internal Vector2 TextOffset
            {
                get;
                set;
            }

            //引数無のコンストラクタ
            internal SpinProperty()
            {
                this.Parent = null;
                this.BackgroundTextureGuid = Guid.Empty;
                this.LeftTextureGuid = Guid.Empty;
                this.RightTextureGuid = Guid.Empty;
                this.Text = string.Empty;
                this.InitialValue = 0;
                this.TextOffset = Vector2.Zero;
            }

            //引数有のコンストラクタ
            public SpinProperty(MenuSubContainer parent, Guid backgroundTextureGuid, Guid leftTextureGuid, Guid rightTextureGuid, string text, int initialValue, Vector2 textOffset)
            {
                this.Parent = parent;
                this.BackgroundTextureGuid = backgroundTextureGuid;
                this.LeftTextureGuid = leftTextureGuid;
                this.RightTextureGuid = rightTextureGuid;
                this.Text = text;
                this.InitialValue = initialValue;
                this.TextOffset = textOffset;
            }
        }

        GameMain gameMain = null;   //サウンド用
        MenuSubContainer parentMenuSubContainer = null;   //親のメニューのコンテナ

        /// <summary>
        /// Tint for the background, the buttons and the fallback text. DrawCallback premultiplies
        /// its RGB by its alpha.
        /// </summary>
        Color color = Color.White;
        Texture backgroundTexture = null;
        Texture leftTexture = null;
        Texture rightTexture = null;

        TextDrawer textDrawer = null;
        SharpKmyGfx.Font font = null;
        /// <summary>
        /// One third of the render property's horizontal scale, taken once in the constructor.
        /// DrawCallback multiplies it again by the current render scale.
        /// </summary>
        float textScale = 1.0f;

        /// <summary>
        /// Always holds at least one entry after construction, because an empty Text still yields
        /// one empty entry.
        /// </summary>
        List<string> texts = null;
        Vector2 textOffset = Vector2.Zero;

        /// <summary>
        /// Hit areas for the arrow buttons. They start at zero size until UpdateCallback places
        /// them.
        /// </summary>
        TouchRectCollider leftCollider = null;
        TouchRectCollider rightCollider = null;

        //スペシャルテキストレンダラ
        internal SpecialTextRenderer SpecialTextRenderer
        {
            get;
            private set;
        }

        /// <summary>
        /// 現在の値
        /// </summary>
        internal int Value
        {
            get;
            private set;
        }

        internal SpinRenderer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, RenderProperty renderProperty, MenuSettings.MenuItem.Origin origin, SpinProperty spinProperty, bool isPreview) : base(Guid.Empty, parent, renderProperty)
        {
            this.gameMain = gameMain;

            this.color = renderProperty.Color;
            this.textDrawer = new TextDrawer();
            this.font = Graphics.sInstance.mLargeFont;
            // Example: a render scale of 1.5 gives a base text scale of 0.5.
            this.textScale = renderProperty.Scale.X * (1.0f / 3.0f);

            //背景画像
            this.backgroundTexture = catalog.getItemFromGuid(spinProperty.BackgroundTextureGuid) as Texture;
            // An image is loaded only when the catalog lookup returns a Texture. Otherwise the
            // field stays null, and the update and draw code skip that part.
            if (this.backgroundTexture != null)
            {
                Graphics.LoadImage(this.backgroundTexture);
            }
            this.leftTexture = catalog.getItemFromGuid(spinProperty.LeftTextureGuid) as Texture;
            if (this.leftTexture != null)
            {
                Graphics.LoadImage(this.leftTexture);
            }
            this.rightTexture = catalog.getItemFromGuid(spinProperty.RightTextureGuid) as Texture;
            if (this.rightTexture != null)
            {
                Graphics.LoadImage(this.rightTexture);
            }

            //テキストのセット
            this.texts = new List<string>();
            // A null or empty text still produces one entry, so texts[Value] can be read at index
            // 0.
            if (string.IsNullOrEmpty(spinProperty.Text))
            {
                this.texts.Add(string.Empty);
                this.Value = 0;
            }
            else
            {
                // Splits on the two-character sequence backslash and n, not on a newline
                // character, so a text holding two such sequences gives three entries. Empty
                // pieces are kept.
                string[] tmpTexts = spinProperty.Text.Split(new string[] { "\\n" }, StringSplitOptions.None);
                foreach (string tmpText in tmpTexts)
                {
                    this.texts.Add(tmpText);
                }

                this.Value = spinProperty.InitialValue;
                // Only an index past the end is pulled back: with three entries, an InitialValue
                // of 5 becomes 2.
                if (this.Value >= this.texts.Count)
                {
                    this.Value = this.texts.Count - 1;
                }
            }

            this.parentMenuSubContainer = spinProperty.Parent;

            this.textOffset = spinProperty.TextOffset;
            // Set before the same renderProperty is handed to the SpecialTextRenderer, so that
            // renderer draws with TextOffset applied.
            renderProperty.Offset = spinProperty.TextOffset;
            SpecialTextRenderer.SpecialTextProperty specialTextProperty = new SpecialTextRenderer.SpecialTextProperty(texts[Value], MenuSettings.MenuItem.TextEffect.none, false, false);
            // The inner renderer is given this spin's parent rather than the spin itself, and it
            // is centred on its position.
            this.SpecialTextRenderer = new SpecialTextRenderer(gameMain, catalog, parent, renderProperty, MenuSettings.MenuItem.Origin.Center, specialTextProperty, isPreview);
            this.SpecialTextRenderer.ChangeText(this.texts[this.Value]);

            this.leftCollider = new TouchRectCollider(Vector2.Zero, Vector2.Zero);
            this.rightCollider = new TouchRectCollider(Vector2.Zero, Vector2.Zero);
        }

        protected override void UpdateCallback()
        {
            // Runs before the lock check, so the inner text keeps updating while input is locked.
            SpecialTextRenderer.Update();
            if (locked)
            {
                return;
            }

            Vector2 targetPos = GetRenderPosition();
            Vector2 scaledSize = GetScaledSize();
            Vector2 scale = GetRenderScale();

            // The button box uses the image width times the scale on both axes. A 32-pixel-wide
            // image at scale (2, 1) gives a 64 by 32 box at the spin's top-left corner.
            if (this.leftTexture != null)
            {
                Vector2 size = new Vector2(Graphics.GetImageWidth(this.leftTexture) * scale.X, Graphics.GetImageWidth(this.leftTexture) * scale.Y);
                this.leftCollider.SetPositinAndLength(targetPos, size);
            }
            if (this.rightTexture != null)
            {
                Vector2 size = new Vector2(Graphics.GetImageWidth(this.rightTexture) * scale.X, Graphics.GetImageWidth(this.rightTexture) * scale.Y);
                // Moves the right box to the right edge. At X 100, with a scaled width of 200 and
                // a 40-wide button, the box starts at 260.
                targetPos.X = targetPos.X + scaledSize.X - size.X;
                this.rightCollider.SetPositinAndLength(targetPos, size);
            }

            if(Touch.IsDown())
            {
                SharpKmyMath.Vector2 touchPos;

                touchPos = Touch.GetTouchPosition(0);
                // Any result other than -2 counts as a hit. At index 0 the left button changes
                // nothing and plays no sound.
                if (this.leftCollider.IsTouching(touchPos) != -2)
                {
                    if (this.Value > 0)
                    {
                        //se再生
                        Audio.PlaySound(this.gameMain.se.select, 0f, 1f, 1f);

                        //左にスライド
                        this.Value--;
                        this.SpecialTextRenderer.ChangeText(this.texts[this.Value]);

                        // After a step, the owning container is told to select this item when one
                        // was given.
                        if (parentMenuSubContainer != null)
                        {
                            parentMenuSubContainer.SelectMyself();
                        }
                    }
                }
                if (this.rightCollider.IsTouching(touchPos) != -2)
                {
                    // Stepping right stops at the last entry.
                    if (this.Value < this.texts.Count - 1)
                    {
                        //se再生
                        Audio.PlaySound(this.gameMain.se.select, 0f, 1f, 1f);

                        //右にスライド
                        this.Value++;
                        this.SpecialTextRenderer.ChangeText(this.texts[this.Value]);

                        if (parentMenuSubContainer != null)
                        {
                            parentMenuSubContainer.SelectMyself();
                        }
                    }
                }
            }
        }

        protected override void DrawCallback()
        {
            if (!drawable)
            {
                return;
            }

            Vector2 pos = GetRenderPosition();
            Vector2 scale = GetRenderScale();
            Vector2 size = GetScaledSize();

            // Premultiplies RGB by alpha. A colour of (200, 100, 50, 128) gives a factor of about
            // 0.502 and becomes (100, 50, 25, 128), which is then scaled by the inherited render
            // alpha.
            float tmpAlpha = (float)this.color.A / 255.0f;
            Color tmpFontColor = new Color((byte)(this.color.R * tmpAlpha), (byte)(this.color.G * tmpAlpha), (byte)(this.color.B * tmpAlpha), this.color.A);
            tmpFontColor = tmpFontColor * GetRenderAlpha();

            GetClipRectAngle();

            // This local hides the field and holds the base scale times the current horizontal
            // render scale.
            float textScale = this.textScale * GetRenderScale().X;

            //背景表示
            if(this.backgroundTexture != null)
            {
                // The background is stretched across the full scaled size of the control.
                var destRect = new Rectangle((int)(pos.X), (int)(pos.Y), (int)size.X, (int)size.Y);
                var srcRect = new Rectangle(0, 0, Graphics.GetImageWidth(this.backgroundTexture), Graphics.GetImageHeight(this.backgroundTexture));
                Graphics.DrawImage(this.backgroundTexture, destRect, srcRect, 0, tmpFontColor, 1);
            }
            //左ボタン表示
            if (this.leftTexture != null && this.Value > 0)
            {
                // The left arrow is drawn only while a step left is possible. It sits at the
                // top-left corner and uses the same box as its collider.
                Vector2 tmpSize = new Vector2(Graphics.GetImageWidth(this.leftTexture) * scale.X, Graphics.GetImageWidth(this.leftTexture) * scale.Y);
                var destRect = new Rectangle((int)(pos.X), (int)(pos.Y), (int)tmpSize.X, (int)tmpSize.Y);
                var srcRect = new Rectangle(0, 0, Graphics.GetImageWidth(this.leftTexture), Graphics.GetImageWidth(this.leftTexture));
                Graphics.DrawImage(this.leftTexture, destRect, srcRect, 0, tmpFontColor, 1);
            }
            //右ボタン表示
            if (this.rightTexture != null && this.Value < this.texts.Count - 1)
            {
                // The right arrow is shown only while Value is below the last index. It is aligned
                // to the right edge like its collider.
                Vector2 tmpSize = new Vector2(Graphics.GetImageWidth(this.rightTexture) * scale.X, Graphics.GetImageWidth(this.rightTexture) * scale.Y);
                var destRect = new Rectangle((int)(pos.X + size.X - tmpSize.X), (int)(pos.Y), (int)tmpSize.X, (int)tmpSize.Y);
                var srcRect = new Rectangle(0, 0, Graphics.GetImageWidth(this.rightTexture), Graphics.GetImageWidth(this.rightTexture));
                Graphics.DrawImage(this.rightTexture, destRect, srcRect, 0, tmpFontColor, 1);
            }

            //テキスト表示
            string tmpText = this.texts[this.Value];
            // The inner SpecialTextRenderer is used when it is drawable. Otherwise TextDrawer
            // centres the entry in the control's box, shifted by textOffset.
            if (this.SpecialTextRenderer.Drawable)
            {
                this.SpecialTextRenderer.Draw();
            }
            else
            {
                this.textDrawer.DrawStringSoloColor(this.font, tmpText, pos + this.textOffset, size, TextDrawer.HorizontalAlignment.Center, TextDrawer.VerticalAlignment.Center, tmpFontColor, textScale);
            }
        }

        internal override void Release()
        {
            // Each image is unloaded and its field cleared, so a second Release call skips it.
            // base.Release runs last.
            if (this.backgroundTexture != null)
            {
                Graphics.UnloadImage(this.backgroundTexture);
                this.backgroundTexture = null;
            }
            if (this.leftTexture != null)
            {
                Graphics.UnloadImage(this.leftTexture);
                this.leftTexture = null;
            }
            if (this.rightTexture != null)
            {
                Graphics.UnloadImage(this.rightTexture);
                this.rightTexture = null;
            }

            base.Release();
        }

        internal override void Show()
        {
            base.Show();
        }

        internal override void Hide()
        {
            base.Hide();
        }

        public override Vector2 GetRenderPosition()
        {
            return base.GetRenderPosition();
        }

        internal override Rectangle GetClipRectAngle()
        {
            return base.GetClipRectAngle();
        }

        internal void SetValue(int value)
        {
            int old = this.Value;

            // Clamps into range: with three entries, SetValue(7) gives 2 and SetValue(-4) gives 0.
            // Unlike the touch path and AddValue, no sound plays and the container is not
            // selected.
            if (value >= texts.Count)
            {
                value = texts.Count - 1;
            }

            this.Value = value;

            this.Value = Math.Max(this.Value, 0);
            this.Value = Math.Min(this.Value, this.texts.Count - 1);

            // The text is swapped only when the index actually changed.
            if (old != this.Value)
            {
                this.SpecialTextRenderer.ChangeText(this.texts[this.Value]);
            }
        }

        internal void AddValue(int addedValue)
        {
            int old = this.Value;

            // Adds a signed step, then clamps. From 1 with three entries, AddValue(5) lands on 2
            // and AddValue(-3) lands on 0.
            this.Value = this.Value + addedValue;

            this.Value = Math.Max(this.Value, 0);
            this.Value = Math.Min(this.Value, this.texts.Count - 1);

            // The sound and the text change happen only on a real change, so pushing against
            // either end is silent. Unlike the touch path, the parent container is not selected.
            if (old != this.Value)
            {
                //se再生
                Audio.PlaySound(this.gameMain.se.select, 0f, 1f, 1f);
                this.SpecialTextRenderer.ChangeText(this.texts[this.Value]);
            }
        }
    }
}
