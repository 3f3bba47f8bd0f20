/*
 * Holds a float x/y position and an integer r, which the write-only Dir setter fills by remapping
 * a direction code.
 */
namespace Mellero.Engine
{
    public struct CharPoint
    {
        public float x;
        public float y;
        /// <summary>
        /// Dir maps 0 to 2, 1 to 0, 2 to 3 and 3 to 1. Any other value leaves r unchanged.
        /// </summary>
        public int Dir {
            set {
                switch (value) {
                case 0:
                    r = 2;
                    break;
                case 1:
                    r = 0;
                    break;
                case 2:
                    r = 3;
                    break;
                case 3:
                    r = 1;
                    break;
                }
            }
        }
        public int r;
    }
}
