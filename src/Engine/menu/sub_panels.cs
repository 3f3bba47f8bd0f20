/*
 * Builds the selectable entries of a menu and the panels shown inside them. A MenuSubContainer
 * takes its index from how many siblings its MenuContainer parent already holds, places itself in
 * a row or column grid from that index, registers with the container as head, tail or first
 * selection, and owns window, selected-window and cursor renderers that follow its update, draw,
 * show, hide and release calls. SliderPanel wraps one slider renderer, and RenderPanel wraps text,
 * image and special-text renderers; both forward each lifecycle and propagation call to those
 * renderers and then to their children. ChangeSubMenuContainerRenderStatus relies on the page size
 * set by ConfigureContentProperty; before that call the page size is zero, so the global index
 * equals MenuIndex.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

using Mellero.Common;
using Mellero.Common.Resource;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// One menu entry. Only when its parent is a MenuContainer does it get a computed grid
    /// position, real window and cursor assets, and registration with the container.
    /// </summary>
    internal class MenuSubContainer : SpriteRenderObject
    {
        /// <summary>
        /// Assigned as the last constructor step, so OpenMenuGuid and GetAction read it only after
        /// construction.
        /// </summary>
        private MenuSettings.MenuItem menuItem;
        internal Guid OpenMenuGuid { get { return menuItem.openMenuGuid; } }
        /// <summary>
        /// Zero-based creation order within the parent container, because it is read before this
        /// instance registers itself. It stays 0 when there is no MenuContainer parent.
        /// </summary>
        internal int MenuIndex { get; private set; }
        /// <summary>
        /// Copied from the container on every update and in ConfigureContentProperty, so it lags by
        /// at most one update after the container changes page.
        /// </summary>
        internal int Page { get; private set; }
        /// <summary>
        /// Number of sub containers registered in the container when ConfigureContentProperty last
        /// ran. It is the per-page stride for the global index.
        /// </summary>
        internal int OnePageContenAmount { get; private set; }
        /// <summary>
        /// Always drawn when visible, and also the source of IsVisible and the clip rectangle.
        /// </summary>
        private WindowRenderer windowRenderObject;
        /// <summary>
        /// Drawn with the cursor only while selected and the cursor is not hidden.
        /// </summary>
        private WindowRenderer selectedWindowRenderObject;
        private ImageRenderer cursorRenderObject;
        private MenuContainer menuContainer;

        /// <summary>
        /// When true, the container's IsUsable result never overwrites drawable, so the entry keeps
        /// its configured drawable flag.
        /// </summary>
        private bool isPreview;
        private bool selected;
        internal bool Selected
        {
            get { return selected; }
            // The blinker on the selected window follows the selection only when the container
            // property enabled blinking; otherwise it is left untouched.
            set
            {
                selected = value;
                if (selectedWindowRenderObject != null)
                {
                    if (useBlinker)
                    {
                        selectedWindowRenderObject.UseBlinker = value;
                    }
                }
            }
        }

        /// <summary>
        /// Starts true and changes only through EnableSubPanelWithChildern when the panel index
        /// matches MenuIndex.
        /// </summary>
        internal bool Enable { get; private set; }
        /// <summary>
        /// When set, DrawCallback suppresses both the selected window and the cursor, not just the
        /// cursor image.
        /// </summary>
        private bool hideCursor;
        private bool useBlinker;

        // 長押し制御用
        internal bool HeadEdge { get; set; }
        /// <summary>
        /// The constructor initialises this to true and HeadEdge to false; nothing in this class
        /// changes them afterwards.
        /// </summary>
        internal bool TailEdge { get; set; }

        /// <summary>
        /// Copied from the menu item at the end of construction and not read within this class.
        /// </summary>
        internal bool UseHideContainerOptionWhenOpen { get; set; }

        internal MenuSubContainer( GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isPreview )
            : base( catalog, menuItem.guid, parent, menuItem.drawable, menuItem.pos, Vector2.Zero, menuItem.size, menuItem.scale, 1.0f, menuItem )
        {
            MenuIndex = 0;

            Enable = true;
            HeadEdge = false;
            TailEdge = true;
            // Sub items use their own origin setting rather than the item's general origin.
            origin = menuItem.subItemOrigin;

            // With a parent that is not a MenuContainer, no renderers are created and
            // menuContainer stays null, so every renderer access below is null-checked.
            if( parent != null )
            {
                menuContainer = parent as MenuContainer;

                if( menuContainer != null )
                {
                    MenuContainer.MenuSubPanelProperty prop = menuContainer.CreateMenuSubPanelProperty();

                    // Read before AddMenuSubContainer at the end of this block, so the first sub
                    // container gets 0, the second 1, and so on.
                    MenuIndex = menuContainer.GetChildrenSubContainerCount();

                    useBlinker = prop.UseBlinker;

                    // Every sibling takes the container's shared panel size, and GetScaledSize
                    // below uses it.
                    Size = prop.Size;

                    // Unless the layout is Column, each group steps down one scaled panel height
                    // and each item within a group steps right one scaled panel width. Column
                    // swaps the two directions.
                    Vector2 contentOffset = new Vector2( 0, prop.Size.Y ) * GetRenderScale();
                    Vector2 contentMargin = new Vector2( prop.Size.X, 0 ) * GetRenderScale();

                    if( prop.LayoutType == MenuSettings.MenuItem.SubItemsLayoutType.Column )
                    {
                        contentOffset = new Vector2( prop.Size.X, 0 ) * GetRenderScale();
                        contentMargin = new Vector2( 0, prop.Size.Y ) * GetRenderScale();
                    }

                    Vector2 siblingOffset = Vector2.Zero;
                    Vector2 parentSize = menuContainer.GetScaledSize();
                    Vector2 size = GetScaledSize();

                    // Aligns the panel inside the parent for the configured origin. For example,
                    // CENT_TOP with a parent 400 wide and a panel 100 wide gives an X offset of
                    // 150. LEFT_TOP and any other value add nothing.
                    switch( prop.Origin )
                    {
                        case MenuSettings.MenuItem.Origin.CENT_TOP:
                            siblingOffset.X = parentSize.X * 0.5f - size.X * 0.5f;
                            break;

                        case MenuSettings.MenuItem.Origin.RIGHT_TOP:
                            siblingOffset.X = parentSize.X - size.X;
                            break;

                        case MenuSettings.MenuItem.Origin.LEFT_CENT:
                            siblingOffset.Y = parentSize.Y * 0.5f - size.Y * 0.5f;
                            break;

                        case MenuSettings.MenuItem.Origin.CENT_CENT:
                            siblingOffset.X = parentSize.X * 0.5f - size.X * 0.5f;
                            siblingOffset.Y = parentSize.Y * 0.5f - size.Y * 0.5f;
                            break;

                        case MenuSettings.MenuItem.Origin.RIGHT_CENT:
                            siblingOffset.X = parentSize.X - size.X;
                            siblingOffset.Y = parentSize.Y * 0.5f - size.Y * 0.5f;
                            break;

                        case MenuSettings.MenuItem.Origin.LEFT_BOTTOM:
                            siblingOffset.Y = parentSize.Y - size.Y;
                            break;

                        case MenuSettings.MenuItem.Origin.CENT_BOTTOM:
                            siblingOffset.X = parentSize.X * 0.5f - size.X * 0.5f;
                            siblingOffset.Y = parentSize.Y - size.Y;
                            break;

                        case MenuSettings.MenuItem.Origin.RIGHT_BOTTOM:
                            siblingOffset.X = parentSize.X - size.X;
                            siblingOffset.Y = parentSize.Y - size.Y;
                            break;

                        case MenuSettings.MenuItem.Origin.LEFT_TOP:
                        default:
                            break;
                    }

                    // SizeOfRowOrColumn must be non-zero, or these lines throw
                    // DivideByZeroException. Example in row layout: size 3, MenuIndex 4, panel
                    // 100x40 at scale 1 gives a quotient of 1 and a remainder of 1, so target is
                    // (0,40)+(100,0) = (100,40).
                    int intDivColumn = MenuIndex / prop.SizeOfRowOrColumn;
                    int modColumn = MenuIndex % prop.SizeOfRowOrColumn;
                    Vector2 target = contentOffset * intDivColumn + contentMargin * modColumn;

                    // PanelOffset adds an unscaled gap per step on the same axes as the grid.
                    // Continuing the example, a PanelOffset of (10,5) moves index 4 to (110,45).
                    if( prop.LayoutType == MenuSettings.MenuItem.SubItemsLayoutType.Row)
                    {
                        target.X += prop.PanelOffset.X * modColumn;
                        target.Y += prop.PanelOffset.Y * intDivColumn;
                    }
                    // Column layout applies the gap the other way round: X per column group and Y
                    // per position within the column.
                    if ( prop.LayoutType == MenuSettings.MenuItem.SubItemsLayoutType.Column)
                    {
                        target.X += prop.PanelOffset.X * intDivColumn;
                        target.Y += prop.PanelOffset.Y * modColumn;
                    }

                    // Added to the position the base constructor took from the item, so pos acts
                    // as the origin of the grid. The result is stored as defaultPosition.
                    Position += target + prop.Offset + siblingOffset;
                    defaultPosition = Position;

                    // Carries the panel size, scale, window colour and alpha for the two window
                    // renderers; the cursor reuses it below with an added offset and zero size.
                    RenderProperty renderProperty = new RenderProperty( drawable, Vector2.Zero, Vector2.Zero, Size, scale, menuItem.GetWindowColor(), alpha );

                    windowRenderObject = new WindowRenderer( catalog, null, renderProperty, prop.SelectableWindow, null );
                    windowRenderObject.Parent = parent;
                    // The second assignment leaves this sub container as the parent, so the
                    // renderers are positioned relative to it.
                    windowRenderObject.Parent = this;
                    // One level above the container, matching the depth given to all three
                    // renderers.
                    windowRenderObject.Depth = parent.Depth + 1;

                    selectedWindowRenderObject = new WindowRenderer( catalog, null, renderProperty, prop.SelectedWindow, null );
                    selectedWindowRenderObject.Parent = parent;
                    selectedWindowRenderObject.Parent = this;
                    selectedWindowRenderObject.Depth = parent.Depth + 1;

                    // The cursor is shifted by the configured cursor offset, and a zero size is
                    // passed for its image renderer.
                    renderProperty.Offset += prop.CursorOffset;
                    renderProperty.Size = Vector2.Zero;

                    cursorRenderObject = new ImageRenderer( catalog, null, renderProperty, prop.CursorImage, 0.0f, MenuSettings.MenuItem.Origin.LEFT_TOP, false, 0 );
                    cursorRenderObject.Parent = parent;
                    cursorRenderObject.Parent = this;
                    cursorRenderObject.Depth = parent.Depth + 1;

                    // The first created entry becomes the container's initial selection.
                    if( MenuIndex == 0 )
                    {
                        menuContainer.SelectingSubContainer = this;
                    }

                    // The first entry sets both head and tail. Later entries move only the tail,
                    // so head stays the first created and tail the most recent.
                    if( menuContainer.TailSubContainer == null )
                    {
                        menuContainer.HeadSubContainer = this;
                        menuContainer.TailSubContainer = this;
                    }
                    else
                    {
                        menuContainer.TailSubContainer = this;
                    }

                    // After registering, the container's count includes this entry, which gives
                    // the next sibling its index.
                    menuContainer.AddMenuSubContainer( this );
                }
            }
            else
            {
                // Without any parent, the renderers are placeholders: not drawable, unit scale, no
                // window definitions, and an empty cursor image.
                RenderProperty prop = new RenderProperty( false, Vector2.Zero, Vector2.Zero, Vector2.Zero, Vector2.One, menuItem.GetWindowColor(), 1.0f );

                windowRenderObject = new WindowRenderer( catalog, null, prop );
                windowRenderObject.Parent = parent;
                windowRenderObject.Parent = this;

                selectedWindowRenderObject = new WindowRenderer( catalog, null, prop );
                selectedWindowRenderObject.Parent = parent;
                selectedWindowRenderObject.Parent = this;

                cursorRenderObject = new ImageRenderer( catalog, null, prop, Guid.Empty, 0.0f, MenuSettings.MenuItem.Origin.LEFT_TOP, false, 0 );
                cursorRenderObject.Parent = parent;
                cursorRenderObject.Parent = this;
            }

            this.menuItem = menuItem;
            UseHideContainerOptionWhenOpen = menuItem.useHideContainerOptionWhenOpen;
            this.isPreview = isPreview;
        }

        /// <summary>
        /// Passing false hides both the selection window and the cursor, because DrawCallback
        /// checks this flag for both.
        /// </summary>
        internal void SetCursorVisible( bool state )
        {
            hideCursor = !state;
        }

        /// <summary>
        /// Refreshes page and usability from the container each frame. IsVisible follows the window
        /// renderer, so without one it keeps whatever value it already had.
        /// </summary>
        protected override void UpdateCallback()
        {
            base.UpdateCallback();

            if( menuContainer != null )
            {
                Page = menuContainer.Page;

                if( !isPreview )
                {
                    drawable = menuContainer.IsUsable( this );
                }
            }

            if( windowRenderObject != null )
            {
                windowRenderObject.Update();
                IsVisible = windowRenderObject.IsVisible;
            }

            if( selectedWindowRenderObject != null )
            {
                selectedWindowRenderObject.Update();
            }

            if( cursorRenderObject != null )
            {
                cursorRenderObject.Update();
            }
        }

        /// <summary>
        /// Skips everything when not drawable or not visible. Otherwise it draws the window, and
        /// then, while selected with the cursor shown, the selected window and the cursor, in that
        /// order.
        /// </summary>
        protected override void DrawCallback()
        {
            if( !drawable )
            {
                return;
            }

            if( !IsVisible )
            {
                return;
            }

            if( windowRenderObject != null )
            {
                windowRenderObject.Draw();
            }

            if( selected && !hideCursor )
            {
                if( selectedWindowRenderObject != null )
                {
                    selectedWindowRenderObject.Draw();
                }

                if( cursorRenderObject != null )
                {
                    cursorRenderObject.Draw();
                }
            }

            return;
        }

        /// <summary>
        /// Releases the owned renderers before the base release; any of them may be null.
        /// </summary>
        internal override void Release()
        {
            if( windowRenderObject != null )
            {
                windowRenderObject.Release();
            }

            if( selectedWindowRenderObject != null )
            {
                selectedWindowRenderObject.Release();
            }

            if( cursorRenderObject != null )
            {
                cursorRenderObject.Release();
            }

            base.Release();
        }

        /// <summary>
        /// Shows the owned renderers before the base Show.
        /// </summary>
        internal override void Show()
        {
            if( windowRenderObject != null )
            {
                windowRenderObject.Show();
            }

            if( selectedWindowRenderObject != null )
            {
                selectedWindowRenderObject.Show();
            }

            if( cursorRenderObject != null )
            {
                cursorRenderObject.Show();
            }

            base.Show();
        }

        /// <summary>
        /// Hides the owned renderers before the base Hide.
        /// </summary>
        internal override void Hide()
        {
            if( windowRenderObject != null )
            {
                windowRenderObject.Hide();
            }

            if( selectedWindowRenderObject != null )
            {
                selectedWindowRenderObject.Hide();
            }

            if( cursorRenderObject != null )
            {
                cursorRenderObject.Hide();
            }

            base.Hide();
        }

        /// <summary>
        /// Returns the item's action, or NONE when there is no item.
        /// </summary>
        internal override MenuSettings.MenuItem.ActionTypes GetAction()
        {
            MenuSettings.MenuItem.ActionTypes actionTypes = MenuSettings.MenuItem.ActionTypes.NONE;

            if( menuItem != null )
            {
                actionTypes = menuItem.actionTypes;
            }

            return actionTypes;
        }

        /// <summary>
        /// Uses the window renderer's clip area when one exists, and the base rectangle otherwise.
        /// </summary>
        internal override Rectangle GetClipRectAngle()
        {
            if( windowRenderObject != null )
            {
                return windowRenderObject.GetClipRectAngle();
            }

            return base.GetClipRectAngle();
        }

        /// <summary>
        /// Takes the current sibling count as the per-page amount and refreshes page and usability
        /// as in UpdateCallback. maximumContent is only passed on to the children.
        /// </summary>
        internal override void ConfigureContentProperty( int maximumContent )
        {
            if( menuContainer != null )
            {
                Page = menuContainer.Page;
                OnePageContenAmount = menuContainer.GetChildrenSubContainerCount();

                if( !isPreview )
                {
                    drawable = menuContainer.IsUsable( this );
                }
            }

            foreach( AbstractRenderObject child in Children )
            {
                child.ConfigureContentProperty( maximumContent );
            }

            return;
        }

        /// <summary>
        /// Clears any override colour on this entry on every call. Example: with 6 entries per
        /// page, Page 2 and MenuIndex 1, the global index is 13. If 13 is listed, the children
        /// receive true; otherwise they receive the caller's value unchanged.
        /// </summary>
        internal override void ChangeSubMenuContainerRenderStatus( RenderStatus renderStatus, bool overrride )
        {
            overrideRenderColor = null;

            int globalIndex = MenuIndex + OnePageContenAmount * Page;

            if( renderStatus.indices.Contains( globalIndex ) )
            {
                overrride = true;
            }

            foreach( AbstractRenderObject child in Children )
            {
                child.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );
            }

            return;
        }

        /// <summary>
        /// Compares against the page-local MenuIndex only, then passes the call to every child
        /// whether or not it matched.
        /// </summary>
        internal override void EnableSubPanelWithChildern( bool enable, int subPanelIndex )
        {
            if( MenuIndex == subPanelIndex )
            {
                Enable = enable;
            }

            foreach( AbstractRenderObject child in Children )
            {
                child.EnableSubPanelWithChildern( enable, subPanelIndex );
            }

            return;
        }

        /// <summary>
        /// Builds a fresh slider description from the item's slider settings on every call.
        /// </summary>
        internal SliderProperty CreateSliderProperty()
        {
            return new SliderProperty( menuItem.sliderInitialValue, menuItem.sliderMaximumValue, menuItem.sliderMinimumValue, menuItem.sliderVariable, menuItem.expandedColliderSize );
        }

        internal SpinProperty CreateSpinProperty()
        {
            return new SpinProperty( menuItem.text, menuItem.spinInitialValue, menuItem.offset );
        }

        /// <summary>
        /// Searches direct children only and returns the first SliderPanel, or null when there is
        /// none.
        /// </summary>
        internal SliderPanel GetSliderPanelFromChildren()
        {
            foreach( AbstractRenderObject child in Children )
            {
                SliderPanel sliderPanel = child as SliderPanel;

                if( sliderPanel != null )
                {
                    return sliderPanel;
                }
            }

            return null;
        }

        /// <summary>
        /// Does nothing unless the index equals MenuIndex. Otherwise it sets the value on every
        /// direct SliderPanel child, not only the first.
        /// </summary>
        internal void SetSliderValue( float value, int index )
        {
            if( index != MenuIndex )
            {
                return;
            }

            foreach( AbstractRenderObject child in Children )
            {
                SliderPanel sliderPanel = child as SliderPanel;

                if( sliderPanel != null )
                {
                    sliderPanel.SetValue( value );
                }
            }

            return;
        }

        /// <summary>
        /// Searches direct children only and returns the first SpinPanel, or null when there is
        /// none.
        /// </summary>
        internal SpinPanel GetSpinPanelFromChildren()
        {
            foreach( AbstractRenderObject child in Children )
            {
                SpinPanel spinPanel = child as SpinPanel;

                if( spinPanel != null )
                {
                    return spinPanel;
                }
            }

            return null;
        }

        /// <summary>
        /// Same index filter as SetSliderValue, applied to every direct SpinPanel child.
        /// </summary>
        internal void SetSpinValue( int value, int index )
        {
            if( index != MenuIndex )
            {
                return;
            }

            foreach( AbstractRenderObject child in Children )
            {
                SpinPanel spinPanel = child as SpinPanel;

                if( spinPanel != null )
                {
                    spinPanel.SetValue( value );
                }
            }

            return;
        }

        /// <summary>
        /// Returns false without a MenuContainer parent; otherwise it returns the container's
        /// result of selecting this entry.
        /// </summary>
        internal bool SelectMyself()
        {
            if( menuContainer == null )
            {
                return false;
            }

            return menuContainer.SelectMenusSubContainer( this );
        }

        /// <summary>
        /// Holds slider settings. The parameterless constructor gives zero values, an empty
        /// variable name and no collider expansion.
        /// </summary>
        internal class SliderProperty
        {
            internal float InitialValue { get; set; }
            internal float MaximumValue { get; set; }
            internal float MinimumValue { get; set; }
            internal string Variable { get; set; }
            internal Vector2 ExpandedColliderSize { get; set; }

            internal SliderProperty()
            {
                InitialValue = 0.0f;
                MaximumValue = 0.0f;
                MinimumValue = 0.0f;
                Variable = string.Empty;
                ExpandedColliderSize = Vector2.Zero;
            }

            internal SliderProperty( float intitialValue, float maximumValue, float minimumValue, string variable, Vector2 expandedColliderSize )
            {
                InitialValue = intitialValue;
                MaximumValue = maximumValue;
                MinimumValue = minimumValue;
                Variable = variable;
                ExpandedColliderSize = expandedColliderSize;
            }
        }

        /// <summary>
        /// Holds spin settings. CreateSpinProperty fills TestOffset from the item's offset.
        /// </summary>
        internal class SpinProperty
        {
            internal string Text { get; set; }
            internal int InitialValue { get; set; }
            internal Vector2 TestOffset { get; set; }

            internal SpinProperty()
            {
                Text = string.Empty;
                InitialValue = 0;
                TestOffset = Vector2.Zero;
            }

            internal SpinProperty( string text, int initialValue, Vector2 testOffset )
            {
                Text = text;
                InitialValue = initialValue;
                TestOffset = testOffset;
            }
        }
    }

    /// <summary>
    /// Wraps one slider renderer and forwards its lifecycle, propagation and value calls to it.
    /// </summary>
    internal class SliderPanel : AbstractRenderObject
    {
        private MenuSettings.MenuItem menuItem;
        private SliderRenderer sliderRender;

        internal SliderPanel( GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isPreview )
            : base( menuItem.guid, parent, menuItem.drawable, menuItem.pos, menuItem.size, menuItem.scale, 1.0f )
        {
            this.menuItem = menuItem;

            // Text colour, the panel position and the item offset go to the slider renderer.
            RenderProperty renderProperty = new RenderProperty( drawable, Position, menuItem.offset, Size, scale, menuItem.GetTextColor(), alpha );

            // The slider renderer is configured directly from the item's slider fields.
            SliderRenderer.SliderProperty sliderProperty = new SliderRenderer.SliderProperty( null, menuItem.sliderBackgroundImage, menuItem.sliderImage, menuItem.sliderThumbImage, menuItem.drawSliderValue, menuItem.sliderInitialValue, menuItem.sliderMaximumValue, menuItem.sliderMinimumValue, menuItem.sliderVariable, menuItem.expandedColliderSize );

            if( parent != null )
            {
                MenuSubContainer menuSubContainer = parent as MenuSubContainer;

                if( menuSubContainer != null )
                {
                    MenuSubContainer.SliderProperty menuSubSliderProperty = menuSubContainer.CreateSliderProperty();
                    // When the panel sits inside a MenuSubContainer, that container is recorded as
                    // the slider's parent.
                    sliderProperty.Parent = menuSubContainer;
                }
            }

            // Created without a parent and then attached to the panel's own parent rather than to
            // the panel, one depth level above it.
            sliderRender = new SliderRenderer( gameMain, catalog, null, renderProperty, menuItem.origin, sliderProperty, isPreview );

            if( parent != null )
            {
                sliderRender.Parent = parent;
                sliderRender.Depth = parent.Depth + 1;
            }
        }

        /// <summary>
        /// Updates only the slider renderer.
        /// </summary>
        protected override void UpdateCallback()
        {
            sliderRender.Update();
        }

        /// <summary>
        /// The slider is drawn only when the panel is both drawable and visible.
        /// </summary>
        protected override void DrawCallback()
        {
            if( !drawable )
            {
                return;
            }

            if( !IsVisible )
            {
                return;
            }

            sliderRender.Draw();
        }

        internal override void Release()
        {
            sliderRender.Release();

            base.Release();
        }

        /// <summary>
        /// Sets IsVisible itself, because DrawCallback checks it before drawing the slider.
        /// </summary>
        internal override void Show()
        {
            sliderRender.Show();
            IsVisible = true;
            base.Show();
        }

        internal override void Hide()
        {
            sliderRender.Hide();
            IsVisible = false;
            base.Hide();
        }

        public override Vector2 GetRenderPosition()
        {
            return base.GetRenderPosition();
        }

        public override Vector2 GetRenderScale()
        {
            return base.GetRenderScale();
        }

        internal override float GetRenderAlpha()
        {
            return base.GetRenderAlpha();
        }

        /// <summary>
        /// The renderer is configured first, then each child.
        /// </summary>
        internal override void ConfigureContentProperty( int maximumContent )
        {
            sliderRender.ConfigureContentProperty( maximumContent );

            foreach( AbstractRenderObject child in Children )
            {
                child.ConfigureContentProperty( maximumContent );
            }

            return;
        }

        /// <summary>
        /// Passes the caller's override flag through unchanged; this panel does not test the index
        /// list itself.
        /// </summary>
        internal override void ChangeSubMenuContainerRenderStatus( RenderStatus renderStatus, bool overrride )
        {
            sliderRender.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );

            foreach( AbstractRenderObject child in Children )
            {
                child.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );
            }

            return;
        }

        internal override void UpdateGameContent( GameContent gameContent )
        {
            sliderRender.UpdateGameContent( gameContent );

            foreach( AbstractRenderObject child in Children )
            {
                child.UpdateGameContent( gameContent );
            }

            return;
        }

        /// <summary>
        /// Value accessors delegate to the renderer; any range handling is the renderer's.
        /// </summary>
        internal float GetValue()
        {
            return sliderRender.Value;
        }

        internal void SetValue( float value )
        {
            sliderRender.SetValue( value );
        }

        internal void AddValue( float addedValue )
        {
            sliderRender.AddValue( addedValue );
        }

        internal float GetMaximumValue()
        {
            return sliderRender.MaximumValue;
        }
    }

    /// <summary>
    /// Shows either special text or plain text plus an image for one item, with all three renderers
    /// built from the same render property.
    /// </summary>
    internal class RenderPanel : AbstractRenderObject
    {
        private MenuSettings.MenuItem menuItem;
        /// <summary>
        /// Copied from a RenderContainer parent and 0 for any other parent.
        /// </summary>
        internal int MenuIndex { get; private set; }
        private TextRenderer textRenderer;
        private AbstractRenderObject imageRenderObject;
        private SpecialTextRenderer specialTextRenderer;
        private RenderContainer renderContainer;

        internal RenderPanel( GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isPreview )
            : base( menuItem.guid, parent, menuItem.drawable, menuItem.pos, menuItem.size, menuItem.scale, 1.0f )
        {
            this.menuItem = menuItem;

            // Carries the panel position, item offset, size, scale and text colour, shared by the
            // text, image and special-text renderers.
            RenderProperty renderProperty = new RenderProperty( drawable, Position, menuItem.offset, Size, scale, menuItem.GetTextColor(), alpha );

            // Text effects are always off for both text renderers built here.
            TextRenderer.TextProperty textProperty = new TextRenderer.TextProperty( menuItem.text, MenuSettings.MenuItem.TextEffect.NONE, menuItem.useMultiLineText, menuItem.useClipRect );

            textRenderer = new TextRenderer( null, renderProperty, menuItem.origin, textProperty );

            MenuIndex = 0;

            if( parent != null )
            {
                renderContainer = parent as RenderContainer;

                if( renderContainer != null )
                {
                    MenuIndex = renderContainer.MenuIndex;
                }
            }

            if( parent != null )
            {
                textRenderer.Parent = parent;
                textRenderer.Depth = parent.Depth + 1;
            }

            // Runs after the parent and depth are set.
            textRenderer.InitializeText();

            imageRenderObject = new ImageRenderer( catalog, null, renderProperty, menuItem.image, menuItem.angle, menuItem.origin, menuItem.useClipRect, menuItem.flip );

            if( parent != null )
            {
                imageRenderObject.Parent = parent;
                imageRenderObject.Depth = parent.Depth + 1;
            }

            SpecialTextRenderer.SpecialTextProperty specialTextProperty = new SpecialTextRenderer.SpecialTextProperty( menuItem.text, MenuSettings.MenuItem.TextEffect.NONE, menuItem.useMultiLineText, menuItem.useClipRect );

            // The special content is set up only when a parent exists; without one the renderer is
            // created but not given content.
            specialTextRenderer = new SpecialTextRenderer( gameMain, catalog, null, renderProperty, menuItem.origin, specialTextProperty, isPreview );

            if( parent != null )
            {
                specialTextRenderer.Parent = parent;
                specialTextRenderer.Depth = parent.Depth + 1;
                specialTextRenderer.SetContentPropery( parent, this );
                specialTextRenderer.CreateSpecialRenderObject();
            }
        }

        protected override void UpdateCallback()
        {
            textRenderer.Update();

            imageRenderObject.Update();

            specialTextRenderer.Update();
        }

        protected override void DrawCallback()
        {
            if( !drawable )
            {
                return;
            }

            if( !IsVisible )
            {
                return;
            }

            // Special text, when drawable, replaces the plain text. The image is drawn after
            // whichever text was drawn.
            if( specialTextRenderer.Drawable )
            {
                specialTextRenderer.Draw();
            }
            else
            {
                textRenderer.Draw();
            }

            imageRenderObject.Draw();
        }

        /// <summary>
        /// Fills the panel's scaled area, shifted by the item offset, with translucent red. The
        /// colour is premultiplied by alpha: A=60 gives a factor of 60/255, so red 255 becomes 60
        /// and the fill is (60,0,0,60).
        /// </summary>
        protected override void DrawSizeRect()
        {
            Vector2 renderPosition = GetRenderPosition();
            renderPosition += menuItem.offset;

            Vector2 size = GetScaledSize();

            Microsoft.Xna.Framework.Color color = Microsoft.Xna.Framework.Color.Red;
            color.A = 60;

            float preCalcAlpha = color.A / 255.0f;
            color = new Color((int)(color.R * preCalcAlpha), (int)(color.G * preCalcAlpha), (int)(color.B * preCalcAlpha), (int)(color.A));
            Graphics.DrawFillRect((int)renderPosition.X, (int)renderPosition.Y, (int)size.X, (int)size.Y, color.R, color.G, color.B, color.A, 1);
        }

        internal override void Release()
        {
            textRenderer.Release();

            imageRenderObject.Release();

            specialTextRenderer.Release();

            base.Release();
        }

        internal override void Show()
        {
            textRenderer.Show();

            imageRenderObject.Show();

            specialTextRenderer.Show();

            IsVisible = true;

            base.Show();
        }

        internal override void Hide()
        {
            textRenderer.Hide();

            imageRenderObject.Hide();

            specialTextRenderer.Hide();

            IsVisible = false;

            base.Hide();
        }

        public override Vector2 GetRenderPosition()
        {
            return base.GetRenderPosition();
        }

        public override Vector2 GetRenderScale()
        {
            return base.GetRenderScale();
        }

        internal override float GetRenderAlpha()
        {
            return base.GetRenderAlpha();
        }

        /// <summary>
        /// The three renderers are configured first, then each child.
        /// </summary>
        internal override void ConfigureContentProperty( int maximumContent )
        {
            textRenderer.ConfigureContentProperty( maximumContent );

            imageRenderObject.ConfigureContentProperty( maximumContent );

            specialTextRenderer.ConfigureContentProperty( maximumContent );

            foreach( AbstractRenderObject child in Children )
            {
                child.ConfigureContentProperty( maximumContent );
            }

            return;
        }

        /// <summary>
        /// Every renderer and child receives the same status and override flag.
        /// </summary>
        internal override void ChangeSubMenuContainerRenderStatus( RenderStatus renderStatus, bool overrride )
        {
            textRenderer.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );

            imageRenderObject.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );

            specialTextRenderer.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );

            foreach( AbstractRenderObject child in Children )
            {
                child.ChangeSubMenuContainerRenderStatus( renderStatus, overrride );
            }

            return;
        }

        /// <summary>
        /// Only the special-text renderer and the children receive game content; plain text and
        /// image do not.
        /// </summary>
        internal override void UpdateGameContent( GameContent gameContent )
        {
            specialTextRenderer.UpdateGameContent( gameContent );

            foreach( AbstractRenderObject child in Children )
            {
                child.UpdateGameContent( gameContent );
            }

            return;
        }

        /// <summary>
        /// Moves the panel and all three renderers to the same position, keeping them aligned.
        /// </summary>
        public override void SetPosition( Vector2 position )
        {
            Position = position;

            textRenderer.Position = position;

            imageRenderObject.Position = position;

            specialTextRenderer.Position = position;
        }

        /// <summary>
        /// Resizes the panel and all three renderers to the same size.
        /// </summary>
        public override void SetSize( Vector2 size )
        {
            Size = size;

            textRenderer.Size = size;

            imageRenderObject.Size = size;

            specialTextRenderer.Size = size;
        }

        /// <summary>
        /// Angle and flip affect only the image renderer.
        /// </summary>
        public override void SetAngle( float angle )
        {
            imageRenderObject.SetAngle( angle );
        }

        public override void SetFlip( int flip )
        {
            imageRenderObject.SetFlip( flip );
        }

        /// <summary>
        /// True when the image or the plain text has content, or when any child reports content;
        /// the special-text renderer is not consulted.
        /// </summary>
        public override bool ContainsRenderContent()
        {
            if( imageRenderObject.ContainsRenderContent() )
            {
                return true;
            }
            else if( textRenderer.ContainsRenderContent() )
            {
                return true;
            }

            foreach( AbstractRenderObject child in Children )
            {
                if( child.ContainsRenderContent() )
                {
                    return true;
                }
            }

            return false;
        }
    }
}
