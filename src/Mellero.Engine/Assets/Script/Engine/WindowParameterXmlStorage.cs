/*
 * Loads window layout parameters from a fixed relative XML path on first request and caches them
 * in a field of the base class, so later calls skip the disk. A missing file is written back from
 * the read result, and a broken file only raises a warning dialog.
 */
using System;
using Mellero.Engine.Properties;
using System.Windows.Forms;

namespace Mellero.Engine {
    public class WindowParameterXmlStorage : WindowParameterStorageBase {
        public static readonly String XmlFilePath = "windowParameters.xml";

        internal WindowParameterXmlStorage() : base(new WindowParameterXmlFileStreamer()) { }

        internal override WindowParameters GetWindowParamters() {
            if (windowParameters != null) return windowParameters;

            WindowParameterReadResult readResult = Read(XmlFilePath);
            windowParameters = readResult.WindowParameters;
            // Both branches still return the read result; only the side effect differs.
            if (readResult.Result == WindowParameterReadResult.ReadResult.FILE_NOT_FOUND) {
                Write(windowParameters);
            } else if (readResult.Result == WindowParameterReadResult.ReadResult.BROKEN_FILE) {
                MessageBox.Show(String.Format(Resources.str_WarningBrokenFile, XmlFilePath, Environment.NewLine),
                    Resources.str_Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            return windowParameters;
        }

        internal override void Write(WindowParameters windowParameters) {
            Write(XmlFilePath, windowParameters);
        }
    }
}
