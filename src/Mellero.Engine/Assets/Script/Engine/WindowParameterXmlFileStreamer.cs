/*
 * Reads and writes the window layout as XML through XmlSerializer. Read reports a missing file as
 * FILE_NOT_FOUND and a file the serializer rejects as BROKEN_FILE, with null parameters in both
 * cases. Other exceptions, such as IO errors, pass to the caller.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace Mellero.Engine {
    public class WindowParameterXmlFileStreamer {
        internal WindowParameterReadResult Read(string path) {
            if (!File.Exists(path)) {
                return new WindowParameterReadResult(null, WindowParameterReadResult.ReadResult.FILE_NOT_FOUND);
            }
            try {
                using (var stream = File.OpenRead(path)) {
                    var parameters = (WindowParameters)new XmlSerializer(typeof(WindowParameters)).Deserialize(stream);
                    return new WindowParameterReadResult(parameters, WindowParameterReadResult.ReadResult.SUCCESS);
                }
            } catch (InvalidOperationException) {
                return new WindowParameterReadResult(null, WindowParameterReadResult.ReadResult.BROKEN_FILE);
            }
        }

        internal void Write(string path, WindowParameters windowParameters) {
            // FileMode.Create overwrites an existing file or makes a new one.
            using (var stream = new FileStream(path, FileMode.Create)) {
                new XmlSerializer(typeof(WindowParameters)).Serialize(stream, windowParameters);
            }
        }
    }
}
