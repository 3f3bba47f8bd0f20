/*
 * Computes the horizontal offset of ticker text scrolling inside a frame. Widths of the whole text
 * and of its first and last characters are measured at scale when parameters are set, and setting
 * them restarts from offset 0 and the full wait. Update does nothing while the text fits the
 * frame. Otherwise it counts down the wait, then moves by velocity per second and wraps the text
 * from one side beyond the frame to the other.
 */
namespace Mellero.Engine
{
    public class TelopPosition
    {
        public Microsoft.Xna.Framework.Vector2 Position
        {
            get;
            private set;
        }

        private float velocity;
        private float waitTime;
        private float telopFrameWidth;
        private float telopTextLength;
        private float telopTextScale;
        private float headCharacterWidth;
        private float tailCharacterWidth;
        
        private TelopPosition() { }

        public TelopPosition(float velocity, float waitTime, 
                            float telopFramewidth, string telopText, float telopTextScale, TextDrawer textDrawer)
        {
            Position = new Microsoft.Xna.Framework.Vector2(0, 0);
            this.velocity = velocity;
            this.waitTime = waitTime;
            this.telopFrameWidth = telopFramewidth;
            this.telopTextScale = telopTextScale;
            this.telopTextLength = 0;
            this.headCharacterWidth = 0;
            this.tailCharacterWidth = 0;
            // Without a drawer all widths stay 0, so Update treats the text as fitting and never
            // moves it.
            if (textDrawer != null)
            {
                // Empty text is handled separately because the head and tail measurements index
                // the first and last characters.
                if (telopText == string.Empty)
                {
                    this.telopTextLength = 0;
                    this.headCharacterWidth = 0;
                    this.tailCharacterWidth = 0;
                }
                else
                {
                    // Every width is scaled here, so the wrap limits in Update are already in
                    // scaled units.
                    this.telopTextLength = textDrawer.MeasureString(telopText).X * this.telopTextScale;
                    this.headCharacterWidth = textDrawer.MeasureString(telopText[0].ToString()).X * this.telopTextScale;
                    this.tailCharacterWidth = textDrawer.MeasureString(telopText[telopText.Length - 1].ToString()).X * this.telopTextScale;
                }
            }
        }

        /// <summary>
        /// Same as the constructor; calling it again restarts scrolling from 0 with the full wait.
        /// </summary>
        public void SetTelopParameter(float velocity, float waitTime,
                                       float telopFrameWidth, string telopText, float telopTextScale, TextDrawer textDrawer)
        {
            Position = new Microsoft.Xna.Framework.Vector2(0, 0);
            this.velocity = velocity;
            this.waitTime = waitTime;
            this.telopFrameWidth = telopFrameWidth;
            this.telopTextScale = telopTextScale;
            this.telopTextLength = 0;
            this.headCharacterWidth = 0;
            this.tailCharacterWidth = 0;
            if (textDrawer != null)
            {
                if (telopText == string.Empty)
                {
                    this.telopTextLength = 0;
                    this.headCharacterWidth = 0;
                    this.tailCharacterWidth = 0;
                }
                else
                {
                    this.telopTextLength = textDrawer.MeasureString(telopText).X * this.telopTextScale;
                    this.headCharacterWidth = textDrawer.MeasureString(telopText[0].ToString()).X * this.telopTextScale;
                    this.tailCharacterWidth = textDrawer.MeasureString(telopText[telopText.Length-1].ToString()).X * this.telopTextScale;
                }
            }
        }

        public void Update(float elapsedTime)
        {
            // Text no wider than the frame stays still.
            if (this.telopFrameWidth >= this.telopTextLength) { return; }
            if (this.waitTime > 0)
            {
                // The wait is consumed first; the frame in which it drops to zero or below still
                // does not move.
                this.waitTime -= elapsedTime;
                return;
            }
            // Only the sign of tVelocity chooses the wrap side; the step itself uses the unscaled
            // velocity.
            float tVelocity = this.velocity * this.telopTextScale;
            this.Position += new Microsoft.Xna.Framework.Vector2(this.velocity * elapsedTime, 0);
            if (tVelocity < 0)
            {
                // Leftward motion wraps once the text is a full length plus two tail widths past
                // the left edge. Example: length 300, tail 10, frame 200, head 12: when X falls
                // below -320 it jumps to 212.
                if (this.Position.X < 0 - this.telopTextLength - (this.tailCharacterWidth * 2))
                {
                    this.Position = new Microsoft.Xna.Framework.Vector2( this.telopFrameWidth + this.headCharacterWidth, 0);
                }
            }
            else
            {
                // Rightward motion mirrors this, jumping back to the left limit once past the
                // frame plus one head width.
                if (this.Position.X > this.telopFrameWidth + this.headCharacterWidth)
                {
                    this.Position = new Microsoft.Xna.Framework.Vector2(0 - this.telopTextLength - (this.tailCharacterWidth * 2), 0);
                }
            }
        }
    }
}
