/*
 * Keeps description text supplied directly as bytes and holds it GZip-compressed, both in memory
 * and in XML. The property decompresses on read and compresses on write. Import and WriteMembers
 * move the compressed bytes as Base64 without touching them.
 */
using System;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Utility;

namespace EVRALIX.Project.Text
{
    public class SpecifiedDescriptionText : TextControlDescription
    {
        public override TextSourceType TextSourceType => TextSourceType.Specified;

        /// <summary>
        /// Null means there is no text, and nothing is written for it; a zero-length array is kept
        /// as is, uncompressed.
        /// </summary>
        byte[] specifiedText;
        public byte[] SpecifiedText
        {
            get
            {
                if (specifiedText == null)
                {
                    return null;
                }

                if (specifiedText.Length == 0)
                {
                    return specifiedText;
                }

                return Compression.DecompressGZip(specifiedText);
            }

            set
            {
                if (specifiedText == value)
                    return;

                if (value == null)
                    specifiedText = null;
                else if (value.Length == 0)
                    specifiedText = value;
                else
                    specifiedText = Compression.CompressGZip(value);

                // Raises UpdateStateChanged through the base property after each assignment that
                // gets past the check above.
                UpdateRequired = true;
            }
        }

        public SpecifiedDescriptionText()
        {
            specifiedText = null;
        }

        public override void FillTextControl(TXTextControl.TextControl textContol)
        {
        }

        public override bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("SpecifiedText"))
            {
                // Stored as read, already compressed; going through the property would compress it
                // a second time.
                specifiedText = Base64Encoder.FromBase64(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
            }
            else
            {
                return false;
            }
            return true;
        }

        public override void WriteMembers(XmlWriter writer)
        {
            // The base writes the TextType attribute, which must come before the SpecifiedText
            // child element.
            base.WriteMembers(writer);

            if (specifiedText != null)
            {
                writer.WriteElementString("SpecifiedText", Base64Encoder.ToBase64(specifiedText));
            }
        }

    }
}
