/*
 * Declares a single factory call that builds a MenuItemCollectionReadResult.
 */
namespace Mellero.Engine
{
    public interface IMenuItemCollectionCreator
    {
        MenuItemCollectionReadResult Create();
    }
}
