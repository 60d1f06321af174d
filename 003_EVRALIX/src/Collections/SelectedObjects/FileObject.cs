/*
 * Declares three handler delegate types with one shared signature: a sender and a FileObjectArgs
 * payload, returning nothing.
 */
using EVRALIX.Enums;
using System.Xml.Serialization;
using EVRALIX.Collections;

namespace EVRALIX.Collections.SelectedObjects
{
    public delegate void FileObjectChangedHandler(object sender, FileObjectArgs e);
    public delegate void FileObjectAddedHandler(object sender, FileObjectArgs e);
    public delegate void FileObjectRemovedHandler(object sender, FileObjectArgs e);
}
