// Stand-in for SharpKmyCore, the maker's engine core: it holds the input core and its controller.
using SharpKmyIO;

namespace SharpKmyCore
{
    public static class InputCore
    {
        public static Controller controller = new Controller();
    }
}
