/*
 * Abstract base for an action's details, which subclasses serialize both as XML (Import,
 * ScanAttributes, WriteXml) and as a versioned binary stream (Read, Write). Each subclass's Read
 * must consume fields in the same order as its Write produces them.
 */
using EVRALIX.Serialization;
using EVRALIX.Xml;
using System.Xml;

namespace EVRALIX.Project.Tests.Implement.Details
{
    public abstract class ActionDetails : IDSISerializer, IXmlReaderScanAttributes
    {
        public ActionDetails()
        {
        }

        #region IXmlReader Members

        public abstract bool Import(MlReader reader, string NodeName);

        #endregion


        #region IXmlReaderScanAttributes Members

        public abstract void WriteXml(XmlWriter writer);
        public abstract void ScanAttributes(string name, string value);

        #endregion

        #region IDSIReader Members

        public abstract void Read(ProjectReader reader);

        #endregion

        #region IDSIWriter Members

        public abstract int Write(ProjectWriter writer);

        #endregion

    }
}
