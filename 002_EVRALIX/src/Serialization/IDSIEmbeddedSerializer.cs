/*
 * Contract to read and write an embedded format through ProjectReader and ProjectWriter; writing
 * returns an Int32.
 */
using System;

namespace EVRALIX.Serialization;

public interface IDSIEmbeddedSerializer
{
    void ReadEmbeddedFormat(ProjectReader reader);

    Int32 WriteEmbeddedFormat(ProjectWriter writer);
}
