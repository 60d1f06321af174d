/*
 * Imports a named node from an MlReader, returning a Boolean result.
 */
using System;

namespace EVRALIX.Xml;

public interface IXmlReader
{
    Boolean Import(MlReader reader, String NodeName);
}
