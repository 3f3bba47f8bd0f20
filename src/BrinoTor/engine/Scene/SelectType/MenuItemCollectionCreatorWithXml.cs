/*
 * Reads the menu layout from menuItems.xml and falls back to the layout in the embedded
 * defaultMenuItems resource whenever the file is missing, cannot be parsed as XML, lacks a
 * menuitems root, or has a menuitem with a missing element or a non-integer number. Only in the
 * missing-file case are the defaults also written out to menuItems.xml, and the returned Exists
 * flag is false. Any failure in a single menuitem throws away the whole file. Type strings that
 * are not recognised do not trigger the fallback; those entries are kept as unknown items and one
 * warning is shown after the loop. Entries are parsed by StringSelectTypeCreator and built without
 * a settings definition.
 */
using System;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Text;
using Mellero.Common;
using Mellero.Engine.Properties;
using System.Diagnostics;

namespace Mellero.Engine
{
    public class MenuItemCollectionCreatorWithXml : IMenuItemCollectionCreator
    {
        #region XMLファイル名
        public static readonly string XmlPath = "menuItems.xml";
        #endregion

        #region エレメント名
        private static readonly string XmlTableElement = "menuitems";
        private static readonly string XmlElements = "menuitem";
        private static readonly string XmlElementPostionX = "position_x";
        private static readonly string XmlElementPostionY = "position_y";
        private static readonly string XmlElementWidth = "width";
        private static readonly string XmlElementHeight = "height";
        private static readonly string XmlElementType = "type";

        #endregion

        #region IMenuItemLoader実装部分
        /// <summary>
        /// Exists in the result is false only when the file was not found.
        /// </summary>
        public MenuItemCollectionReadResult Create()
        {
            MenuItemCollection menuItemCollection = new MenuItemCollection();
            bool exists = true;

            exists = Util.file.exists(XmlPath);
            if (!exists)
            {
                // Passing false makes the default loader also save the default XML to XmlPath, so
                // a later run finds the file.
                menuItemCollection = GetDefaultMenuItemCollection(exists);
                //ファイルが見つからない旨を伝えます
                MessageBox.Show(string.Format(Mellero.Engine.Properties.Resources.str_WarningCantFindFile, XmlPath, System.Environment.NewLine),
                         Mellero.Engine.Properties.Resources.str_Warning,
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return new MenuItemCollectionReadResult(menuItemCollection, exists);
            }

            using (var streamReader = Util.file.getStreamReader(XmlPath, Encoding.UTF8))
            {
                var xDocument = default(System.Xml.Linq.XDocument);
                try
                {
                    xDocument = XDocument.Load(streamReader);
                }
                catch(Exception)
                {
                    // Passing true keeps the broken file as it is instead of overwriting it with
                    // the defaults.
                    menuItemCollection = GetDefaultMenuItemCollection(true);
                    //ファイルが壊れていた旨を伝えます
                    MessageBox.Show(string.Format(Mellero.Engine.Properties.Resources.str_WarningBrokenFile, XmlPath, System.Environment.NewLine),
                         Mellero.Engine.Properties.Resources.str_Warning,
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return new MenuItemCollectionReadResult(menuItemCollection, exists);
                }
                menuItemCollection = Create(xDocument);
            }

            return new MenuItemCollectionReadResult(menuItemCollection, exists );
        }

        private MenuItemCollection Create(XDocument xDocument)
        {
            MenuItemCollection menuItemCollection = new MenuItemCollection();

            XElement tableElement = xDocument.Element(XmlTableElement);
            if (tableElement == null)
            {
                menuItemCollection = GetDefaultMenuItemCollection(true);
                return menuItemCollection;
            }
            // A root with no menuitem children gives an empty collection, with no fallback and no
            // warning.
            var menuItemCollections = tableElement.Elements(XmlElements);
            if (menuItemCollections == null)
            {
                menuItemCollection = GetDefaultMenuItemCollection(true);
                return menuItemCollection;
            }

            // This creator knows only eight type names, so MEMBER, DICTIONARY or MAP in the file
            // become unknown entries.
            StringSelectTypeCreator selectTypeCreator = new StringSelectTypeCreator();
            int posX = 0;
            int posY = 0;
            int width = 0;
            int height = 0;

            MenuItem.SelectTypeBase selectType = null;

            var showWarning = false;

            var engineGs = Catalog.sInstance.getGameSettings();

            foreach (var item in menuItemCollections)
            {
                try
                {
                    // A missing child element makes Value throw on null, and int.Parse throws on
                    // text that is not an integer; both are caught below.
                    posX = int.Parse(item.Element(XmlElementPostionX).Value);
                    posY = int.Parse(item.Element(XmlElementPostionY).Value);
                    width = int.Parse(item.Element(XmlElementWidth).Value);
                    height = int.Parse(item.Element(XmlElementHeight).Value);
                    selectType = selectTypeCreator.Create(item.Element(XmlElementType).Value);
                }
                catch (Exception)
                {
                    menuItemCollection = GetDefaultMenuItemCollection(true);
                    ShowWarningMessage();
                    return menuItemCollection;
                }

                MenuItem menuItem = new MenuItem(posX, posY, width, height, selectType, null);
                // Unknown entries are still added; they only set the flag for the warning shown
                // after the loop.
                if (menuItem.Select.State == MenuItem.SelectTypeBase.Unknown)
                {
                    showWarning = true;
                }
                menuItemCollection.Add(menuItem);
            }

            if (showWarning)
            {
                ShowWarningMessage();
            }

            return menuItemCollection;
        }

        /// <summary>
        /// Parses the embedded default XML through the same Create(XDocument) path as the file, and
        /// writes it to XmlPath only when exists is false.
        /// </summary>
        private MenuItemCollection GetDefaultMenuItemCollection(bool exists)
        {
            MenuItemCollection menuItemCollection = default(MenuItemCollection);

            using (var memStream = new System.IO.MemoryStream(Encoding.UTF8.GetBytes(Resources.defaultMenuItems)))
            {
                var xDocument = System.Xml.Linq.XDocument.Load(memStream);

                menuItemCollection = Create(xDocument);
                if (!exists)
                {
                    xDocument.Save(XmlPath);
                }
            }

            return menuItemCollection;
        }
        #endregion


        /// <summary>
        /// Because of the Conditional attribute, calls to this method are removed unless the
        /// WINDOWS symbol is defined. The warnings from Create(XDocument) can therefore disappear,
        /// while the two in Create() call MessageBox directly.
        /// </summary>
        [Conditional("WINDOWS")]
        private void ShowWarningMessage()
        {
            MessageBox.Show(string.Format(Mellero.Engine.Properties.Resources.str_WarningBrokenFile, XmlPath, System.Environment.NewLine),
                         Mellero.Engine.Properties.Resources.str_Warning,
                         MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

    }
}
