/*
 * Every lifecycle method has an empty body and IsTouchedImage returns false. A caller can
 * therefore run the usual Initialize, Show, Update, Draw and Release sequence on it with no effect
 * on the screen or on input.
 */
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// タッチでメニューを閉じるボタン (この環境にタッチ装置はないので押されない)
    /// </summary>
    internal class CloseImageDrawer
    {
        internal void Initialize(int movedX, int movedY, int defaultX, int defaultY, string text, Catalog catalog, GameSettings gs)
        {
        }

        internal void Show()
        {
        }

        internal void Hide()
        {
        }

        internal void Update()
        {
        }

        internal void Draw()
        {
        }

        internal void Release()
        {
        }

        internal void ResetPosition()
        {
        }

        internal bool IsTouchedImage()
        {
            return false;
        }
    }
}
