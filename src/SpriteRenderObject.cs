/*
 * Base for menu render objects whose show, idle and hide phases can be driven by sprite
 * animations. The constructor records the default position, scale and offset, then searches the
 * menu item's sprite set for the appear, draw and disappear motions, creating an EffectDrawer for
 * each one found. Show and Hide set the phase; UpdateCallback advances the drawer for that phase
 * each frame, copying its first node's position, scale and alpha onto the object, and moves on
 * when the drawer finishes. DrawAll lets the active drawer wrap the base drawing, and
 * CalculateOriginOffset shifts the render position so the chosen origin anchor sits at the
 * object's position.
 */
using Microsoft.Xna.Framework;
using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    internal abstract class SpriteRenderObject : AbstractRenderObject
    {
        /// <summary>
        /// Current phase; End means no animation runs and UpdateCallback returns immediately.
        /// </summary>
        protected AnimationState animationState;
        protected MenuSettings.MenuItem.Origin origin;
        protected Vector2 offset;

        /// <summary>
        /// Each drawer stays null when its motion ID is not found; a null drawer makes its phase
        /// finish on the first update.
        /// </summary>
        EffectDrawer appearSpriteDrawer;
        EffectDrawer drawSpriteDrawer;
        EffectDrawer disappearSpriteDrawer;

        /// <summary>
        /// Values restored when the appear phase or a draw-phase loop ends; centerOffset, which is
        /// half the scaled size plus the origin offset, lets scaling animations shrink or grow
        /// around the centre.
        /// </summary>
        protected Vector2 defaultPosition;
        protected Vector2 defaultScale;
        protected Vector2 defaultOffset;
        protected Vector2 centerOffset;


        /// <summary>
        /// True when any drawer exists; ContainsRenderContent uses it so an animated item counts as
        /// having content.
        /// </summary>
        protected bool useEffectDrawer
        {
            get 
            {
                return (appearSpriteDrawer != null || disappearSpriteDrawer != null || drawSpriteDrawer != null);
            }
        }

        /// <summary>
        /// Phases run ShowPlaying, then DrawPlaying (only if a draw drawer exists) or End;
        /// HidePlaying always ends in End.
        /// </summary>
        protected enum AnimationState
        {
            ShowPlaying = 0,
            DrawPlaying,
            HidePlaying,
            End,
        }
        internal SpriteRenderObject(Catalog catalog, System.Guid guid, AbstractRenderObject parent, bool drawable, Vector2 position, Vector2 offset, Vector2 size, Vector2 scale, float alpha, MenuSettings.MenuItem menuItem)
            : base(guid, parent, drawable, position, size, scale, alpha)
        {
            animationState = AnimationState.End;
            this.offset = offset;
            // Without a menu item the origin keeps its default value and no drawers are created.
            if (menuItem != null) origin = menuItem.origin;
            Vector2 originOffset = CalculateOriginOffset();

            defaultPosition = Position;
            defaultOffset = offset;
            defaultScale = scale;

            GetScaledSize();

            centerOffset = GetScaledSize() * 0.5f + originOffset;

            if (menuItem != null)
            {
                NSpriteSet spriteSet = catalog.getItemFromGuid<NSpriteSet>(menuItem.animationSpriteId);

                if (spriteSet != null)
                {
                    // Takes the first sprite matching each ID and stops once all three slots are
                    // filled; if two IDs are equal, one sprite fills both slots with separate
                    // drawers.
                    foreach (NSpriteSet.Motion motion in spriteSet.motions)
                    {
                        NSprite sprite = motion.sprite.getResource(null) as NSprite;

                        if (appearSpriteDrawer == null && sprite.guId == menuItem.appearAnimationMotionId)
                        {
                            appearSpriteDrawer = new EffectDrawer(sprite, catalog);
                        }
                        if (disappearSpriteDrawer == null && sprite.guId == menuItem.disappearAnimationMotionId)
                        {
                            disappearSpriteDrawer = new EffectDrawer(sprite, catalog);
                        }
                        if (drawSpriteDrawer == null && sprite.guId == menuItem.drawAnimationMotionId)
                        {
                            drawSpriteDrawer = new EffectDrawer(sprite, catalog);
                        }
                        if (appearSpriteDrawer != null && disappearSpriteDrawer != null && drawSpriteDrawer != null)
                        {
                            break;
                        }
                    }
                }
            }
        }

        internal SpriteRenderObject(Catalog catalog, System.Guid guid, AbstractRenderObject parent, RenderProperty renderProperty, MenuSettings.MenuItem menuItem)
            : this(catalog, guid, parent, renderProperty.Drawable, renderProperty.Position, renderProperty.Offset, renderProperty.Size, renderProperty.Scale, renderProperty.Alpha, menuItem)
        {
        }

        /// <summary>
        /// The object becomes visible immediately and is flagged as animating until the appear
        /// phase ends.
        /// </summary>
        internal override void Show()
        {
            animationState = AnimationState.ShowPlaying;
            IsVisible = true;
            IsInOutAnimating = true;
            base.Show();
        }

        /// <summary>
        /// Visibility is cleared only when the disappear phase ends, so the hide animation can
        /// still be drawn.
        /// </summary>
        internal override void Hide()
        {
            animationState = AnimationState.HidePlaying;
            IsInOutAnimating = true;
            base.Hide();
        }

        /// <summary>
        /// Adds the local offset multiplied by the render scale, the parent's render position and
        /// the origin shift; for example, offset (10, 0) at scale 2 contributes (20, 0).
        /// </summary>
        public Vector2 CalcRenderPosition(Vector2 inBasePosition)
        {
            Vector2 position = inBasePosition + offset * GetRenderScale();
            if (Parent != null)
            {
                position += Parent.GetRenderPosition();
            }
            position += CalculateOriginOffset();
            return position;
        }

        public override Vector2 GetRenderPosition()
        {
            return CalcRenderPosition(Position);
        }

        protected override void UpdateCallback()
        {
            if (animationState == AnimationState.End)
            {
                return;
            }
            switch (animationState)
            {
                case AnimationState.ShowPlaying:
                    // Once the appear animation finishes, or at once if there is none, the
                    // defaults are restored and the next phase is chosen.
                    if (appearSpriteDrawer == null || !Update(appearSpriteDrawer))
                    {
                        Position = defaultPosition;
                        alpha = 1f;
                        scale = defaultScale;

                        animationState = drawSpriteDrawer != null ? AnimationState.DrawPlaying : AnimationState.End;
                        IsInOutAnimating = false;
                    }
                    break;
                case AnimationState.DrawPlaying:
                    // Update rewinds a finished drawer, so the draw animation loops; defaults are
                    // restored on the frame each loop ends.
                    if (drawSpriteDrawer == null || !Update(drawSpriteDrawer))
                    {
                        Position = defaultPosition;
                        alpha = 1f;
                        scale = defaultScale;
                    }
                    break;
                case AnimationState.HidePlaying:
                    // The object stays visible until the disappear animation reports completion.
                    if (disappearSpriteDrawer == null || !Update(disappearSpriteDrawer))
                    {
                        IsVisible = false;
                        animationState = AnimationState.End;
                        IsInOutAnimating = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Applies the drawer's first node to the object before advancing the drawer, so the
        /// applied values are those from before this update. It returns false exactly when the
        /// animation had already ended, after rewinding it.
        /// </summary>
        private bool Update(EffectDrawer inSpriteDrawer)
        {
            Mellero.Common.Resource.NSprite.NodeDef node = inSpriteDrawer.NodeList[0];
            Mellero.Common.Resource.NSprite.PosDef pos = node.pos != null ? node.pos : new Mellero.Common.Resource.NSprite.PosDef();
            Mellero.Common.Resource.NSprite.ScaleDef scaleDef = node.scale != null ? node.scale : new Mellero.Common.Resource.NSprite.ScaleDef();

            // Scale values are percentages where 100 means the default. Shifting by
            // centerOffset*(1 - s) keeps the centre fixed; for example, centerOffset (40, 20) at
            // 50% adds (20, 10).
            Position = defaultPosition + new Vector2(pos.x, pos.y) + centerOffset * new Vector2(1f - (scaleDef.x / 100f), 1f - (scaleDef.y / 100f));
            alpha = node.color.a / 255f;
            scale = defaultScale * new Vector2(scaleDef.x / 100f, scaleDef.y / 100f);

            bool isDone = inSpriteDrawer.isEndPlaying;
            if (isDone)
            {
                // A finished drawer is reinitialised and updated with zero so it is ready to play
                // again from the start.
                inSpriteDrawer.initialize();
                inSpriteDrawer.update(false, 0f);
            }
            else
            {
                inSpriteDrawer.update(GameMain.sIsPlayEngine, -1f);
            }

            return !isDone;
        }

        /// <summary>
        /// Draws nothing while invisible; otherwise the active phase's drawer draws at the default
        /// render position and calls the base drawing through the callback.
        /// </summary>
        protected override void DrawAll()
        {
            if (IsVisible == false)
            {
                return;
            }

            EffectDrawer currentEffectDrawer;
            switch (animationState)
            {
                case AnimationState.ShowPlaying:
                    currentEffectDrawer = appearSpriteDrawer;
                    break;
                case AnimationState.DrawPlaying:
                    currentEffectDrawer = drawSpriteDrawer;
                    break;
                case AnimationState.HidePlaying:
                    currentEffectDrawer = disappearSpriteDrawer;
                    break;
                default:
                    currentEffectDrawer = null;
                    break;
            }
            if (currentEffectDrawer != null)
            {
                currentEffectDrawer.draw(CalcRenderPosition(defaultPosition), () => { base.DrawAll(); }, 0);
            }
            else
            {
                base.DrawAll();
            }
        }

        /// <summary>
        /// Returns the negative shift that puts the chosen anchor at the object's position; for
        /// example, Center with a scaled size of 100x40 gives (-50, -20). LeftTop and unlisted
        /// values give zero.
        /// </summary>
        protected Vector2 CalculateOriginOffset()
        {
            Vector2 offset = Vector2.Zero;

            Vector2 size = GetScaledSize();
            switch (origin)
            {
                case MenuSettings.MenuItem.Origin.CenterTop:
                    offset.X -= (size.X * 0.5f);
                    break;
                case MenuSettings.MenuItem.Origin.RightTop:
                    offset.X -= size.X;
                    break;
                case MenuSettings.MenuItem.Origin.LeftCenter:
                    offset.Y -= (size.Y * 0.5f);
                    break;
                case MenuSettings.MenuItem.Origin.Center:
                    offset.X -= (size.X * 0.5f);
                    offset.Y -= (size.Y * 0.5f);
                    break;
                case MenuSettings.MenuItem.Origin.RightCenter:
                    offset.X -= size.X;
                    offset.Y -= (size.Y * 0.5f);
                    break;
                case MenuSettings.MenuItem.Origin.LeftBottom:
                    offset.Y -= size.Y;
                    break;
                case MenuSettings.MenuItem.Origin.CenterBottom:
                    offset.X -= (size.X * 0.5f);
                    offset.Y -= size.Y;
                    break;
                case MenuSettings.MenuItem.Origin.RightBottom:
                    offset.X -= size.X;
                    offset.Y -= size.Y;
                    break;
                case MenuSettings.MenuItem.Origin.LeftTop:
                default:
                    // Do nothing.
                    break;
            }

            return offset;
        }

        /// <summary>
        /// An item with any animation drawer reports content even when the base class has none.
        /// </summary>
        public override bool ContainsRenderContent()
        {
            return useEffectDrawer || base.ContainsRenderContent();
        }
    }
}
