/*
 * Base for factories that turn an action value into a menu selection object.
 */
namespace Mellero.Engine
{
    public abstract class SelectTypeCreatorBase
    {
        public abstract MenuItem.SelectTypeBase Create<T>(T action);
    }
}
