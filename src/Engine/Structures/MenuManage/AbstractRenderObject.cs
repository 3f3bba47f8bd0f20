/*
 * Holds a tree of menu render objects, each with a position, size, scale, alpha, touch rectangle
 * and list of children, and works out its screen position, scale, alpha and clip rectangle by
 * combining its own values with those of its parent chain. Update and Draw, called on a root,
 * first handle the object itself through the abstract UpdateCallback or DrawCallback and then
 * recurse into Children in list order. Most other members are virtual hooks that forward to
 * children or merge their answers, returning the first meaningful result found depth-first, so
 * derived classes override them where they hold real state. Parent, Depth and the Children list
 * must agree; the parent-taking constructor, AddChild, RemoveChild and RemoveFromParent share the
 * work of keeping them consistent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Mellero.Engine
{
    /// <summary>
    /// Abstract node: derived classes supply UpdateCallback and DrawCallback and override the
    /// forwarding hooks they need, while the tree logic here works only on Parent and Children.
    /// </summary>
    public abstract class AbstractRenderObject
    {
        /// <summary>
        /// Identifier compared in SetSelectingRenderObject; constructors that take no guid leave it
        /// at Guid.Empty.
        /// </summary>
        protected Guid guid;
        /// <summary>
        /// When false, Draw skips this object and its whole subtree, and DrawTouchCollider does the
        /// same.
        /// </summary>
        protected bool drawable;
        /// <summary>
        /// Set and cleared only through Lock and UnLock, which always apply to the whole subtree;
        /// IsLockedWithChildern reads it.
        /// </summary>
        protected bool locked;
        /// <summary>
        /// Local scale; GetRenderScale multiplies it by every ancestor's scale, so it is relative
        /// to the parent.
        /// </summary>
        protected Vector2 scale;
        /// <summary>
        /// Local opacity; GetRenderAlpha multiplies it with the ancestors' values, so 0.5 under a
        /// parent at 0.5 renders at 0.25.
        /// </summary>
        protected float alpha;
        /// <summary>
        /// Hit area for IsTouching; created from Position and Size at construction, then moved to
        /// the render position and scaled size on every Update.
        /// </summary>
        protected TouchRectCollider touchRectCollider;
        /// <summary>
        /// Colour set by ChangeSubMenuContainerRenderStatus when overriding, null otherwise;
        /// reading it is left to derived classes.
        /// </summary>
        protected System.Nullable<Color> overrideRenderColor;

        /// <summary>
        /// Set by the parent-taking constructor and cleared by RemoveChild and RemoveFromParent;
        /// AddChild alone does not set it.
        /// </summary>
        internal AbstractRenderObject Parent { get; set; }
        internal List<AbstractRenderObject> Children { get; set; }
        /// <summary>
        /// Copied from the parent on every Update, so for a child a value set directly lasts only
        /// until the next Update.
        /// </summary>
        internal bool IsVisible { get; set; }
        internal bool IsInOutAnimating { get; set; }
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }
        /// <summary>
        /// Distance from the root: 0 for a root, parent.Depth + 1 when built with a parent;
        /// DrawTouchCollider picks its colour from it.
        /// </summary>
        internal int Depth { get; set; }
        /// <summary>
        /// Neighbour links; GetNextRenderObject exposes only the four directional ones, not
        /// Previous and Next.
        /// </summary>
        internal AbstractRenderObject Previous { get; set; }
        internal AbstractRenderObject Next { get; set; }
        internal AbstractRenderObject RightNext { get; set; }
        internal AbstractRenderObject LeftNext { get; set; }
        internal AbstractRenderObject UpNext { get; set; }
        internal AbstractRenderObject DownNext { get; set; }
        /// <summary>
        /// Maps a direction to the matching neighbour link; NONE, AMOUNT and any other value give
        /// null, as does an unset link.
        /// </summary>
        internal AbstractRenderObject GetNextRenderObject(NextObjectTypes nextObjectTypes)
        {
            switch (nextObjectTypes)
            {
                case NextObjectTypes.NONE:
                    return null;

                case NextObjectTypes.UP:
                    return UpNext;

                case NextObjectTypes.DOWN:
                    return DownNext;

                case NextObjectTypes.RIGHT:
                    return RightNext;

                case NextObjectTypes.LEFT:
                    return LeftNext;

                case NextObjectTypes.AMOUNT:
                    return null;

                default:
                    return null;
            }
        }
        /// <summary>
        /// When true, DrawAll adds a translucent rectangle over the object's scaled bounds;
        /// SetSelectingRenderObject sets it.
        /// </summary>
        public bool DrawableSizeRect { get; set; }

        /// <summary>
        /// Base state for every other constructor: a root with no children, drawable, unlocked,
        /// hidden, unit scale, full alpha and zero position and size.
        /// </summary>
        internal AbstractRenderObject()
        {
            guid = Guid.Empty;
            Parent = null;
            Children = new List<AbstractRenderObject>();
            drawable = true;
            locked = false;
            IsVisible = false;
            IsInOutAnimating = false;
            Position = new Vector2(0, 0);
            Size = new Vector2(0, 0);
            scale = new Vector2(1, 1);
            alpha = 1;
            Depth = 0;
            // Built with zero position and size here; the constructors that take a position or
            // size replace it.
            touchRectCollider = new TouchRectCollider(Position, Size);
            Previous = null;
            Next = null;
            RightNext = null;
            LeftNext = null;
            UpNext = null;
            DownNext = null;
            DrawableSizeRect = false;
        }
        internal AbstractRenderObject(Guid guid)
            : this()
        {
            this.guid = guid;
        }
        /// <summary>
        /// Attaches to the parent at construction: the child is appended to parent.Children and
        /// placed one level deeper, e.g. under a root at Depth 0 it gets Depth 1.
        /// </summary>
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent)
            : this(guid)
        {
            Parent = parent;
            if (null != parent)
            {
                parent.AddChild(this);
                Depth = parent.Depth + 1;
            }
        }
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, bool drawable)
            : this(guid, parent)
        {
            this.drawable = drawable;
        }
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, bool drawable, Vector2 position)
            : this(guid, parent, drawable)
        {
            Position = position;
            // Size is still zero at this point, so the collider starts as a point at position
            // until the size-taking constructor replaces it or Update resizes it.
            touchRectCollider = new TouchRectCollider(position, Size);
        }
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, bool drawable, Vector2 position, Vector2 size)
            : this(guid, parent, drawable, position)
        {
            Size = size;
            // Replaces the collider built by the previous constructor in the chain, now with the
            // real size.
            touchRectCollider = new TouchRectCollider(position, size);
        }
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, bool drawable, Vector2 position, Vector2 size, Vector2 scale)
            : this(guid, parent, drawable, position, size)
        {
            this.scale = scale;
        }
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, bool drawable, Vector2 position, Vector2 size, Vector2 scale, float alpha)
            : this(guid, parent, drawable, position, size, scale)
        {
            this.alpha = alpha;
        }
        /// <summary>
        /// Only Drawable, Position, Size, Scale and Alpha are passed on, so the property's Offset
        /// and Color have no effect on the new object.
        /// </summary>
        internal AbstractRenderObject(Guid guid, AbstractRenderObject parent, RenderProperty renderProperty)
            : this(guid, parent, renderProperty.Drawable, renderProperty.Position, renderProperty.Size, renderProperty.Scale, renderProperty.Alpha)
        {
        }
        /// <summary>
        /// Value bag of render settings; the default constructor gives a drawable, white, fully
        /// opaque object at the origin with zero size and unit scale.
        /// </summary>
        internal class RenderProperty
        {
            internal bool Drawable { get; set; }
            internal Vector2 Position { get; set; }
            internal Vector2 Offset { get; set; }
            internal Vector2 Size { get; set; }
            internal Vector2 Scale { get; set; }
            internal Color Color { get; set; }
            internal float Alpha { get; set; }


            internal RenderProperty()
            {
                Drawable = true;
                Position = Vector2.Zero;
                Offset = Vector2.Zero;
                Size = Vector2.Zero;
                Scale = Vector2.One;
                Color = Color.White;
                Alpha = 1.0f;
            }
            internal RenderProperty(bool drawable, Vector2 position, Vector2 offset, Vector2 size, Vector2 scale, Color color, float alpha)
            {
                this.Drawable = drawable;
                this.Position = position;
                this.Offset = offset;
                this.Size = size;
                this.Scale = scale;
                this.Color = color;
                this.Alpha = alpha;
            }
        }
        /// <summary>
        /// Carries a colour that ChangeSubMenuContainerRenderStatus applies as an override, plus a
        /// list of indices that starts empty.
        /// </summary>
        internal class RenderStatus
        {
            internal Color color;
            internal List<int> indices;

            internal RenderStatus()
            {
                color = Color.White;
                indices = new List<int>();
            }
            internal RenderStatus(Color color)
                : this()
            {
                this.color = color;
            }
        }
        /// <summary>
        /// Snapshot of the current drawable flag, position, size, scale and alpha, with zero offset
        /// and white colour; passing it to the RenderProperty constructor gives an object with the
        /// same values.
        /// </summary>
        internal virtual RenderProperty CreateRenderProperty()
        {
            return new RenderProperty(drawable, Position, Vector2.Zero, Size, scale, Color.White, alpha);
        }

        /// <summary>
        /// Per-frame update, run on this object first and then depth-first through Children in list
        /// order.
        /// </summary>
        internal void Update()
        {
            // The collider is moved before UpdateCallback so touch tests in the callback see the
            // current render position and scaled size.
            touchRectCollider.SetPositinAndLength(GetRenderPosition(), GetScaledSize());
            UpdateCallback();

            if (null != Parent)
            {
                // Visibility is inherited after the callback, so UpdateCallback still sees the
                // previous value; the children updated below then inherit this object's new value
                // in the same frame.
                IsVisible = Parent.IsVisible;
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.Update();
            }
        }

        protected abstract void UpdateCallback();

        /// <summary>
        /// Draws the object's own content first, then each child through Draw so a non-drawable
        /// child drops its own subtree, and the size rectangle last over everything.
        /// </summary>
        protected virtual void DrawAll()
        {
            DrawCallback();
            foreach (AbstractRenderObject child in Children)
            {
                child.Draw();
            }

            if (DrawableSizeRect)
            {
                DrawSizeRect();
            }
        }

        protected abstract void DrawCallback();

        /// <summary>
        /// Entry point for drawing; returning early when IsDrawable is false skips DrawCallback and
        /// all descendants.
        /// </summary>
        internal void Draw()
        {
            if (!this.IsDrawable)
            {
                return;
            }

            DrawAll();
        }
        /// <summary>
        /// Derived classes can override this to add conditions beyond the drawable flag.
        /// </summary>
        protected virtual bool IsDrawable { get { return drawable; } }
        /// <summary>
        /// Position among the parent's children when the parent is a MenuContainer, otherwise -1;
        /// IndexOf also gives -1 if the object is missing from that list.
        /// </summary>
        public int Index
        {
            get
            {
                if (Parent is MenuContainer)
                    return (Parent as MenuContainer).Children.IndexOf(this);

                return -1;
            }
        }

        /// <summary>
        /// Fills the object's render bounds with red at alpha 60 of 255, with the colour channels
        /// scaled by the same factor, so red becomes about 60 while green and blue stay 0.
        /// </summary>
        protected virtual void DrawSizeRect()
        {
            var position = GetRenderPosition();

            var size = GetScaledSize();
            Color drawColor = Color.Red;
            
            // draw clear? rec.
            drawColor.A = (byte)60;

            // Premultiplies the colour by its alpha: mul is 60/255, about 0.235.
            float mul = drawColor.A / 255.0f;
            drawColor = new Color(
                (int)(byte)(drawColor.R * mul),
                (int)(byte)(drawColor.G * mul), 
                (int)(byte)(drawColor.B * mul),
                (int)drawColor.A);

            Graphics.DrawFillRect((int)position.X, (int)position.Y, (int)size.X, (int)size.Y, drawColor.R, drawColor.G, drawColor.B, drawColor.A, 1);
        }

        /// <summary>
        /// Debug pass drawing each collider in the subtree, coloured by Depth: red at 0 and at 3 or
        /// more, blue at 1, green at 2; a non-drawable object stops the recursion for its subtree.
        /// </summary>
        internal void DrawTouchCollider()
        {
            if (!drawable)
            {
                return;
            }
            Color drawColor = Color.Red;
            if(Depth == 1)
            {
                drawColor = Color.Blue;
            }
            if(Depth == 2)
            {
                drawColor = Color.Green;
            }
            touchRectCollider.Draw(drawColor);
            foreach(AbstractRenderObject child in Children)
            {
                child.DrawTouchCollider();
            }
        }

        /// <summary>
        /// Releases descendants bottom-up and empties Children; released children keep their Parent
        /// link, since only the list is cleared.
        /// </summary>
        internal virtual void Release()
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.Release();
            }

            Children.Clear();
        }
        /// <summary>
        /// The base only forwards to children; derived classes override Show, Hide and the
        /// container variants to act on themselves.
        /// </summary>
        internal virtual void Show()
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.Show();
            }
        }
        internal virtual void ShowContainer()
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.ShowContainer();
            }
        }
        internal virtual void Hide()
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.Hide();
            }
        }
        internal virtual void HideContainer()
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.HideContainer();
            }
        }
        /// <summary>
        /// Lock and UnLock always set the flag on every object in the subtree, not only on this
        /// one.
        /// </summary>
        internal void Lock()
        {
            locked = true;

            foreach (AbstractRenderObject child in Children)
            {
                child.Lock();
            }
        }
        /// <summary>
        /// 特定のメニューコンテナー以降にロック
        /// </summary>
        /// <param name="menuContiner"></param>
        internal virtual void Lock(AbstractRenderObject menuContiner)
        {
            // The base forwards the container to children without setting locked; derived classes
            // decide what locking from a container means.
            foreach (AbstractRenderObject child in Children)
            {
                child.Lock(menuContiner);
            }
        }
        internal void UnLock()
        {
            locked = false;

            foreach (AbstractRenderObject child in Children)
            {
                child.UnLock();
            }
        }

        /// <summary>
        /// True when this object or any descendant is locked; the search stops at the first one
        /// found.
        /// </summary>
        internal bool IsLockedWithChildern()
        {
            if (locked)
            {
                return true;
            }

            foreach (AbstractRenderObject child in Children)
            {
                if (child.IsLockedWithChildern())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Local size times the accumulated scale, e.g. Size (100, 40) under a total scale of (1,
        /// 2) gives (100, 80).
        /// </summary>
        public Vector2 GetScaledSize()
        {
            var renderScale = GetRenderScale();
            return new Vector2(Size.X * renderScale.X, Size.Y * renderScale.Y);
        }

        /// <summary>
        /// 親のPosition込みでPositionを取得
        /// </summary>
        /// <returns></returns>
        public virtual Vector2 GetRenderPosition()
        {
            // Sums positions up the parent chain without applying scale, e.g. a child at (5, 5)
            // under a parent rendered at (10, 20) renders at (15, 25).
            var renderPosition = new Vector2(Position.X, Position.Y);
            if (null != Parent)
            {
                renderPosition += Parent.GetRenderPosition();
            }

            return renderPosition;
        }
        public virtual Vector2 GetRenderScale()
        {
            var renderScale = new Vector2(scale.X, scale.Y);
            if (null != Parent)
            {
                // Component-wise product with the ancestors' scale, e.g. (0.5, 1) under a parent
                // at (2, 2) gives (1, 2).
                renderScale *= Parent.GetRenderScale();
            }
            return renderScale;
        }
        /// <summary>
        /// Each object defers to its parent, so the root's rectangle applies to the whole tree
        /// unless a derived class overrides; a root with no override returns a fixed 10000 by 10000
        /// rectangle at the origin.
        /// </summary>
        internal virtual Rectangle GetClipRectAngle()
        {
            if (null != Parent)
            {
                return Parent.GetClipRectAngle();
            }

            return new Rectangle(0, 0, 10000, 10000);
        }
        internal virtual float GetRenderAlpha()
        {
            var renderAlpha = alpha;
            if (null != Parent)
            {
                renderAlpha *= Parent.GetRenderAlpha();
            }
            return renderAlpha;
        }
        /// <summary>
        /// Sets only the local alpha; the rendered value still multiplies in the ancestors.
        /// </summary>
        internal virtual void SetRenderAlpha(float a)
        {
            alpha = a;
        }
        /// <summary>
        /// Base objects have no action; GetActionWithChildern searches the subtree for an override
        /// that returns one.
        /// </summary>
        internal virtual Common.Rom.MenuSettings.MenuItem.ActionTypes GetAction()
        {
            return Common.Rom.MenuSettings.MenuItem.ActionTypes.None;
        }


        // 以下Parent.Childern制御

        internal int ChildlenCount()
        {
            return Children.Count;
        }

        /// <summary>
        /// 親に追加
        /// </summary>
        /// <param name="child"></param>
        /// <returns>当該子がすでに含まれていたかどうか</returns>
        internal bool AddChild(AbstractRenderObject child)
        {
            // Returns false and leaves the list unchanged when the child is already present, true
            // after appending; the child's Parent and Depth are not touched here.
            if (Children.Contains(child))
            {
                return false;
            }

            Children.Add(child);
            return true;
        }

        /// <summary>
        /// 親から削除
        /// </summary>
        /// <param name="child"></param>
        /// <returns>当該子が親に含まれているかどうか</returns>
        internal bool RemoveChild(AbstractRenderObject child)
        {
            // Returns false when the child is not in the list; otherwise removes it and detaches
            // it by clearing its Parent and resetting its Depth to 0.
            if (!Children.Contains(child))
            {
                return false;
            }

            Children.Remove(child);

            child.Parent = null;
            child.Depth = 0;
            return true;
        }

        /// <summary>
        /// Removes every child through RemoveFromParent so each one is detached, not just dropped
        /// from the list.
        /// </summary>
        internal void ClearChildren()
        {
            // Iterates over a copy because RemoveFromParent removes from Children, and changing a
            // List during foreach throws.
            foreach (AbstractRenderObject child in Children.ToList())
            {
                child.RemoveFromParent();
            }

            Children.Clear();
        }

        /// <summary>
        /// 親から削除
        /// </summary>
        /// <returns>削除したときの親</returns>
        internal AbstractRenderObject RemoveFromParent()
        {
            // Returns null for a root, and also when the parent's list does not contain this
            // object, in which case Parent is left as it is.
            if (null == Parent)
            {
                return null;
            }

            // Saved first because RemoveChild clears Parent, and the caller gets this value back.
            AbstractRenderObject parent = Parent;
            if (!Parent.RemoveChild(this))
            {
                return null;
            }

            Parent = null;
            Depth = 0;
            return parent;
        }

        public bool IsTouching(Vector2 position)
        {
            return IsTouching(new SharpKmyMath.Vector2(position.X, position.Y));
        }
        /// <summary>
        /// The collider reports -2 for a miss; any other result counts as a hit.
        /// </summary>
        internal bool IsTouching(SharpKmyMath.Vector2 position)
        {
            if (-2 != touchRectCollider.IsTouching(position))
            {
                return true;
            }

            return false;
        }

        public bool IsTouchingAnything(Vector2 position)
        {
            return IsTouchingAnything(new SharpKmyMath.Vector2(position.X, position.Y));
        }
        /// <summary>
        /// True when the point hits this object or anything below it; the search stops at the first
        /// hit.
        /// </summary>
        internal bool IsTouchingAnything(SharpKmyMath.Vector2 position)
        {
            if (IsTouching(position))
            {
                return true;
            }

            foreach (AbstractRenderObject child in Children)
            {
                if (child.IsTouchingAnything(position))
                {
                    return true;
                }
            }

            return false;
        }

        public List<AbstractRenderObject> GetTouchingObjects(Vector2 position)
        {
            return GetTouchingObjects(new SharpKmyMath.Vector2(position.X, position.Y));
        }
        /// <summary>
        /// Collects every hit in the subtree in pre-order, parent before its children, into one
        /// list that the private overload fills without allocating a list per level.
        /// </summary>
        internal List<AbstractRenderObject> GetTouchingObjects(SharpKmyMath.Vector2 position)
        {
            List<AbstractRenderObject> result = new List<AbstractRenderObject>();
            if (IsTouching(position))
            {
                result.Add(this);
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.GetTouchingObjects(position, result);
            }

            return result;
        }
        private void GetTouchingObjects(SharpKmyMath.Vector2 position, List<AbstractRenderObject> result)
        {
            if (IsTouching(position))
            {
                result.Add(this);
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.GetTouchingObjects(position, result);
            }
        }

        /// <summary>
        /// タッチで決定したかどうか
        /// </summary>
        /// <returns></returns>
        internal virtual bool HaveDecidedByTouch()
        {
            // True as soon as any child reports a touch decision; the base object itself never
            // does.
            foreach (AbstractRenderObject child in Children)
            {
                if (child.HaveDecidedByTouch())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Returns the first child result whose first item is true; with none it gives (false, -1).
        /// </summary>
        internal virtual Tuple<bool, int> ForceUpdateSubContainerTouch()
        {
            foreach (AbstractRenderObject child in Children)
            {
                var result = child.ForceUpdateSubContainerTouch();
                if (result.Item1)
                {
                    return result;
                }
            }

            return Tuple.Create(false, -1);
        }

        /// <summary>
        /// True when this object or any descendant has IsVisible set, checked depth-first.
        /// </summary>
        internal bool IsVisibleWithChildern()
        {
            if (IsVisible)
            {
                return true;
            }

            foreach (AbstractRenderObject child in Children)
            {
                if (child.IsVisibleWithChildern())
                {
                    return true;
                }
            }

            return false;
        }
        internal bool IsInOutAnimatingWithChildern()
        {
            if (IsInOutAnimating)
            {
                return true;
            }

            foreach (AbstractRenderObject child in Children)
            {
                if (child.IsInOutAnimatingWithChildern())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Checks this object before its children, in pre-order, and returns the first action that
        /// is not None.
        /// </summary>
        internal Common.Rom.MenuSettings.MenuItem.ActionTypes GetActionWithChildern()
        {
            var result = GetAction();
            if (result != Common.Rom.MenuSettings.MenuItem.ActionTypes.None)
            {
                return result;
            }

            foreach (AbstractRenderObject child in Children)
            {
                result = child.GetActionWithChildern();
                if (result != Common.Rom.MenuSettings.MenuItem.ActionTypes.None)
                {
                    return result;
                }
            }

            return Common.Rom.MenuSettings.MenuItem.ActionTypes.None;
        }
        /// <summary>
        /// Unlike the parameterless overload, the base skips its own GetAction and asks only its
        /// children.
        /// </summary>
        internal virtual Common.Rom.MenuSettings.MenuItem.ActionTypes GetActionWithChildern(AbstractRenderObject menuContiner)
        {
            foreach (AbstractRenderObject child in Children)
            {
                Common.Rom.MenuSettings.MenuItem.ActionTypes result = child.GetActionWithChildern(menuContiner);
                if (result != Common.Rom.MenuSettings.MenuItem.ActionTypes.None)
                {
                    return result;
                }
            }

            return Common.Rom.MenuSettings.MenuItem.ActionTypes.None;
        }
        /// <summary>
        /// Returns the first non-negative index found depth-first, or -1 when no descendant has a
        /// selection.
        /// </summary>
        internal virtual int GetSelectIndexWithChildern()
        {
            foreach (AbstractRenderObject child in Children)
            {
                int selectIndex = child.GetSelectIndexWithChildern();
                if (0 <= selectIndex)
                {
                    return selectIndex;
                }
            }

            return -1;
        }
        internal virtual int GetSelectIndexWithChildern(AbstractRenderObject menuContiner)
        {
            foreach (AbstractRenderObject child in Children)
            {
                int selectIndex = child.GetSelectIndexWithChildern(menuContiner);
                if (0 <= selectIndex)
                {
                    return selectIndex;
                }
            }

            return -1;
        }
        internal virtual void SetSelectIndexWithChildern(int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.SetSelectIndexWithChildern(index);
            }
        }
        internal virtual void EnableSubPanelWithChildern(bool enable, int subPanelIndex)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.EnableSubPanelWithChildern(enable, subPanelIndex);
            }
        }
        /// <summary>
        /// Returns the first child result other than Guid.Empty; when there is none, result still
        /// holds Guid.Empty.
        /// </summary>
        internal virtual Guid GetSelectOpenMenuGuidWithChildern()
        {
            Guid result = Guid.Empty;
            foreach (AbstractRenderObject child in Children)
            {
                result = child.GetSelectOpenMenuGuidWithChildern();
                if (Guid.Empty != result)
                {
                    return result;
                }
            }

            return result;
        }
        internal virtual bool IsHiddingSelectHideContainerOption()
        {
            foreach (AbstractRenderObject child in Children)
            {
                if (child.IsHiddingSelectHideContainerOption())
                {
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The first non-negative value wins and -1 means none, so a negative slider value cannot
        /// be reported through this path.
        /// </summary>
        internal virtual float GetSelectSliderValueWithChildern()
        {
            foreach (AbstractRenderObject child in Children)
            {
                float selectValue = child.GetSelectSliderValueWithChildern();
                if (0 <= selectValue)
                {
                    return selectValue;
                }
            }

            return -1;
        }
        internal virtual float GetSliderValueWithChildern(int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                float selectValue = child.GetSliderValueWithChildern(index);
                if (0 <= selectValue)
                {
                    return selectValue;
                }
            }

            return -1.0f;
        }

        /// <summary>
        /// Unlike the value getters, a result counts only at 1.0 or more and 1.0 is the fallback,
        /// e.g. children giving 0.5 then 3 return 3, and no match returns 1.0.
        /// </summary>
        internal virtual float GetSliderMaximumValueWithChildern(int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                float selectValue = child.GetSliderMaximumValueWithChildern(index);
                if (1.0f <= selectValue)
                {
                    return selectValue;
                }
            }

            return 1.0f;
        }

        /// <summary>
        /// Setters broadcast to every child instead of stopping at the first match.
        /// </summary>
        internal virtual void SetSliderValueWithChildern(float value, int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.SetSliderValueWithChildern(value, index);
            }
        }

        /// <summary>
        /// Same first-non-negative search as the slider getters, with -1 when no descendant answers
        /// for this index.
        /// </summary>
        internal virtual int GetSpinValueWithChildern(int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                int selectValue = child.GetSpinValueWithChildern(index);
                if (0 <= selectValue)
                {
                    return selectValue;
                }
            }

            return -1;
        }

        internal virtual void SetSpinValueWithChildern(int value, int index)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.SetSpinValueWithChildern(value, index);
            }
        }

        internal virtual void ConfigureContentProperty(int maximumContent)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.ConfigureContentProperty(maximumContent);
            }
        }

        internal virtual void ConfigureContentProperty(int maximumContent, AbstractRenderObject menuContiner)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.ConfigureContentProperty(maximumContent, menuContiner);
            }
        }

        /// <summary>
        /// Resets the override first, so a call with overrride false removes any override across
        /// the whole subtree, and true gives every object the status colour.
        /// </summary>
        internal virtual void ChangeSubMenuContainerRenderStatus(RenderStatus renderStatus, bool overrride)
        {
            overrideRenderColor = null;
            if (overrride)
            {
                overrideRenderColor = renderStatus.color;
            }

            foreach (AbstractRenderObject child in Children)
            {
                child.ChangeSubMenuContainerRenderStatus(renderStatus, overrride);
            }
        }

        /// <summary>
        /// Data carrier passed down the tree by UpdateGameContent; each reference starts null.
        /// </summary>
        internal class GameContent
        {
            internal Mellero.Common.Rom.ItemType ItemType;
            internal Common.GameData.Party.ItemStack ItemStack { get; set; }
            internal Common.GameData.Hero Hero { get; set; }
            internal Common.Rom.NSkill Skill { get; set; }
            internal SaveProperty SaveData { get; set; }
            internal Common.Rom.Cast Cast { get; set; }

            internal Common.GameData.Hero Reserve { get; set; }

            internal GameContent()
            {
                ItemStack = null;
                // Starts one value below ItemActionHold in the ItemType enumeration.
                ItemType = Mellero.Common.Rom.ItemType.ItemActionHold - 1;
                Hero = null;
                Skill = null;
                SaveData = null;
                Cast = null;
            }
            /// <summary>
            /// Pairs a date string with the save data it belongs to; the default constructor leaves
            /// both null.
            /// </summary>
            internal class SaveProperty
            {
                internal string Date { get; set; }
                internal Mellero.Common.GameDataManager SaveData { get; set; }
                internal SaveProperty()
                {
                    Date = null;
                    SaveData = null;
                }
                internal SaveProperty(string date, Mellero.Common.GameDataManager saveData)
                {
                    Date = date;
                    SaveData = saveData;
                }
            }
        }

        /// <summary>
        /// The base only forwards; objects that show game data override it.
        /// </summary>
        internal virtual void UpdateGameContent(GameContent gameContent)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.UpdateGameContent(gameContent);
            }
        }

        internal virtual void EnableSelectAll(bool enableSelectAll)
        {
            foreach (AbstractRenderObject child in Children)
            {
                child.EnableSelectAll(enableSelectAll);
            }
        }

        /// <summary>
        /// Marks only objects whose guid equals the given one, and clears the mark on every other
        /// object in the subtree.
        /// </summary>
        internal void SetSelectingRenderObject(Guid guid)
        {
            DrawableSizeRect = this.guid == guid;
            foreach (AbstractRenderObject child in Children)
            {
                child.SetSelectingRenderObject(guid);
            }
        }

        public virtual void SetPosition(Vector2 position)
        {
            Position = position;
        }

        public virtual void SetSize(Vector2 size)
        {
            Size = size;
        }

        /// <summary>
        /// Empty in the base; derived classes that support rotation or flipping override these.
        /// </summary>
        public virtual void SetAngle(float angle)
        {

        }

        public virtual void SetFlip(int flip)
        {

        }

        /// <summary>
        /// Depth-first search of the subtree; the object itself does not count as its own
        /// descendant.
        /// </summary>
        public bool IsDescendants(AbstractRenderObject obj)
        {
            foreach (AbstractRenderObject child in Children)
            {
                if (child == obj)
                {
                    return true;
                }
                if(child.IsDescendants(obj))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Walks up the Parent chain starting at the parent; returns false for a root and when
        /// given the object itself.
        /// </summary>
        public bool IsAncestor(AbstractRenderObject obj)
        {
            var ancestor = this;
            while(ancestor.Parent != null)
            {
                if (ancestor.Parent == obj)
                {
                    return true;
                }
                ancestor = ancestor.Parent;
            }
            return false;
        }

        /// <summary>
        /// The base holds no content of its own, so the answer comes only from descendants; a leaf
        /// without an override returns false.
        /// </summary>
        public virtual bool ContainsRenderContent()
        {
            foreach (AbstractRenderObject child in Children)
            {
                if (child.ContainsRenderContent())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Directions for GetNextRenderObject; AMOUNT equals the number of the four directions, and
        /// NONE sits outside that range at -1.
        /// </summary>
        internal enum NextObjectTypes
        {
            NONE = -1,
            UP = 0,
            DOWN = 1,
            RIGHT = 2,
            LEFT = 3,
            AMOUNT = 4,
        }
    }
}
