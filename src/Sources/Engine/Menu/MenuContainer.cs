/*
 * Drives one on-screen menu: a window or plain rectangle body with a page indicator beneath it,
 * plus a set of MenuSubContainer slots the player moves between with keys or touch.
 * AddMenuSubContainer registers slots and wires their grid neighbours (UpNext, DownNext, LeftNext,
 * RightNext) and row edge flags from the settings' layout type and row-or-column size.
 * HeadSubContainer and TailSubContainer build a separate Next/Previous chain, used for touch hit
 * tests, broadcasts and backward stepping. ConfigureContentProperty must run after the slots
 * exist: it sets how many entries the menu holds and splits them into pages as large as the slot
 * count, so an entry's index is MenuIndex plus slot count times Page. Each frame UpdateCallback
 * moves the selection, flips pages at row edges and nudges slider or spin panels, while the
 * WithChildern methods answer queries for this menu and pass them on into child render objects.
 */
using Microsoft.Xna.Framework.Audio;
using System;
using System.Collections.Generic;
using Mellero.Common;
using Mellero.Common.Rom;
using Microsoft.Xna.Framework;
using System.Linq;

namespace Mellero.Engine
{
    class MenuContainer : SpriteRenderObject
    {
        /// <summary>
        /// Used here only to reach the select sound effect played on each successful move.
        /// </summary>
        private GameMain gameMain;
        private MenuSettings.MenuItem menuItem;
        /// <summary>
        /// Body of the menu, either a RectRenderer or a WindowRenderer chosen by
        /// menuItem.useAsRect; it also supplies the clip rectangle used for touch.
        /// </summary>
        private AbstractRenderObject menuRenderObject;
        /// <summary>
        /// Page indicator drawn under the body; it is told the page count (pageSize + 1) and the
        /// current Page every frame.
        /// </summary>
        private PageRenderer pageRenderer;
        private MenuSubContainer selectingSubContainer;
        private MenuSubContainer headSubContainer;
        private MenuSubContainer tailSubContainer;
        /// <summary>
        /// Slots in the order they were added; the grid linking methods find neighbours by position
        /// in this list, and its Count is the page size used for paging.
        /// </summary>
        private List<MenuSubContainer> menuSubContainers;
        /// <summary>
        /// Total number of entries spread across all pages; slots whose entry index reaches this
        /// value are treated as unusable on the current page.
        /// </summary>
        private int maximumContent;
        /// <summary>
        /// Index of the last page, so the page count is pageSize + 1; 0 means a single page.
        /// </summary>
        private int pageSize;
        private bool selectAll;
        private bool isFocused;
        private bool autoUpdateInput;
        /// <summary>
        /// Set when a touch lands on the already selected slot; cleared at the start of every
        /// UpdateCallback, so HaveDecidedByTouch reports only the current frame.
        /// </summary>
        private bool touchedSubContainer;
        /// <summary>
        /// True while HideContainer has hidden the body and page indicator, so ShowContainer shows
        /// them again only in that case.
        /// </summary>
        private bool isHidding;

        /// <summary>
        /// The highlighted slot. The setter marks the new slot Selected only while focused and
        /// never clears the old one, so callers set the old slot's Selected to false first, as the
        /// navigation methods do.
        /// </summary>
        internal MenuSubContainer SelectingSubContainer
        {
            get
            {
                return selectingSubContainer;
            }
            set
            {
                selectingSubContainer = value;
                if (selectingSubContainer == null) return;
                if (isFocused)
                    selectingSubContainer.Selected = true;
            }
        }
        /// <summary>
        /// Prepends a slot to the Next/Previous chain: the new slot's Next becomes the old head and
        /// the old head's Previous points back to it. The value must not be null, since its Next is
        /// written.
        /// </summary>
        internal MenuSubContainer HeadSubContainer
        {
            get
            {
                return headSubContainer;
            }
            set
            {
                if (headSubContainer != null)
                    headSubContainer.Previous = value;
                value.Next = headSubContainer;
                headSubContainer = value;
            }
        }
        /// <summary>
        /// Appends a slot to the Next/Previous chain, linking the old tail forward to it;
        /// GoPreviousSubContainer wraps to this tail when a slot has no Previous.
        /// </summary>
        internal MenuSubContainer TailSubContainer
        {
            get
            {
                return tailSubContainer;
            }
            set
            {
                if (tailSubContainer != null)
                    tailSubContainer.Next = value;
                value.Previous = tailSubContainer;
                tailSubContainer = value;
            }
        }
        /// <summary>
        /// Zero-based current page; Show and Hide reset it to 0, and the page navigation methods
        /// wrap it between 0 and pageSize.
        /// </summary>
        internal int Page { get; private set; }

        internal MenuContainer(GameMain gameMain, Catalog catalog, AbstractRenderObject parent, MenuSettings.MenuItem menuItem, bool isFocused)
            : base(catalog, menuItem.guid, parent, menuItem.drawable, menuItem.pos, Vector2.Zero, menuItem.size, menuItem.scale, 1.0f, menuItem)
        {
            this.gameMain = gameMain;
            this.menuItem = menuItem;

            // The same RenderProperty is reused below for the page indicator after its position is
            // changed, so the body is created with it first.
            AbstractRenderObject.RenderProperty renderProperty = new RenderProperty(drawable, Vector2.Zero, Vector2.Zero, Size, scale, menuItem.GetWindowColor(), alpha);
            if (menuItem.useAsRect)
            {
                menuRenderObject = new RectRenderer(catalog, null, renderProperty, null);
            }
            else
            {
                menuRenderObject = new WindowRenderer(catalog, null, renderProperty, menuItem.window);
            }

            menuRenderObject.Parent = this;
            // Placing the body one level above the parent keeps it drawn over the parent menu.
            if (parent != null) menuRenderObject.Depth = parent.Depth + 1;

            menuSubContainers = new List<MenuSubContainer>();

            maximumContent = 0;
            Page = 0;
            pageSize = 0;

            // Shifts the shared property down by the body's height, so the page indicator sits
            // directly below the body.
            renderProperty.Position = new Vector2(0, renderProperty.Size.Y);


            // The page indicator hangs off the body, not this object, and sits one depth level
            // above it so it draws on top.
            pageRenderer = new PageRenderer(gameMain, catalog, null, renderProperty, this, catalog.getGameSettings().pageIcon, menuItem.angle, menuItem.origin);
            if (menuRenderObject != null)
            {
                pageRenderer.Parent = menuRenderObject;
                pageRenderer.Depth = menuRenderObject.Depth + 1;
            }

            selectAll = false;

            this.isFocused = isFocused;
            autoUpdateInput = true;

            touchedSubContainer = false;

            isHidding = false;
        }

        /// <summary>
        /// Walks the Next/Previous chain from the head, so only slots linked through
        /// HeadSubContainer or TailSubContainer are affected.
        /// </summary>
        internal void SetCursorVisible(bool state)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            Touch.GetTouchPosition(0);
            while (menuSubContainer != null)
            {
                menuSubContainer.SetCursorVisible(state);
                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }
        }

        /// <summary>
        /// Renderers, page indicator and touch collider are refreshed before any early return, so a
        /// locked, animating, unfocused or input-disabled menu still draws and clips correctly but
        /// ignores keys and touch.
        /// </summary>
        protected override void UpdateCallback()
        {
            base.UpdateCallback();
            menuRenderObject.Update();
            pageRenderer.Update();
            pageRenderer.UpdatePagePropery(pageSize + 1, Page);

            Rectangle rect = GetClipRectAngle();
            touchRectCollider.Rectangle = rect;

            // Reset before the guards so a touch decision from an earlier frame never carries
            // over.
            touchedSubContainer = false;

            if (locked) return;
            if (IsInOutAnimating) return;

            if (!isFocused)
                return;
            if (!autoUpdateInput)
                return;

            // In a vertical layout up and down move between rows, while left and right move within
            // a row and flip pages when stepping past a row's edge.
            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
            {
                if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
                {
                    if (GoNextSubContainer(NextObjectTypes.DOWN))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
                {
                    if (GoNextSubContainer(NextObjectTypes.UP))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
                {
                    // Stepping right from a row's tail, or from the last entry on a short last
                    // page, turns to the next page and lands on the head of the same row; e.g.
                    // with rows of 3 on the row's third slot, the new page opens on that row's
                    // first slot.
                    if (SelectingSubContainer.TailEdge || IsLast(SelectingSubContainer))
                    {
                        if (GoNextPageSubContainer())
                        {
                            GoSameRowOrColumnHeadSubContainer(NextObjectTypes.RIGHT);
                            Audio.PlaySound(gameMain.se.select);
                        }
                    }
                    else if (GoNextSubContainer(NextObjectTypes.RIGHT))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                    // Slider and spin panels on the slot selected after the move are nudged
                    // whether or not the selection changed, so a panel slot adjusts its value with
                    // left and right.
                    AddSliderPanelValue(1f);
                    AddSpinPanelValue(1);
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
                {
                    // Stepping left from a row's head turns to the previous page and lands on that
                    // row's tail, or on the last entry if the page ends mid-row.
                    if (SelectingSubContainer.HeadEdge)
                    {
                        if (GoPreviousPageSubContainer())
                        {
                            GoSameRowOrColumnTailSubContainer(NextObjectTypes.LEFT);
                            Audio.PlaySound(gameMain.se.select);
                        }
                    }
                    else if (GoNextSubContainer(NextObjectTypes.LEFT))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                    AddSliderPanelValue(-1f);
                    AddSpinPanelValue(-1);
                }
            }

            // Horizontal layout swaps the axes: left and right move between columns, up and down
            // move within a column and flip pages at its ends. Here up adds to slider and spin
            // values and down subtracts.
            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
            {
                if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.RIGHT, Input.GameState.MENU))
                {
                    if (GoNextSubContainer(NextObjectTypes.RIGHT))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.LEFT, Input.GameState.MENU))
                {
                    if (GoNextSubContainer(NextObjectTypes.LEFT))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.UP, Input.GameState.MENU))
                {
                    if (SelectingSubContainer.HeadEdge)
                    {
                        if (GoPreviousPageSubContainer())
                        {
                            GoSameRowOrColumnTailSubContainer(NextObjectTypes.UP);
                            Audio.PlaySound(gameMain.se.select);
                        }
                    }
                    else if (GoNextSubContainer(NextObjectTypes.UP))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                    AddSliderPanelValue(1f);
                    AddSpinPanelValue(1);
                }
                else if (Input.KeyTest(Input.StateType.REPEAT, Input.KeyStates.DOWN, Input.GameState.MENU))
                {
                    if (SelectingSubContainer.TailEdge || IsLast(SelectingSubContainer))
                    {
                        if (GoNextPageSubContainer())
                        {
                            GoSameRowOrColumnHeadSubContainer(NextObjectTypes.DOWN);
                            Audio.PlaySound(gameMain.se.select);
                        }
                    }
                    else if (GoNextSubContainer(NextObjectTypes.DOWN))
                    {
                        Audio.PlaySound(gameMain.se.select);
                    }
                    AddSliderPanelValue(-1f);
                    AddSpinPanelValue(-1);
                }
            }

            // Touch picks the first enabled slot on the current page under the finger; touching
            // the slot that is already selected counts as a decision rather than a move.
            if (Touch.IsDown())
            {
                MenuSubContainer selectableMenuSubContainer = headSubContainer;
                SharpKmyMath.Vector2 touchPosition = Touch.GetTouchPosition(0);
                while (selectableMenuSubContainer != null)
                {
                    if (selectableMenuSubContainer.Enable && IsUsable(selectableMenuSubContainer) && selectableMenuSubContainer.IsTouching(touchPosition))
                    {
                        if (SelectingSubContainer == selectableMenuSubContainer)
                        {
                            touchedSubContainer = true;
                            break;
                        }
                        SelectingSubContainer.Selected = false;
                        SelectingSubContainer = selectableMenuSubContainer;
                        Audio.PlaySound(gameMain.se.select);
                        break;
                    }
                    selectableMenuSubContainer = selectableMenuSubContainer.Next as MenuSubContainer;
                }
            }
        }

        /// <summary>
        /// Only the owned body and page indicator are drawn here.
        /// </summary>
        protected override void DrawCallback()
        {
            if (!drawable) return;
            if (!IsVisible) return;

            menuRenderObject.Draw();
            pageRenderer.Draw();
        }

        /// <summary>
        /// The body and page indicator belong to this menu, so they are released before the base
        /// object.
        /// </summary>
        internal override void Release()
        {
            menuRenderObject.Release();
            pageRenderer.Release();
            base.Release();
        }

        /// <summary>
        /// Resets the selection to the head slot and the page to 0 each time the menu is shown;
        /// with select-all on, every slot is marked selected, but only while focused.
        /// </summary>
        internal override void Show()
        {
            if (SelectingSubContainer != null && isFocused)
                SelectingSubContainer.Selected = false;

            if (selectAll)
            {
                MenuSubContainer menuSubContainer = headSubContainer;
                while (menuSubContainer != null && isFocused)
                {
                    menuSubContainer.Selected = true;
                    menuSubContainer = menuSubContainer.Next as MenuSubContainer;
                }
            }
            SelectingSubContainer = headSubContainer;

            menuRenderObject.Show();
            pageRenderer.Show();

            Page = 0;
            base.Show();
        }

        /// <summary>
        /// Pairs with HideContainer: the body and indicator come back only if HideContainer hid
        /// them.
        /// </summary>
        internal override void ShowContainer()
        {
            if (isHidding)
            {
                isHidding = false;
                menuRenderObject.Show();
                pageRenderer.Show();
            }
            base.ShowContainer();
        }

        internal override void Hide()
        {
            menuRenderObject.Hide();
            pageRenderer.Hide();

            Page = 0;
            base.Hide();
        }

        /// <summary>
        /// Only menus whose settings ask to hide themselves hide their body and indicator; the
        /// isHidding flag keeps repeated calls from hiding twice.
        /// </summary>
        internal override void HideContainer()
        {
            if (menuItem.hideMyself && !isHidding)
            {
                isHidding = true;
                menuRenderObject.Hide();
                pageRenderer.Hide();
            }
            base.HideContainer();
        }

        /// <summary>
        /// Locks only when this menu is the target, so the call can be sent to a whole tree of
        /// render objects.
        /// </summary>
        internal override void Lock(AbstractRenderObject menuContiner)
        {
            if (menuContiner != this) return;
            Lock();
        }

        /// <summary>
        /// NONE when no slot is selected; otherwise the selected slot decides.
        /// </summary>
        internal override MenuSettings.MenuItem.ActionTypes GetAction()
        {
            MenuSettings.MenuItem.ActionTypes action = MenuSettings.MenuItem.ActionTypes.NONE;
            if (selectingSubContainer != null)
                action = selectingSubContainer.GetAction();
            return action;
        }

        internal override Rectangle GetClipRectAngle()
        {
            return menuRenderObject.GetClipRectAngle();
        }

        /// <summary>
        /// True after a touch on the already selected slot, either in UpdateCallback or in
        /// ForceUpdateSubContainerTouch.
        /// </summary>
        internal override bool HaveDecidedByTouch()
        {
            if (touchedSubContainer) return true;
            return base.HaveDecidedByTouch();
        }
        /// <summary>
        /// Does the touch hit test at once, regardless of focus, lock or input settings, and
        /// without a sound. It returns the touched slot's MenuIndex, which is local to the page and
        /// not an entry index. This menu's slots are tested before its children, and the first hit
        /// anywhere wins; (false, -1) means no hit.
        /// </summary>
        internal override System.Tuple<bool, int> ForceUpdateSubContainerTouch()
        {
            if (Touch.IsDown())
            {
                MenuSubContainer selectableMenuSubContainer = headSubContainer;
                SharpKmyMath.Vector2 touchPosition = Touch.GetTouchPosition(0);
                while (selectableMenuSubContainer != null)
                {
                    if (selectableMenuSubContainer.Enable && IsUsable(selectableMenuSubContainer) && selectableMenuSubContainer.IsTouching(touchPosition))
                    {
                        if (SelectingSubContainer == selectableMenuSubContainer)
                        {
                            touchedSubContainer = true;
                        }
                        else
                        {
                            SelectingSubContainer.Selected = false;
                            SelectingSubContainer = selectableMenuSubContainer;
                        }
                        return new System.Tuple<bool, int>(true, selectableMenuSubContainer.MenuIndex);
                    }
                    selectableMenuSubContainer = selectableMenuSubContainer.Next as MenuSubContainer;
                }
            }
            foreach (AbstractRenderObject child in Children)
            {
                var result = child.ForceUpdateSubContainerTouch();
                if(result.Item1)
                {
                    return result;
                }
            }
            return new System.Tuple<bool, int>(false, -1);
        }

        /// <summary>
        /// A negative count means one entry per slot. The last page index is count / slots, minus
        /// one when the division is exact: 10 entries over 4 slots gives pageSize 2 (three pages),
        /// 8 over 4 gives 1 (two pages), 3 over 4 gives 0.
        /// </summary>
        internal override void ConfigureContentProperty(int maximumContent)
        {
            this.maximumContent = maximumContent;
            if (maximumContent < 0)
            {
                this.maximumContent = GetChildrenSubContainerCount();
            }
            int childrenSubContainerCount = GetChildrenSubContainerCount();
            if (childrenSubContainerCount > 0)
            {
                // With no slots pageSize keeps its previous value, since dividing by zero is
                // avoided.
                pageSize = this.maximumContent / childrenSubContainerCount;
                if (this.maximumContent % childrenSubContainerCount == 0)
                    pageSize--;
            }

            pageRenderer.UpdatePagePropery(pageSize + 1, Page);
            // A single page needs no indicator, so the menu keeps its configured size; otherwise
            // it grows by the indicator's height to make room below the body.
            if (pageSize < 1)
            {
                menuRenderObject.Size = menuItem.size;
                Size = menuItem.size;
            }
            else
            {
                menuRenderObject.Size = new Vector2(menuItem.size.X, menuItem.size.Y + pageRenderer.Size.Y);
                Size = new Vector2(menuItem.size.X, menuItem.size.Y + pageRenderer.Size.Y);
            }

            // Children receive the argument as passed, including a negative value, not the count
            // resolved above.
            foreach (AbstractRenderObject child in Children)
            {
                child.ConfigureContentProperty(maximumContent);
            }
        }

        internal override void ConfigureContentProperty(int maximumContent, AbstractRenderObject menuContiner)
        {
            if (menuContiner != this) return;

            ConfigureContentProperty(maximumContent);
        }

        /// <summary>
        /// NONE unless this menu is the target and has a selection.
        /// </summary>
        internal override MenuSettings.MenuItem.ActionTypes GetActionWithChildern(AbstractRenderObject menuContiner)
        {
            if (SelectingSubContainer == null)
            {
                return MenuSettings.MenuItem.ActionTypes.NONE;
            }

            if (menuContiner != this)
            {
                return MenuSettings.MenuItem.ActionTypes.NONE;
            }

            return SelectingSubContainer.GetAction();
        }
        /// <summary>
        /// Entry index across pages: with 4 slots, Page 2 and MenuIndex 1 the result is 1 + 4 × 2 =
        /// 9. Returns -1 when nothing is selected or the menu lacks focus.
        /// </summary>
        internal override int GetSelectIndexWithChildern()
        {
            if (selectingSubContainer == null)
            {
                return -1;
            }

            if (!isFocused)
            {
                return -1;
            }

            int childrenSubContainerCount = GetChildrenSubContainerCount();
            return selectingSubContainer.MenuIndex + childrenSubContainerCount * Page;
        }
        /// <summary>
        /// Same entry index as the overload above, but gated on this menu being the target instead
        /// of on focus.
        /// </summary>
        internal override int GetSelectIndexWithChildern(AbstractRenderObject menuContiner)
        {
            if (selectingSubContainer == null)
            {
                return -1;
            }

            if (menuContiner != this)
            {
                return -1;
            }

            int childrenSubContainerCount = GetChildrenSubContainerCount();
            return selectingSubContainer.MenuIndex + childrenSubContainerCount * Page;
        }
        /// <summary>
        /// Matches the page-local MenuIndex without changing Page, deselects every other slot, and
        /// repeats the same index in all children. If no slot matches, the previous selection field
        /// stays as it was but is no longer marked selected.
        /// </summary>
        internal override void SetSelectIndexWithChildern(int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                if(menuSubContainer.MenuIndex == index)
                {
                    SelectingSubContainer = menuSubContainer;
                }
                else
                {
                    menuSubContainer.Selected = false;
                }
                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }
            foreach (AbstractRenderObject child in Children)
            {
                child.SetSelectIndexWithChildern(index);
            }
        }
        /// <summary>
        /// Guid.Empty stands for no selection or no focus.
        /// </summary>
        internal override Guid GetSelectOpenMenuGuidWithChildern()
        {
            if (selectingSubContainer == null)
            {
                return Guid.Empty;
            }
            if (!isFocused)
            {
                return Guid.Empty;
            }
            GetChildrenSubContainerCount();
            return selectingSubContainer.OpenMenuGuid;
        }
        internal override bool IsHiddingSelectHideContainerOption()
        {
            if (selectingSubContainer == null)
            {
                return false;
            }
            if (!isFocused)
            {
                return false;
            }
            return selectingSubContainer.UseHideContainerOptionWhenOpen;
        }
        /// <summary>
        /// Returns -1 when nothing is selected, the menu lacks focus, or the selected slot has no
        /// slider. Children are asked first, and a child's answer is taken only when it is at least
        /// 1; anything lower falls back to this menu's own slider value.
        /// </summary>
        internal override float GetSelectSliderValueWithChildern()
        {
            if (SelectingSubContainer == null)
            {
                return -1f;
            }

            if (!isFocused)
            {
                return -1f;
            }

            SliderPanel sliderPanel = SelectingSubContainer.GetSliderPanelFromChildren();
            if (sliderPanel == null)
            {
                return -1f;
            }

            foreach (AbstractRenderObject child in Children)
            {
                var value = child.GetSelectSliderValueWithChildern();
                if (value >= 1)
                {
                    return value;
                }
            }

            return sliderPanel.GetValue();
        }
        /// <summary>
        /// Looks up the slot by page-local MenuIndex in this menu, then in children; a child's
        /// answer counts only when at least 1, and -1 means not found.
        /// </summary>
        internal override float GetSliderValueWithChildern(int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                if(menuSubContainer.MenuIndex == index)
                {
                    SliderPanel sliderPanel = menuSubContainer.GetSliderPanelFromChildren();
                    if(sliderPanel != null)
                    {
                        return sliderPanel.GetValue();
                    }
                }

                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }

            foreach (AbstractRenderObject child in Children)
            {
                var value = child.GetSliderValueWithChildern(index);
                if (value >= 1)
                {
                    return value;
                }
            }
            return -1;
        }
        /// <summary>
        /// Value and index go to every slot and every child; matching the index is left to those
        /// calls.
        /// </summary>
        internal override void SetSliderValueWithChildern(float value, int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                menuSubContainer.SetSliderValue(value, index);
                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.SetSliderValueWithChildern(value, index);
            }
        }
        /// <summary>
        /// Like the slider lookup, but a child's answer counts when it is 0 or more, and -1 means
        /// not found.
        /// </summary>
        internal override int GetSpinValueWithChildern(int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                if (menuSubContainer.MenuIndex == index)
                {
                    SpinPanel spinPanel = menuSubContainer.GetSpinPanelFromChildren();
                    if (spinPanel != null)
                    {
                        return spinPanel.GetValue();
                    }
                }

                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }

            foreach (AbstractRenderObject child in Children)
            {
                var value = child.GetSpinValueWithChildern(index);
                if (value >= 0)
                {
                    return value;
                }
            }
            return -1;
        }
        internal override void SetSpinValueWithChildern(int value, int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                menuSubContainer.SetSpinValue(value, index);
                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.SetSpinValueWithChildern(value, index);
            }
        }
        /// <summary>
        /// Searches only this menu's own slots; 0 when no slot with that index has a slider.
        /// </summary>
        internal override float GetSliderMaximumValueWithChildern(int index)
        {
            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                if (menuSubContainer.MenuIndex == index)
                {
                    SliderPanel sliderPanel = menuSubContainer.GetSliderPanelFromChildren();
                    if (sliderPanel != null)
                    {
                        return sliderPanel.GetMaximumValue();
                    }
                }

                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }
            return 0;
        }

        /// <summary>
        /// Marks every slot selected or unselected; on turning it off the current selection is
        /// highlighted again. While the flag is on, every navigation method returns false.
        /// </summary>
        internal override void EnableSelectAll(bool enableSelectAll)
        {
            selectAll = enableSelectAll;

            MenuSubContainer menuSubContainer = headSubContainer;
            while (menuSubContainer != null)
            {
                menuSubContainer.Selected = enableSelectAll;
                menuSubContainer = menuSubContainer.Next as MenuSubContainer;
            }
            if (!enableSelectAll && selectingSubContainer != null)
                selectingSubContainer.Selected = true;

            foreach (AbstractRenderObject child in Children)
            {
                child.EnableSelectAll(enableSelectAll);
            }
        }

        /// <summary>
        /// The body renderer is moved with the menu; the page indicator follows through its parent
        /// link.
        /// </summary>
        public override void SetPosition(Vector2 position)
        {
            base.SetPosition(position);
            menuRenderObject.SetPosition(position);
        }

        /// <summary>
        /// Builds the layout settings that sub panels share, taken from this menu's settings.
        /// </summary>
        internal MenuSubPanelProperty CreateMenuSubPanelProperty()
        {
            Vector2 subItemsBaseSize = new Vector2(menuItem.subItemsBaseWidth, menuItem.subItemsBaseHeight);
            return new MenuSubPanelProperty(
                menuItem.subItemSelectedBackground,
                menuItem.subItemBaseBackground,
                menuItem.subItemCursor,
                subItemsBaseSize,
                menuItem.offset,
                menuItem.subItemMergin,
                menuItem.subItemCursorOffset,
                menuItem.subItemsLayoutType,
                menuItem.subItemOrigin,
                menuItem.actionTypes,
                menuItem.useBlinker,
                menuItem.sizeOfSubItemRowOrColumn
                );
        }
        internal int GetChildrenSubContainerCount()
        {
            return menuSubContainers.Count;
        }
        /// <summary>
        /// Rejects a duplicate with false. The linking arithmetic treats the new slot as the last
        /// list element and uses its MenuIndex for row and column math, so slots are added in
        /// MenuIndex order starting at 0, and sizeOfSubItemRowOrColumn is above zero. The order of
        /// the four link steps matters, because later steps overwrite links set by earlier ones for
        /// row and column heads.
        /// </summary>
        internal bool AddMenuSubContainer(MenuSubContainer menuSubContainer)
        {
            if (menuSubContainers.Contains(menuSubContainer)) return false;

            menuSubContainers.Add(menuSubContainer);
            LinkPreviousRowOrColumnMenuSubContainer(menuSubContainer);

            LinkHeadRowOrColumnMenuSubContainer(menuSubContainer);
            LinkPreviouSubContainer(menuSubContainer);
            LinkHeadSubContainerSameRowOrColumn(menuSubContainer);
            return true;
        }
        /// <summary>
        /// Links the slot to the one a full row or column back. In vertical layout with rows of 3,
        /// slot 4 gets UpNext = slot 1 and slot 1 gets DownNext = slot 4. Slots in the first row or
        /// column start linked to themselves on that axis.
        /// </summary>
        private void LinkPreviousRowOrColumnMenuSubContainer(MenuSubContainer menuSubContainer)
        {
            if (menuSubContainer.MenuIndex < menuItem.sizeOfSubItemRowOrColumn)
            {
                if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
                {
                    menuSubContainer.DownNext = menuSubContainer;
                    menuSubContainer.UpNext = menuSubContainer;
                }
                else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
                {
                    menuSubContainer.RightNext = menuSubContainer;
                    menuSubContainer.LeftNext = menuSubContainer;

                }
                return;
            }

            // The new slot sits at Count - 1, so the slot one row or column back is
            // sizeOfSubItemRowOrColumn positions earlier.
            int neededIndex = menuSubContainers.Count - 1 - menuItem.sizeOfSubItemRowOrColumn;
            MenuSubContainer neighborMenuSubContainer = menuSubContainers[neededIndex];

            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
            {
                neighborMenuSubContainer.DownNext = menuSubContainer;
                menuSubContainer.UpNext = neighborMenuSubContainer;
            }
            else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
            {
                neighborMenuSubContainer.RightNext = menuSubContainer;
                menuSubContainer.LeftNext = neighborMenuSubContainer;
            }

        }
        /// <summary>
        /// Wraps the axis around: the first slot in the new slot's column (vertical) or row
        /// (horizontal) points back to the new slot, and the new slot points on to it. With rows of
        /// 3, slot 4 gets DownNext = slot 1 and slot 1 gets UpNext = slot 4.
        /// </summary>
        private void LinkHeadRowOrColumnMenuSubContainer(MenuSubContainer menuSubContainer)
        {
            int neededIndex = menuSubContainer.MenuIndex % menuItem.sizeOfSubItemRowOrColumn;
            MenuSubContainer headMenuSubContainer = menuSubContainers[neededIndex];
            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
            {
                headMenuSubContainer.UpNext = menuSubContainer;
                menuSubContainer.DownNext = headMenuSubContainer;
            }
            else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
            {
                headMenuSubContainer.LeftNext = menuSubContainer;
                menuSubContainer.RightNext = headMenuSubContainer;
            }
        }
        /// <summary>
        /// Links the slot to the one added just before it within the same row or column; a slot
        /// that starts a new row or column links to itself on that axis instead.
        /// </summary>
        private void LinkPreviouSubContainer(MenuSubContainer menuSubContainer)
        {
            if (menuSubContainer.MenuIndex % menuItem.sizeOfSubItemRowOrColumn == 0)
            {
                if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
                {
                    menuSubContainer.RightNext = menuSubContainer;
                    menuSubContainer.LeftNext = menuSubContainer;
                }
                else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
                {
                    menuSubContainer.DownNext = menuSubContainer;
                    menuSubContainer.UpNext = menuSubContainer;
                }
                return;
            }
            // Count - 2 is the slot added just before the new one.
            int neededIndex = menuSubContainers.Count - 2;
            MenuSubContainer neighborMenuSubContainer = menuSubContainers[neededIndex];
            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
            {
                neighborMenuSubContainer.RightNext = menuSubContainer;
                // In vertical layout the previous slot stops being the row's tail now that a slot
                // follows it.
                neighborMenuSubContainer.TailEdge = false;
                menuSubContainer.LeftNext = neighborMenuSubContainer;
            }
            else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
            {
                neighborMenuSubContainer.DownNext = menuSubContainer;
                menuSubContainer.UpNext = neighborMenuSubContainer;
            }
        }
        /// <summary>
        /// Closes the row or column into a ring and marks its edges: the starting slot is the head
        /// edge and the new slot becomes the tail edge. For a slot that starts a row, the start is
        /// the slot itself, so it ends up as both head and tail and linked to itself. With rows of
        /// 3, slot 4 gets RightNext = slot 3 and slot 3 gets LeftNext = slot 4.
        /// </summary>
        private void LinkHeadSubContainerSameRowOrColumn(MenuSubContainer menuSubContainer)
        {
            int neededIndex = menuSubContainer.MenuIndex % menuItem.sizeOfSubItemRowOrColumn;
            // The row's first slot sits MenuIndex mod size positions before the new slot, which is
            // at Count - 1.
            neededIndex = menuSubContainers.Count - 1 - neededIndex;

            MenuSubContainer neighborMenuSubContainer = menuSubContainers[neededIndex];
            if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL)
            {
                neighborMenuSubContainer.LeftNext = menuSubContainer;
                neighborMenuSubContainer.TailEdge = false;
                neighborMenuSubContainer.HeadEdge = true;
                menuSubContainer.RightNext = neighborMenuSubContainer;
                menuSubContainer.TailEdge = true;
            }
            else if (menuItem.subItemsLayoutType == MenuSettings.MenuItem.SubItemsLayoutType.HORIZONTAL)
            {
                neighborMenuSubContainer.UpNext = menuSubContainer;
                neighborMenuSubContainer.HeadEdge = true;
                neighborMenuSubContainer.TailEdge = false;
                menuSubContainer.DownNext = neighborMenuSubContainer;
                menuSubContainer.TailEdge = true;
            }
        }
        /// <summary>
        /// Follows the direction link, skipping disabled slots and slots past the last entry on the
        /// current page. If the walk comes back to the starting slot it returns false, and that
        /// slot is selected again through the setter. Menus with fewer than 2 entries never move.
        /// </summary>
        internal bool GoNextSubContainer(NextObjectTypes nextObjectTypes)
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent < 2) return false;

            SelectingSubContainer.Selected = false;
            AbstractRenderObject check = SelectingSubContainer;
            SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
            while (!IsUsable(selectingSubContainer) || !selectingSubContainer.Enable)
            {
                if (check == selectingSubContainer) return false;
                SelectingSubContainer.Selected = false;
                SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
            }
            return true;
        }
        /// <summary>
        /// Steps backward along the Previous chain, wrapping to the tail. Disabled slots are
        /// skipped on the first lap; after coming back to the start once they are accepted if
        /// usable. Returns false if it ends on the starting slot.
        /// </summary>
        internal bool GoPreviousSubContainer()
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent < 2) return false;

            SelectingSubContainer.Selected = false;
            AbstractRenderObject check = SelectingSubContainer;
            if (SelectingSubContainer.Previous == null)
                SelectingSubContainer = TailSubContainer;
            else
                SelectingSubContainer = SelectingSubContainer.Previous as MenuSubContainer;
            bool cycled = false;
            while (!IsUsable(selectingSubContainer) || (!cycled && !selectingSubContainer.Enable))
            {
                SelectingSubContainer.Selected = false;
                if (SelectingSubContainer.Previous == null)
                    SelectingSubContainer = TailSubContainer;
                else
                    SelectingSubContainer = SelectingSubContainer.Previous as MenuSubContainer;
                if (check == selectingSubContainer)
                {
                    if (cycled) return false;
                    cycled = true;
                }
            }
            if (check == selectingSubContainer) return false;
            return true;
        }
        /// <summary>
        /// Advances the page, wrapping from the last page to 0, then steps back until the selection
        /// is usable. With 10 entries over 4 slots, page 2 holds only slots 0 and 1, so a selection
        /// on slot 3 moves back to slot 1.
        /// </summary>
        internal bool GoNextPageSubContainer()
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent == 0) return false;
            if (pageSize == 0)
                return false;

            Page++;
            if (Page > pageSize)
                Page = 0;

            while (!IsUsable(selectingSubContainer))
            {
                GoPreviousSubContainer();
            }

            return true;
        }
        /// <summary>
        /// Moves to the previous page, wrapping from 0 to the last page, then pulls the selection
        /// back into range as GoNextPageSubContainer does.
        /// </summary>
        internal bool GoPreviousPageSubContainer()
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent == 0) return false;
            if (pageSize == 0)
                return false;

            Page--;
            if (Page < 0)
                Page = pageSize;

            while (!IsUsable(selectingSubContainer))
            {
                GoPreviousSubContainer();
            }

            return true;
        }
        /// <summary>
        /// After a page flip, walks along the ring in the given direction until it reaches a
        /// usable, enabled slot with the head edge flag; returns false if it comes back to where it
        /// started.
        /// </summary>
        private bool GoSameRowOrColumnHeadSubContainer(NextObjectTypes nextObjectTypes)
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent < 2) return false;
            SelectingSubContainer.Selected = false;
            AbstractRenderObject check = SelectingSubContainer;
            SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
            while (!IsUsable(selectingSubContainer) || !selectingSubContainer.Enable || !selectingSubContainer.HeadEdge)
            {
                if (check == selectingSubContainer) return false;
                SelectingSubContainer.Selected = false;
                SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
            }
            return true;
        }
        /// <summary>
        /// Walks to the tail of the row or column. The last entry on the page also counts as a
        /// tail, because a short last page may end partway through a row.
        /// </summary>
        private bool GoSameRowOrColumnTailSubContainer(NextObjectTypes nextObjectTypes)
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent < 2) return false;
            SelectingSubContainer.Selected = false;
            AbstractRenderObject check = SelectingSubContainer;
            SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
            bool tailEdge = selectingSubContainer.TailEdge;
            if (IsLast(selectingSubContainer)) tailEdge = true;
            while (!IsUsable(selectingSubContainer) || !selectingSubContainer.Enable || !tailEdge)
            {
                if (check == selectingSubContainer) return false;
                SelectingSubContainer.Selected = false;
                SelectingSubContainer = SelectingSubContainer.GetNextRenderObject(nextObjectTypes) as MenuSubContainer;
                tailEdge = selectingSubContainer.TailEdge;
                if (IsLast(selectingSubContainer)) tailEdge = true;
            }
            return true;
        }
        /// <summary>
        /// Jumps straight to the given page; returns false when it is already the current page,
        /// then pulls the selection back into range.
        /// </summary>
        internal bool GoSelectPageSubContainer(int page)
        {
            if (SelectingSubContainer == null) return false;

            if (!IsVisible) return false;
            if (selectAll) return false;
            if (maximumContent == 0) return false;
            if (pageSize == 0)
                return false;

            if (Page == page) return false;
            Page = page;

            while (!IsUsable(selectingSubContainer))
            {
                GoPreviousSubContainer();
            }

            return true;
        }
        /// <summary>
        /// Selects the given object only if it is in this menu's Next/Previous chain and not
        /// already selected; true means the selection changed.
        /// </summary>
        internal bool SelectMenusSubContainer(AbstractRenderObject menuSubContainer)
        {
            MenuSubContainer candidate = headSubContainer;
            while (candidate != null)
            {
                if (candidate == menuSubContainer && SelectingSubContainer != menuSubContainer)
                {
                    SelectingSubContainer.Selected = false;
                    SelectingSubContainer = candidate;
                    return true;
                }
                candidate = candidate.Next as MenuSubContainer;
            }
            return false;
        }
        /// <summary>
        /// No effect when nothing is selected or the selected slot has no slider panel.
        /// </summary>
        private void AddSliderPanelValue(float value)
        {
            if (SelectingSubContainer == null) return;

            SliderPanel sliderPanel = SelectingSubContainer.GetSliderPanelFromChildren();
            if (sliderPanel == null) return;
            sliderPanel.AddValue(value);
        }
        private void AddSpinPanelValue(int value)
        {
            if (SelectingSubContainer == null) return;

            SpinPanel spinPanel = SelectingSubContainer.GetSpinPanelFromChildren();
            if (spinPanel == null) return;
            spinPanel.AddValue(value);
        }

        /// <summary>
        /// A slot is usable when its entry index is below the total: with 4 slots, 10 entries and
        /// Page 2, slot 1 is entry 9 and usable, slot 2 would be entry 10 and is not.
        /// </summary>
        internal bool IsUsable(MenuSubContainer menuSubContainer)
        {
            return maximumContent > menuSubContainer.MenuIndex + GetChildrenSubContainerCount() * Page;
        }
        /// <summary>
        /// True for the slot holding the final entry, e.g. slot 1 on page 2 with 4 slots and 10
        /// entries.
        /// </summary>
        internal bool IsLast(MenuSubContainer menuSubContainer)
        {
            return maximumContent - 1 == menuSubContainer.MenuIndex + GetChildrenSubContainerCount() * Page;
        }



        /// <summary>
        /// forceSelected keeps the current slot highlighted even when focus is lost.
        /// </summary>
        internal void ChangeFocus(bool focus, bool forceSelected)
        {
            isFocused = focus;
            if (selectingSubContainer != null)
            {
                bool selected = isFocused;
                if (forceSelected) selected = true;
                selectingSubContainer.Selected = selected;
            }
        }
        /// <summary>
        /// When false, UpdateCallback still refreshes the renderers but ignores keys and touch.
        /// </summary>
        internal void EnableAutoUpdateInput(bool autoUpdateInput)
        {
            this.autoUpdateInput = autoUpdateInput;
        }

        public override void SetSize(Vector2 size)
        {
            base.SetSize(size);
            menuRenderObject.SetSize(size);
        }

        public override bool ContainsRenderContent()
        {
            return menuRenderObject.ContainsRenderContent() || base.ContainsRenderContent();
        }

        /// <summary>
        /// Layout settings handed to sub panels; the parameterless constructor gives empty images,
        /// zero sizes and offsets, a vertical layout from the top-left, a blinker, and one slot per
        /// row or column.
        /// </summary>
        internal class MenuSubPanelProperty
        {
            internal Guid SelectedWindow { get; set; }
            internal Guid SelectableWindow { get; set; }
            internal Guid CursorImage { get; set; }
            internal Vector2 Size { get; set; }
            internal Vector2 Offset { get; set; }
            internal Vector2 PanelOffset { get; set; }
            internal Vector2 CursorOffset { get; set; }
            internal MenuSettings.MenuItem.SubItemsLayoutType LayoutType { get; set; }
            internal MenuSettings.MenuItem.Origin Origin { get; set; }
            internal bool UseBlinker { get; set; }
            internal int SizeOfRowOrColumn { get; set; }

            internal MenuSubPanelProperty()
            {
                SelectedWindow = Guid.Empty;
                SelectableWindow = Guid.Empty;
                CursorImage = Guid.Empty;
                Size = Vector2.Zero;
                Offset = Vector2.Zero;
                PanelOffset = Vector2.Zero;
                CursorOffset = Vector2.Zero;
                LayoutType = MenuSettings.MenuItem.SubItemsLayoutType.VERTICAL;
                Origin = MenuSettings.MenuItem.Origin.TOP_LEFT;
                UseBlinker = true;
                SizeOfRowOrColumn = 1;
            }

            internal MenuSubPanelProperty(Guid selectedWindow, Guid selectableWindow, Guid cursorImage, Vector2 size, Vector2 offset, Vector2 panelOffset, Vector2 cursorOffset, MenuSettings.MenuItem.SubItemsLayoutType layoutType, MenuSettings.MenuItem.Origin origin, MenuSettings.MenuItem.ActionTypes action, bool useBlinker, int sizeOfRowOrColumn)
            {
                SelectedWindow = selectedWindow;
                SelectableWindow = selectableWindow;
                CursorImage = cursorImage;
                Size = size;
                Offset = offset;
                PanelOffset = panelOffset;
                CursorOffset = cursorOffset;
                LayoutType = layoutType;
                Origin = origin;
                UseBlinker = useBlinker;
                SizeOfRowOrColumn = sizeOfRowOrColumn;
            }
        }
    }
}
