/*
 * Base of the catalog records: a GUID identity, a name and a description, with Name as an
 * XML-ignored wrapper over name.
 */
using System;
using System.Xml.Serialization;

namespace Mellero.Common.Rom
{
    public class RomItem
    {
        public Guid guId;
        public string name = "";
        public string description = "";

        [XmlIgnore]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
