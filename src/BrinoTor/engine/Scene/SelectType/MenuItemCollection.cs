/*
 * Holds the ordered list of menu entries; each time it is read, the Enabled flag of save entries
 * is synced to whether saving is allowed.
 */
using System.Collections.Generic;

namespace Mellero.Engine
{
    public class MenuItemCollection
    {
        #region プロパティ
        /// <summary>
        /// Anyone may replace the list, but only this class can read it; assigning null breaks Add
        /// and GetMenuItems.
        /// </summary>
        public List<MenuItem> MenuItems
        {
            private get
            {
                return menuItems;
            }
            set
            {
                menuItems = value;
            }
        }

        private List<MenuItem> menuItems = new List<MenuItem>();
        #endregion
        #region コンストラクタ
        public MenuItemCollection()
        {
        }
        #endregion

        #region パブリックメソッド
        /// <summary>
        /// Returns the internal list itself, not a copy. Every SelectTypeSave entry gets Enabled
        /// set to the argument on each call, so a call with false followed by one with true enables
        /// them again.
        /// </summary>
        public List<MenuItem> GetMenuItems(bool isSavingAvailable)
        {
            foreach(MenuItem theMenuItem in MenuItems)
            {
                //isSavingAvailableがfalseならば、セーブメニュー項目は基本的に無効状態にする
                if(theMenuItem.Select is MenuItem.SelectTypeSave)
                {
                    theMenuItem.Enabled = isSavingAvailable;
                }
            }
            return MenuItems;
        }


        public void Add(MenuItem menuItem)
        {
            MenuItems.Add(menuItem);
        }
        #endregion
    }
}
