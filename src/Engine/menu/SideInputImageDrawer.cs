/*
 * Offers menus a page-turn button pair that does nothing. Enabled is a plain settable flag, every
 * lifecycle method has an empty body, and both IsTouchedLeft and IsTouchedRight return false.
 */
using Mellero.Common;
using Mellero.Common.Rom;

namespace Mellero.Engine
{
    /// <summary>
    /// タッチでページを送る左右のボタン (この環境にタッチ装置はないので押されない)
    /// </summary>
    internal class SideInputImageDrawer
    {
        internal bool Enabled { get; set; }

        internal void Initialize(int movedX, int movedY, int defaultX, int defaultY, Catalog catalog, GameSettings gs)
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

        internal bool IsTouchedLeft()
        {
            return false;
        }

        internal bool IsTouchedRight()
        {
            return false;
        }
    }
}
