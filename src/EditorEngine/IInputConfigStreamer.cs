/*
 * Reads and writes input bindings by file name; Input.Initialize reads its bindings through it.
 */
namespace Mellero.Engine
{
    public interface IInputConfigStreamer
    {
        InputProperty Read(string fileName);
        void Write(string fileName, InputProperty inputProperty);
    }
}
