/*
 * XML-serializable settings records for window and image placement. Each has a parameterless
 * constructor that sets every integer field to the shared InvalidValue of -10000. XmlSerializer
 * creates objects through that constructor and assigns only the elements present in the file, so
 * any integer element missing from the XML keeps the value -10000. IsAnyParametersInvalid then
 * reports whether any of those integers still holds it. Hide is never part of that check.
 */
using System.Xml.Serialization;

namespace Mellero.Engine
{
    public abstract class WindowParameterBase
    {
        /// <summary>
        /// -10000 marks a value as missing. A saved coordinate or size that really equals -10000
        /// also counts as invalid.
        /// </summary>
        protected static readonly int InvalidValue = -10000;
        /// <summary>
        /// Returns true if at least one integer parameter still holds InvalidValue.
        /// </summary>
        public abstract bool IsAnyParametersInvalid();
    }

    public class WindowParameter : WindowParameterBase
    {
        [XmlElement("position_x")]
        public int PositionX { get; set; }

        [XmlElement("position_y")]
        public int PositionY { get; set; }

        [XmlElement("width")]
        public int Width { get; set; }

        [XmlElement("height")]
        public int Height { get; set; }

        [XmlElement("hide")]
        public bool Hide { get; set; }

        /// <summary>
        /// Used by XmlSerializer and by callers that want an all-missing record. Hide keeps its
        /// default of false.
        /// </summary>
        public WindowParameter()
        {
            PositionX = InvalidValue;
            PositionY = InvalidValue;
            Width = InvalidValue;
            Height = InvalidValue;
        }

        /// <summary>
        /// Sets all four values directly; Hide stays false unless it is set afterwards.
        /// </summary>
        public WindowParameter(int positionX, int positionY, int width, int height)
        {
            PositionX = positionX;
            PositionY = positionY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Checks X, Y, width and height in order and returns true at the first one equal to
        /// InvalidValue; it returns false only when all four are set.
        /// </summary>
        public override bool IsAnyParametersInvalid()
        {
            bool isInvalid = false;
            if (this.PositionX == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.PositionY == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.Width == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.Height == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            return isInvalid;
        }
    }

    public class MovingWindowParameter : WindowParameterBase
    {
        [XmlElement("default_position_x")]
        public int DefaultPositionX { get; set; }

        /// <summary>
        /// The element name uses a capital Y, and XML names are case-sensitive, so a file must
        /// spell it "default_position_Y" or the value stays invalid.
        /// </summary>
        [XmlElement("default_position_Y")]
        public int DefaultPositionY { get; set; }

        [XmlElement("moved_position_x")]
        public int MovedPositionX { get; set; }

        [XmlElement("moved_position_y")]
        public int MovedPositionY { get; set; }

        [XmlElement("width")]
        public int Width { get; set; }

        [XmlElement("height")]
        public int Height { get; set; }

        [XmlElement("hide")]
        public bool Hide { get; set; }

        public MovingWindowParameter()
        {
            DefaultPositionX = InvalidValue;
            DefaultPositionY = InvalidValue;
            MovedPositionX = InvalidValue;
            MovedPositionY = InvalidValue;
            Width = InvalidValue;
            Height = InvalidValue;
        }

        public MovingWindowParameter(int defaultPositionX, int defaultPositionY, int movedPositionX, int movedPositionY, int width, int height)
        {
            DefaultPositionX = defaultPositionX;
            DefaultPositionY = defaultPositionY;
            MovedPositionX = movedPositionX;
            MovedPositionY = movedPositionY;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Returns true as soon as any of the six integers equals InvalidValue. Hide is not
        /// considered.
        /// </summary>
        public override bool IsAnyParametersInvalid()
        {
            bool isInvalid = false;
            if (this.DefaultPositionX == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.DefaultPositionY == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.MovedPositionX == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.MovedPositionY == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.Width == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.Height == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            return isInvalid;
        }
    }

    /// <summary>
    /// Same as MovingWindowParameter without size: only the default and moved positions are stored
    /// and checked, and the same capital-Y element name applies.
    /// </summary>
    public class MovingImageParameter : WindowParameterBase
    {
        [XmlElement("default_position_x")]
        public int DefaultPositionX { get; set; }

        [XmlElement("default_position_Y")]
        public int DefaultPositionY { get; set; }

        [XmlElement("moved_position_x")]
        public int MovedPositionX { get; set; }

        [XmlElement("moved_position_y")]
        public int MovedPositionY { get; set; }

        [XmlElement("hide")]
        public bool Hide { get; set; }

        public MovingImageParameter()
        {
            DefaultPositionX = InvalidValue;
            DefaultPositionY = InvalidValue;
            MovedPositionX = InvalidValue;
            MovedPositionY = InvalidValue;
        }

        public MovingImageParameter(int defaultPositionX, int defaultPositionY, int movedPositionX, int movedPositionY)
        {
            DefaultPositionX = defaultPositionX;
            DefaultPositionY = defaultPositionY;
            MovedPositionX = movedPositionX;
            MovedPositionY = movedPositionY;
        }

        /// <summary>
        /// Returns true if any of the four position values is still InvalidValue.
        /// </summary>
        public override bool IsAnyParametersInvalid()
        {
            bool isInvalid = false;
            if (this.DefaultPositionX == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.DefaultPositionY == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.MovedPositionX == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            else if (this.MovedPositionY == InvalidValue)
            {
                isInvalid = true;
                return isInvalid;
            }
            return isInvalid;
        }
    }
}
