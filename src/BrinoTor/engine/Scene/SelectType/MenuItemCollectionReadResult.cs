/*
 * Pairs the loaded menu item collection with whether menuItems.xml was found; Exists is false only
 * when the defaults had to be written out.
 */
namespace Mellero.Engine
{
    public class MenuItemCollectionReadResult
    {
        public MenuItemCollection MenuItemCollection { get; private set; }
        public bool Exists { get; private set; }

        private MenuItemCollectionReadResult()
        {
            MenuItemCollection = null;
            Exists = false;
        }

        public MenuItemCollectionReadResult(MenuItemCollection menuItemCollection, bool exists)
        {
            MenuItemCollection = menuItemCollection;
            Exists = exists;
        }
    }
}
