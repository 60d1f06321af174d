/*
 * Contract to read from a ProjectReader and write to a ProjectWriter, returning an Int32.
 */
using System;

namespace EVRALIX.Serialization;

public interface IDSISerializer
{
    void Read(ProjectReader reader);
    Int32 Write(ProjectWriter writer);
}
