/*
 * Draws and runs a horizontal slider for custom menus, with a value kept between a minimum and a
 * maximum. The slider is either set by touch, or tied to a party member's HP/MP read from game or
 * catalog data. The constructor reads the settings from a SliderProperty, tries to bind the
 * variable, clamps the bounds, and loads up to three textures. Those textures choose the look: a
 * fill bar, a moving thumb, or plain rectangles. Each frame, UpdateCallback rebuilds one touch
 * column per whole value and sets Value from the column that is held. While a variable is bound,
 * touch, SetValue and AddValue leave the value unchanged, and UpdateGameContent reads it again.
 * Release unloads the textures the constructor loaded.
 */
using System;
using System.Linq;
using SharpKmyGfx;

using Microsoft.Xna.Framework;
using Mellero.Common.Rom;
using Mellero.Common.Resource; using Texture = Mellero.Common.Resource.Texture;
using Mellero.Common.GameData;
using Mellero.Common;
using System.Text.RegularExpressions;

namespace Mellero.Engine
{
    class SliderRenderer : AbstractRenderObject
    {
        /// <summary>
        /// Settings bag passed to the SliderRenderer constructor; the parameterless constructor
        /// gives a 0 to 1 slider with no textures and the value text shown.
        /// </summary>
        internal class SliderProperty
        {
            internal MenuSubContainer Parent { get; set; }
            internal Guid BackgroundTextureGuid { get; set; }   // スライダーの背景
            internal Guid SliderTextureGuid { get; set; }   // 動くスライダー
            internal Guid ThumbTextureGuid { get; set; } // つまみ
            internal bool DrawValue { get; set; }   // 数値表示も必要である可能性を考慮して存在させておく
            internal float InitialValue { get; set; }  // 初期値
            internal float MaximumValue { get; set; }  // 最大値
            internal float MinimumValue { get; set; }  // 最小値
            internal string Variable { get; set; }  // 変数とリンクさせる場合の変数名
            internal Vector2 ExpandedColliderSize { get; set; }   // 大きくしたい場合のコライダーサイズ

            internal SliderProperty()
            {
                Parent = null;
                BackgroundTextureGuid = Guid.Empty;
                SliderTextureGuid = Guid.Empty;
                ThumbTextureGuid = Guid.Empty;
                DrawValue = true;
                InitialValue = 0.0f;
                MaximumValue = 1.0f;
                MinimumValue = 0.0f;
                Variable = string.Empty;
                ExpandedColliderSize = Vector2.Zero;
            }

            internal SliderProperty(
                MenuSubContainer parent,
                Guid backgroundTextureGuid,
                Guid sliderTextureGuid,
                Guid thumbTextureGuid,
                bool drawValue,
                float intitialValue,
                float maximumValue,
                float minimumValue,
                string variable,
                Vector2 expandedColliderSize)
            {
                Parent = parent;
                BackgroundTextureGuid = backgroundTextureGuid;
                SliderTextureGuid = sliderTextureGuid;
                ThumbTextureGuid = thumbTextureGuid;
                DrawValue = drawValue;
                InitialValue = intitialValue;
                MaximumValue = maximumValue;
                MinimumValue = minimumValue;
                Variable = variable;
                ExpandedColliderSize = expandedColliderSize;
            }
        }

        /// <summary>
        /// Gives access to sound effects and live party data.
        /// </summary>
        GameMain gameMain;
        private Catalog catalog;
        /// <summary>
        /// When set, touching the slider selects this sub container, and its MenuIndex is read
        /// while a variable is bound.
        /// </summary>
        private MenuSubContainer parentMenuSubContainer = null;
        private Color color;

        // 表示に必要なリソース
        private Texture backgroundTexture = null;
        private Texture sliderTexture = null;
        private Texture thumbTexture = null;

        internal float Value { get; private set; } // スライダーの値（現在の値）

        // 動作設定
        private bool drawValue; // 値の表示の要否
        internal float MaximumValue { get; private set; }
        WindowDrawer backgroundWindow; // 画像表示時の、窓を使用する場合はこちらを使う
        WindowDrawer sliderWindow;
        WindowDrawer thumbWindow;
        /// <summary>
        /// Lower bound for every clamp; the constructor caps it at MaximumValue when no variable is
        /// bound.
        /// </summary>
        float minimumValue;
        /// <summary>
        /// When true, Value and its bounds come from game data, and touch, SetValue and AddValue do
        /// nothing.
        /// </summary>
        bool useVariableValue;  // 変数とリンクしているかどうか
        /// <summary>
        /// Assigned only in SetVariable within this class; UpdateGameContent needs it to re-resolve
        /// the binding.
        /// </summary>
        string variableName;

        TextDrawer textDrawer;
        private SharpKmyGfx.Font font;
        private float textScale;

        /// <summary>
        /// Whether the slider was held on the previous frame; UpdateCallback uses it to find the
        /// frame on which the finger lets go.
        /// </summary>
        bool haveTouchedSliderCurrentFrame;
        /// <summary>
        /// Extra margin added on each side of the touch area, so the area grows by twice this
        /// amount in each dimension.
        /// </summary>
        Vector2 expandedColliderSize;
        TouchColliders4Column sliderCollider = new TouchColliders4Column();

        internal SliderRenderer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent,
            AbstractRenderObject.RenderProperty renderProperty, MenuSettings.MenuItem.Origin origin,
            SliderProperty sliderProperty, bool isPreview)
            : base(System.Guid.Empty, parent, renderProperty)
        {
            this.gameMain = gameMain;
            this.catalog = catalog;

            // パラメータを設定
            this.parentMenuSubContainer = sliderProperty.Parent;
            this.color = renderProperty.Color;
            this.Value = sliderProperty.InitialValue;

            useVariableValue = false;
            // Binding happens before clamping, so a bound variable's own bounds are kept as they
            // are and skip the clamp below.
            if (!string.IsNullOrEmpty(sliderProperty.Variable))
            {
                if (isPreview)
                    CreatePreviewVariableValue(sliderProperty.Variable);
                else
                    CreateGameVariableValue(sliderProperty.Variable);
            }

            // Unbound sliders get a maximum of at least 1, a minimum no larger than the maximum,
            // and a start value inside that range. For example, a maximum of 0.5 becomes 1, and a
            // start value of 7 with bounds 0 to 5 becomes 5.
            if (!this.useVariableValue)
            {
                this.minimumValue = sliderProperty.MinimumValue;
                this.MaximumValue = sliderProperty.MaximumValue;
                this.MaximumValue = Math.Max(this.MaximumValue, 1.0f);
                this.minimumValue = Math.Min(this.minimumValue, this.MaximumValue);
                this.Value = Math.Max(this.Value, this.minimumValue);
                this.Value = Math.Min(this.Value, this.MaximumValue);
            }

            this.textDrawer = new TextDrawer(0);
            this.font = Graphics.sInstance.mLargeFont;
            // The text is drawn with the large font at one third of the horizontal render scale.
            this.textScale = renderProperty.Scale.X * 0.33333334f;

            // リソースを読み込んでおく
            backgroundTexture = catalog.getItemFromGuid(sliderProperty.BackgroundTextureGuid) as Texture;
            // Each texture that resolves is loaded here and unloaded in Release. Textures sliced
            // in three also get a WindowDrawer so they can stretch like a window frame.
            if (backgroundTexture != null)
            {
                Graphics.LoadImage(backgroundTexture);
                if (backgroundTexture.slice == Texture.Slice.Three) // 窓を使う
                    backgroundWindow = new WindowDrawer(backgroundTexture);
            }
            sliderTexture = catalog.getItemFromGuid(sliderProperty.SliderTextureGuid) as Texture;
            if (sliderTexture != null)
            {
                Graphics.LoadImage(sliderTexture);
                if (sliderTexture.slice == Texture.Slice.Three) // 窓を使う
                    sliderWindow = new WindowDrawer(sliderTexture);
            }
            thumbTexture = catalog.getItemFromGuid(sliderProperty.ThumbTextureGuid) as Texture;
            if (thumbTexture != null)
            {
                Graphics.LoadImage(thumbTexture);
                if (thumbTexture.slice == Texture.Slice.Three) // 窓を使う
                    thumbWindow = new WindowDrawer(thumbTexture);
            }

            this.drawValue = sliderProperty.DrawValue;
            haveTouchedSliderCurrentFrame = false;

            // Replaces the collider made at the field's declaration; the columns are built each
            // frame in UpdateCallback.
            sliderCollider = new TouchColliders4Column();
            expandedColliderSize = sliderProperty.ExpandedColliderSize;
        }

        internal override void UpdateGameContent(GameContent gameContent)
        {
            // Resolves the game-data binding again on each content update, so the value follows
            // current HP/MP.
            if(useVariableValue && !string.IsNullOrEmpty(variableName))
            {
                CreateGameVariableValue(variableName); // 使っていい変数になったら参照できるように
            }
        }

        protected override void UpdateCallback()
        {
            // Neither a bound slider nor a locked one reacts to touch, and neither plays a sound.
            if (useVariableValue) return; // 使えない変数参照中は、操作させない
            if (locked)
                return;

            Vector2 center = GetRenderPosition();
            Vector2 size = GetScaledSize();
            // CustomMenuのスライダーは、押せば即値変えて思い通りのところでピタリと止められる
            if (backgroundTexture != null && thumbTexture != null && backgroundWindow != null)
            {
                center.X += backgroundWindow.paddingLeft * 0.5f;
                size.X -= (backgroundWindow.paddingLeft * 0.5f) + (backgroundWindow.paddingRight * 0.5f);
            }
            SharpKmyMath.Vector2 colliderLeftTop = new SharpKmyMath.Vector2(center.X - expandedColliderSize.X, center.Y - expandedColliderSize.Y);
            SharpKmyMath.Vector2 colliderSize = new SharpKmyMath.Vector2(size.X, size.Y) + new SharpKmyMath.Vector2(expandedColliderSize.X * 2.0f, expandedColliderSize.Y * 2.0f);
            // The area is split into one column per whole value from 0 to MaximumValue. For
            // example, a maximum of 10 gives 11 columns, and the column index is the new value.
            sliderCollider.CreateColliders(colliderLeftTop, colliderSize, (int)MaximumValue + 1);

            int hitNumber = sliderCollider.IsTouchingAny(Touch.GetTouchPosition(0));

            bool haveTouchedSliderThisFrame = false;

            // A hit number of -2 means no column is touched. The hit index becomes Value directly
            // and is then clamped to the bounds.
            if (Touch.IsHold() && hitNumber != -2)
            {
                Value = hitNumber;

                this.Value = Math.Max(this.Value, this.minimumValue);
                this.Value = Math.Min(this.Value, this.MaximumValue);

                haveTouchedSliderThisFrame = true;
                if (parentMenuSubContainer != null)
                {
                    parentMenuSubContainer.SelectMyself();
                }
            }

            // One sound plays on the frame the finger leaves the slider. The else branch runs only
            // while the slider is still held, so a fresh press plays the sound again.
            if (haveTouchedSliderCurrentFrame && !haveTouchedSliderThisFrame)
            {
                Audio.PlaySound(gameMain.se.select); // スライダーから指を離した時に音を鳴らす。クリックに合わせて音も鳴る
            }
            else if (Touch.IsDown() && haveTouchedSliderCurrentFrame) // 指は離していないがホールドしていない場合
            {
                Audio.PlaySound(gameMain.se.select);
            }

            haveTouchedSliderCurrentFrame = haveTouchedSliderThisFrame;
        }

        protected override void DrawCallback()
        {
            if (!drawable)
                return;

            Vector2 center = GetRenderPosition();
            Vector2 size = GetScaledSize();
            // Premultiplies the colour by its own alpha, then by the render alpha. For example,
            // (200,100,50,128) gives a factor of about 0.502 and becomes (100,50,25,128).
            float intens = color.A / 255.0f;
            Color colorFadeInOut = new Color(
                (byte)(color.R * intens),
                (byte)(color.G * intens),
                (byte)(color.B * intens),
                color.A);
            colorFadeInOut *= GetRenderAlpha();

            Rectangle r = GetClipRectAngle();

            float scaleText = textScale * GetRenderScale().X;

            if (drawValue) // 値を表示する場合は、つまみの上に表示する
            {
                this.textDrawer.DrawStringSoloColor(font, Value.ToString(),
                        new Vector2(center.X, center.Y - 32.0f), size,
                        TextDrawer.HorizontalAlignment.Center, TextDrawer.VerticalAlignment.Top,
                        colorFadeInOut, scaleText);
            }

            // Fraction of the track to fill, with the divisor at least 1. For example, Value 3
            // with maximum 10 gives 0.3. A maximum of exactly 0 draws the track full.
            float maxValue = MaximumValue;
            maxValue = Math.Max(maxValue, 1.0f);
            float value = Value / maxValue;
            if (this.MaximumValue == 0.0f)
            {
                value = 1.0f;
            }
            // Background plus slider texture draws a fill bar. Background plus thumb texture draws
            // a moving thumb. Any other mix falls back to plain rectangles.
            if (backgroundTexture != null && sliderTexture != null)
            {
                // スライダーは、スライダーの背景と、値に応じたスライダーの前景色を表示できる
                Rectangle centerRect = new Rectangle((int)center.X, (int)center.Y, (int)size.X, (int)size.Y);
                Rectangle rectRect = new Rectangle(0, 0, Graphics.GetImageWidth(backgroundTexture), Graphics.GetImageHeight(backgroundTexture));

                if (backgroundWindow != null)
                {
                    backgroundWindow.Draw(center, size, colorFadeInOut);
                }
                else
                {
                    Graphics.DrawImage(backgroundTexture, centerRect, rectRect, 0, colorFadeInOut, 1); // スライダー背景を表示
                }

                // The fill is inset 2 px on each side inside the background and then scaled by the
                // fraction. For example, a 204 px wide slider at 0.3 fills 60 px.
                center.X += 2.0f;
                center.Y += 2.0f;
                size.X -= 4.0f;
                size.Y -= 4.0f;

                size.X = size.X * value;

                centerRect = new Rectangle((int)center.X, (int)center.Y, (int)size.X, (int)size.Y);
                rectRect = new Rectangle(0, 0, Graphics.GetImageWidth(sliderTexture), Graphics.GetImageHeight(sliderTexture));
                if (sliderWindow != null)
                {
                    sliderWindow.Draw(center, size, colorFadeInOut);
                }
                else
                    Graphics.DrawImage(sliderTexture, centerRect, rectRect, 0, colorFadeInOut, 1); // スライダー値を表示
            }
            else if (backgroundTexture != null && thumbTexture != null)
            {
                // サムネイルは、スライダーの背景と、値に応じた場所にサムネイルを表示できる

                Rectangle centerRect = new Rectangle((int)center.X, (int)center.Y, (int)size.X, (int)size.Y);
                Rectangle rectRect = new Rectangle(0, 0, Graphics.GetImageWidth(backgroundTexture), Graphics.GetImageHeight(backgroundTexture));

                if (backgroundWindow != null)
                {
                    backgroundWindow.Draw(center, size, colorFadeInOut);
                }
                else
                {
                    Graphics.DrawImage(backgroundTexture, centerRect, rectRect, 0, colorFadeInOut, 1); // スライダー背景を表示
                }

                int thumbWidth = Graphics.GetImageWidth(thumbTexture);
                int thumbHeight = Graphics.GetImageHeight(thumbTexture);

                // Same half-padding trim as UpdateCallback, so the drawn thumb and the touch
                // columns share one track.
                if (backgroundWindow != null)
                {
                    center.X += backgroundWindow.paddingLeft * 0.5f;
                    size.X -= (backgroundWindow.paddingLeft * 0.5f) + (backgroundWindow.paddingRight * 0.5f);
                }
                // Centres the thumb on the value's point along the track, and vertically in the
                // slider.
                center.X += size.X * value - thumbWidth * 0.5f;
                center.Y += size.Y * 0.5f - thumbHeight * 0.5f;
                Rectangle thumbRect = new Rectangle((int)center.X, (int)center.Y, thumbWidth, thumbHeight);
                rectRect = new Rectangle(0, 0, thumbWidth, thumbHeight);

                if (thumbWindow != null)
                {
                    thumbWindow.Draw(center, new Vector2(thumbWidth, thumbHeight), colorFadeInOut);
                }
                Graphics.DrawImage(thumbTexture, thumbRect, rectRect, 0, colorFadeInOut, 1);
            }
            else
            {
                // どのテクスチャも割り当たっていない場合は、以前に実装していた、デフォルト製より簡素な見た目で値を操作できるスライダそのものを表示する

                Graphics.DrawFillRect((int)center.X, (int)center.Y, (int)size.X, (int)size.Y, 128, 128, 128, 128); // スライダー背景を表示

                // Same 2 px inset as the textured bar; the dark inner rectangle is drawn first and
                // the filled part over it.
                center.X += 2.0f;
                center.Y += 2.0f;
                size.X -= 4.0f;
                size.Y -= 4.0f;

                Graphics.DrawFillRect((int)center.X, (int)center.Y, (int)size.X, (int)size.Y, 0, 0, 0, 128);

                size.X = size.X * value;
                Graphics.DrawFillRect((int)center.X, (int)center.Y, (int)size.X, (int)size.Y, 64, 48, 192, 255);

                // デフォルトスライダーはサムネイルのようなものも付ける
                size.Y *= 0.5f;

                center.Y += size.Y * 0.5f;
                Graphics.DrawFillRect((int)center.X, (int)center.Y, (int)size.X, (int)size.Y, 32, 16, 96, 255);
                center.Y += size.Y * 0.5f;
                Graphics.DrawFillRect((int)center.X, (int)center.Y, (int)size.X, (int)size.Y, 16, 8, 64, 255);

            }
        }

        internal override void Release()
        {
            // Nulling each texture after unloading means a second Release unloads nothing again.
            if (backgroundTexture != null)
            {
                Graphics.UnloadImage(backgroundTexture);
                backgroundTexture = null;
            }
            if (sliderTexture != null)
            {
                Graphics.UnloadImage(sliderTexture);
                sliderTexture = null;
            }
            if (thumbTexture != null)
            {
                Graphics.UnloadImage(thumbTexture);
                thumbTexture = null;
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

        internal void SetValue(float value)
        {
            // The new value is clamped to the current bounds. For example, 12 on a 0 to 10 slider
            // becomes 10.
            if (useVariableValue) return; // 使えない変数参照中は、操作させない

            this.Value = value;
            this.Value = Math.Max(this.Value, this.minimumValue);
            this.Value = Math.Min(this.Value, this.MaximumValue);
        }

        internal void AddValue(float addedValue)
        {
            if (useVariableValue) return; // 使えない変数参照中は、操作させない

            float prevValue = Value;

            this.Value += addedValue;
            this.Value = Math.Max(this.Value, this.minimumValue);
            this.Value = Math.Min(this.Value, this.MaximumValue);

            // The sound plays only when the clamped value really changed, so pushing past either
            // end stays silent.
            if (Value != prevValue)
            {
                Audio.PlaySound(gameMain.se.select); // スライダーの値が変わった時にも音を鳴らす
            }
        }

        /// <summary>
        /// Editor preview binding. Catalog cast entries stand in for party members. Each matched
        /// branch sets Value to one below cast.HP and the maximum to cast.HP, and only binds the
        /// slider when the index is inside the cast list.
        /// </summary>
        void CreatePreviewVariableValue(string variableText)
        {
            int menuIndex = 0; // プレビュー用確認なので、どうせメニューに合わせた値にはならない
            if (parentMenuSubContainer != null)
            {
                menuIndex = parentMenuSubContainer.MenuIndex;
            }

            // HPとMPはキャラごとにあるので、先に分けて参照するように

            if (Regex.IsMatch(variableText, "\\\\partyhp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = catalog.getFilteredItemList(typeof(Cast)); // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\partyhp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    Cast cast = t[castIndex] as Cast;
                    this.Value = cast.HP - 1;
                    this.MaximumValue = cast.HP;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                // Once a pattern matches, the method returns even if the index is out of range.
                // The slider then stays unbound and the constructor's manual clamping applies.
                return;
            }
            if (Regex.IsMatch(variableText, "\\\\partymp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = catalog.getFilteredItemList(typeof(Cast)); // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\partymp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    Cast cast = t[castIndex] as Cast;
                    this.Value = cast.HP - 1;
                    this.MaximumValue = cast.HP;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }

            if (Regex.IsMatch(variableText, "\\\\reservehp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = catalog.getFilteredItemList(typeof(Cast)); // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\reservehp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    Cast cast = t[castIndex] as Cast;
                    this.Value = cast.HP - 1;
                    this.MaximumValue = cast.HP;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
            if (Regex.IsMatch(variableText, "\\\\reservemp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = catalog.getFilteredItemList(typeof(Cast)); // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\reservemp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    Cast cast = t[castIndex] as Cast;
                    this.Value = cast.HP - 1;
                    this.MaximumValue = cast.HP;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
        }

        /// <summary>
        /// Lets outside code set the value, bounds, name and binding flag in one call. Nothing here
        /// is clamped, and the name is what UpdateGameContent uses to re-read the binding.
        /// </summary>
        internal void SetVariable(string name, int value, int max, int min, bool useVariable)
        {
            variableName = name;
            this.Value = value;
            this.MaximumValue = max;
            this.minimumValue = min;
            useVariableValue = useVariable;
        }

        void CreateGameVariableValue(string variableText)
        {
            int menuIndex = 0;
            if(parentMenuSubContainer != null)
            {
                menuIndex = parentMenuSubContainer.MenuIndex;
            }

            // The battle replacer gets the first try at the text. When it handles it, the party
            // patterns below are skipped.
            if (GameContentCreatorSub.BattleContentReplacer.ReplaceForSlider(this, variableText, catalog, gameMain, menuIndex))
            {
                return;
            }

            // HPとMPはキャラごとにあるので、先に分けて参照するように
            if (Regex.IsMatch(variableText, "\\\\partyhp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = gameMain.data.party.Players; // キャラ  
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\partyhp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if(t.Count > castIndex)
                {
                    var cast = t[castIndex];
                    this.Value = cast.hitpoint;
                    this.MaximumValue = cast.maxHitpoint;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
            if (Regex.IsMatch(variableText, "\\\\partymp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = gameMain.data.party.Players; // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\partymp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    var cast = t[castIndex];
                    this.Value = cast.magicpoint;
                    this.MaximumValue = cast.maxMagicpoint;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
            if (Regex.IsMatch(variableText, "\\\\reservehp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = gameMain.data.party.Reserves; // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\reservehp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    var cast = t[castIndex];
                    this.Value = cast.hitpoint;
                    this.MaximumValue = cast.maxHitpoint;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
            if (Regex.IsMatch(variableText, "\\\\reservemp\\[[0-9]+\\]", RegexOptions.IgnoreCase))
            {
                var t = gameMain.data.party.Reserves; // キャラ
                int castIndex = System.Convert.ToInt32(Regex.Match(Regex.Match(variableText, "\\\\reservemp\\[[0-9]+\\]", RegexOptions.IgnoreCase).Value, "[0-9]+", RegexOptions.IgnoreCase).Value);
                if (t.Count > castIndex)
                {
                    var cast = t[castIndex];
                    this.Value = cast.magicpoint;
                    this.MaximumValue = cast.maxMagicpoint;
                    this.minimumValue = 0.0f;
                    useVariableValue = true;
                }
                return;
            }
        }
    }
}
