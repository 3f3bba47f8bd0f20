/*
 * Pairs the loaded window parameters with a read status: negative values mean failure, 0 means
 * nothing has been read yet, and 1 means success.
 */
namespace Mellero.Engine
{
    public class WindowParameterReadResult
    {
        public enum ReadResult
        {
            BROKEN_FILE = -2,
            FILE_NOT_FOUND = -1,
            HAVE_NOT_READ = 0,
            SUCCESS = 1,
        }

        public WindowParameters WindowParameters { get; private set; }
        public ReadResult Result { get; private set; }

        /// <summary>
        /// Leaves the parameters null with the HAVE_NOT_READ status.
        /// </summary>
        private WindowParameterReadResult()
        {
            WindowParameters = null;
            Result = ReadResult.HAVE_NOT_READ;
        }

        public WindowParameterReadResult(WindowParameters windowParameters, ReadResult result)
        {
            WindowParameters = windowParameters;
            Result = result;
        }
    }
}
