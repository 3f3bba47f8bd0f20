/*
 * Holds the catalog's one LayoutProperties object, and the getter hands out that same instance, so
 * changes made through it affect the catalog.
 */
using Mellero.Common.Rom;

namespace Mellero.Common
{
    public partial class Catalog
    {
        public LayoutProperties layoutProperties = new LayoutProperties();

        public LayoutProperties getLayoutProperties()
        {
            return layoutProperties;
        }
    }
}
