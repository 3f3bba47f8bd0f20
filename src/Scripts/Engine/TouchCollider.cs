/*
 * Hit-tests touch points against screen rectangles and draws those rectangles as translucent
 * overlays. A TouchCollieders list asks its colliders in insertion order and returns the integer
 * result of the first one whose area holds the point, so the order of AddCollider calls decides
 * which collider wins where areas meet or overlap. TouchColliders4Row and TouchColliders4Column
 * fill that list by slicing one rectangle into equal strips numbered from 0. Each collider's Draw
 * switches to a full-screen viewport, fills its rectangle and then restores the viewport, and the
 * list gives each collider its own tint.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using SharpKmyMath;
using Vector2 = SharpKmyMath.Vector2; using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace Mellero.Engine
{
    public class TouchCollieders
    {
        protected List<TouchCollider> colliders = new List<TouchCollider>();


        public TouchCollieders()
        {
        }

        /// <summary>
        /// Returns the result of the first collider that reports a hit, or RESULT_OUT_OF_RANGE when
        /// none does or the list is empty. Rectangle edges are inclusive, so a point on the border
        /// between two strips goes to the strip added first.
        /// </summary>
        public int IsTouchingAny(Vector2 touchPos)
        {
            int result = TouchCollider.RESULT_OUT_OF_RANGE;
            foreach (var col in this.colliders)
            {
                result = col.IsTouching(touchPos);
                if (result != TouchCollider.RESULT_OUT_OF_RANGE)
                {
                    return result;
                }
            }

            return result;
        }

        /// <summary>
        /// True only when every collider reports the point outside, and true for an empty list. A
        /// collider whose IsOutOfRange always returns false, like TouchRectCollider2, makes this
        /// false for every point.
        /// </summary>
        public bool AreOutOfRange(Vector2 touchPos)
        {
            foreach (var col in colliders)
            {
                if (!col.IsOutOfRange(touchPos))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Starts at opaque red and steps the colour once per collider, so neighbouring colliders
        /// get different tints; each collider's Draw replaces this alpha with its own.
        /// </summary>
        public void Draw()
        {
            Color color = new Color(255, 0, 0, 255);
            foreach (var col in colliders)
            {
                col.Draw(color);
                color = GetNextColor(color);
            }

        }

        public void AddCollider(TouchCollider coolider)
        {
            this.colliders.Add(coolider);
        }

        public void Clear()
        {
            this.colliders.Clear();
        }

        /// <summary>
        /// Steps around the hue wheel by 85 on one channel per call. Traced from red: (255,0,0)
        /// goes to (255,85,0), (255,170,0) and (255,255,0), then R falls to (0,255,0), B rises to
        /// (0,255,255), G falls to (0,85,255), R rises to (255,0,255), and B falls back to
        /// (255,0,0). A colour with no channel at 255 is returned unchanged.
        /// </summary>
        private Color GetNextColor(Color color)
        {
            if (color.R == 255)
            {
                if (color.G == 255)
                {
                    color.R -= 85;
                }
                else if (color.B > 0)
                {
                    color.B -= 85;
                }
                else if (color.B == 0)
                {
                    color.G += 85;
                }
            }
            else if (color.G == 255)
            {
                if (color.B == 255)
                {
                    color.G -= 85;
                }
                else if (color.R > 0)
                {
                    color.R -= 85;
                }
                else if (color.R == 0)
                {
                    color.B += 85;
                }
            }
            else if (color.B == 255)
            {
                if (color.G > 0)
                {
                    color.G -= 85;
                }
                // This is not an else branch, so when the subtraction above brings G to 0, R is
                // raised in the same call: (0,85,255) goes straight to (85,0,255).
                if (color.G == 0)
                {
                    color.R += 85;
                }
            }

            return new Color(color.R, color.G, color.B, color.A);
        }
    }

    public class TouchColliders4Row : TouchCollieders
    {
        public TouchColliders4Row()
        {
        }

        /// <summary>
        /// Clears the list and splits the area top to bottom into row strips of equal height, with
        /// results 0 to row-1. Example: position (0,0), size (100,300) and row 3 give strips at y
        /// 0, 100 and 200, each 100 high. With row 0 or less the loop does not run and the list
        /// stays empty.
        /// </summary>
        public void CreateColliders(Vector2 position, Vector2 size, int row)
        {
            Clear();
            float height = size.y / row;
            Vector2 length = new Vector2(size.x, height);
            for (int index = 0; index < row; ++index)
            {
                TouchRectCollider col = new TouchRectCollider(position, length, index);
                AddCollider(col);
                position.y += height;
            }
        }
    }

    public class TouchColliders4Column : TouchCollieders
    {
        public TouchColliders4Column()
        {
        }

        /// <summary>
        /// Works like the row version but splits along x: size (300,100) with column 3 gives strips
        /// at x 0, 100 and 200, each 100 wide, numbered 0 to 2.
        /// </summary>
        public void CreateColliders(Vector2 position, Vector2 size, int column)
        {
            Clear();
            float width = size.x / column;
            Vector2 length = new Vector2(width, size.y);
            for (int index = 0; index < column; ++index)
            {
                TouchRectCollider col = new TouchRectCollider(position, length, index);
                AddCollider(col);
                position.x += width;
            }
        }
    }

    public abstract class TouchCollider
    {
        protected static readonly int Alpha = 100;
        /// <summary>
        /// The alpha of 100 as a 0 to 1 factor (100/255). Draw scales each colour channel by it, so
        /// a 255 channel becomes roughly 100, matching the alpha.
        /// </summary>
        protected static readonly float FloatAlpha = (float)Alpha / 255.0f;
        public const int RESULT_OUT_OF_RANGE = -2;

        /// <summary>
        /// Stays -1 when a constructor without a result argument is used, which keeps it distinct
        /// from RESULT_OUT_OF_RANGE (-2); the strip builders pass the strip index instead.
        /// </summary>
        protected int result = -1;

        protected TouchCollider()
        {
        }

        protected TouchCollider(int result)
        {
            this.result = result;
        }

        public abstract int IsTouching(Vector2 touchPos);
        public abstract bool IsOutOfRange(Vector2 touchPos);
        public abstract void Draw(Color color);
    }

    public class TouchRectCollider : TouchCollider
    {
        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        private Vector2 length;
        public Vector2 Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// The getter truncates each float to int, so position (10.7, 5.2) with length (20.9, 8.9)
        /// becomes X 10, Y 5, Width 20, Height 8.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle((int)Position.x, (int)Position.y, (int)Length.x, (int)Length.y);
            }
            set
            {
                this.position.x = value.X;
                this.position.y = value.Y;
                this.length.x = value.Width;
                this.length.y = value.Height;
            }
        }

        private TouchRectCollider()
        {
        }

        public TouchRectCollider(Vector2 position, Vector2 length)
        {
            Position = position;
            Length = length;
        }


        public TouchRectCollider(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 length)
        {
            Position = new Vector2(position.X, position.Y);
            Length = new Vector2(length.X, length.Y);
        }

        public TouchRectCollider(Vector2 position, Vector2 length, int result) : base(result)
        {
            Position = position;
            Length = length;
        }
        public TouchRectCollider(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 length, int result) : base(result)
        {
            Position = new Vector2(position.X, position.Y);
            Length = new Vector2(length.X, length.Y);
        }

        public override int IsTouching(Vector2 touchPos)
        {
            if (IsOutOfRange(touchPos))
            {
                return RESULT_OUT_OF_RANGE;
            }

            return result;
        }

        /// <summary>
        /// Edges are inclusive. With position (0,0) and length (100,50), the points (0,0) and
        /// (100,50) are inside and (100.1, 0) is outside. A negative length leaves no point inside.
        /// </summary>
        public override bool IsOutOfRange(Vector2 touchPos)
        {
            if (touchPos.x < Position.x) return true;
            if (touchPos.x > Position.x + Length.x) return true;
            if (touchPos.y < Position.y) return true;
            if (touchPos.y > Position.y + Length.y) return true;

            return false;
        }

        /// <summary>
        /// The sprite offset and the viewport size are read first so the viewport can be set back
        /// after the fill. The fill runs against a full-screen viewport, so Position is taken as
        /// screen coordinates whatever viewport the caller had set.
        /// </summary>
        public override void Draw(Color color)
        {
            float offsetX = Graphics.sInstance.mSpriteOffset.X;
            float offsetY = Graphics.sInstance.mSpriteOffset.Y;
            int width = Graphics.ViewportWidth;
            int height = Graphics.ViewportHeight;

            // Each channel is scaled by FloatAlpha and the alpha is set to 100, so pure red 255
            // becomes roughly (100,0,0,100).
            color = new Color((byte)(color.R * FloatAlpha), (byte)(color.G * FloatAlpha), (byte)(color.B * FloatAlpha), Alpha);
            Graphics.SetViewport(0, 0, Graphics.ScreenWidth, Graphics.ScreenHeight);
            Graphics.DrawFillRect((int)Position.x, (int)Position.y, (int)Length.x, (int)Length.y, color.R, color.G, color.B, color.A, 1);
            Graphics.SetViewport((int)offsetX, (int)offsetY, width, height);
        }


        public void SetPositinAndLength(Vector2 position, Vector2 length)
        {
            Position = position;
            Length = length;
        }
        public void SetPositinAndLength(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 length)
        {
            Position = new Vector2(position.X, position.Y);
            Length = new Vector2(length.X, length.Y);
        }
    }

    /// <summary>
    /// Drawn as a rectangle rotated by Angle, but its hit test ignores the point: IsTouching always
    /// returns result and IsOutOfRange always returns false. In a TouchCollieders list it therefore
    /// takes every point, and IsTouchingAny never reaches the colliders after it.
    /// </summary>
    public class TouchRectCollider2 : TouchCollider
    {
        private Vector2 position;
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        private Vector2 length;
        public Vector2 Length
        {
            get { return length; }
            set { length = value; }
        }

        /// <summary>
        /// Holds the midpoint as given to a constructor; SetPositinAndLength and the Position,
        /// Length and Rectangle setters leave it as it was.
        /// </summary>
        private Vector2 center;

        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle((int)Position.x, (int)Position.y, (int)Length.x, (int)Length.y);
            }
            set
            {
                this.position.x = value.X;
                this.position.y = value.Y;
                this.length.x = value.Width;
                this.length.y = value.Height;
            }
        }

        public float Angle { get; set; }

        public TouchRectCollider2(Vector2 position, Vector2 length, float angle, int result) : base(result)
        {
            Position = position;
            Length = length;
            Angle = angle;
            center = new Vector2(Position.x + Length.x * 0.5f, Position.y + Length.y * 0.5f);
        }

        // SharpKmyMath.Vector2型とMicrosoft.Xna.Framework.Vector2型との引数の違いによるオーバーロードの実現ができていないようなので個別に記載
        public TouchRectCollider2(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 length, float angle, int result) : base(result)
        {
            Position = new Vector2(position.X, position.Y);
            Length = new Vector2(length.X, length.Y);
            Angle = angle;
            center = new Vector2(Position.x + Length.x * 0.5f, Position.y + Length.y * 0.5f);
        }

        public override int IsTouching(Vector2 touchPos)
        {
            return result;
        }

        public override bool IsOutOfRange(Vector2 touchPos)
        {
            return false;
        }

        public override void Draw(Color color)
        {
            float offsetX = Graphics.sInstance.mSpriteOffset.X;
            float offsetY = Graphics.sInstance.mSpriteOffset.Y;
            int width = Graphics.ViewportWidth;
            int height = Graphics.ViewportHeight;

            color = new Color((byte)(color.R * FloatAlpha), (byte)(color.G * FloatAlpha), (byte)(color.B * FloatAlpha), Alpha);
            Graphics.SetViewport(0, 0, Graphics.ScreenWidth, Graphics.ScreenHeight);
            Graphics.DrawFillRect((int)Position.x, (int)Position.y, (int)Length.x, (int)Length.y, Angle, color.R, color.G, color.B, color.A, 1);
            Graphics.SetViewport((int)offsetX, (int)offsetY, width, height);
        }

        // SharpKmyMath.Vector2型とMicrosoft.Xna.Framework.Vector2型との引数の違いによるオーバーロードの実現ができていないようなので個別に記載
        public void SetPositinAndLength(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 length)
        {
            Position = new Vector2(position.X, position.Y);
            Length = new Vector2(length.X, length.Y);
        }
    }
}
