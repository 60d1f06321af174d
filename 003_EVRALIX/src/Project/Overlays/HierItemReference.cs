/*
 * Holds the three integer ids of an item, item object or item aspect, and writes them as the
 * ItemID, HierID and ObjectID attributes of an ItemReference element, the same attributes
 * InitializeReader parses back. Only the ids are written, so reading never restores
 * ReferenceObject.
 */
using System.Xml;
using EVRALIX.Project.Design;
using EVRALIX.Xml;

namespace EVRALIX.Project.Overlays
{
	public class HierItemReference : IXmlReader, IXmlReaderPreProcess
	{
		public int ItemID { get; set; }

		public int HierID { get; set; }

		public int ObjectID { get; set; }

		public IReferenceObject? ReferenceObject { get; set; }

		public HierItemReference()
		{
		}

		/// <summary>
		/// Any other type, including null, leaves every id at 0 and ReferenceObject null; an
		/// ItemObject with no parent item gets ItemID 0.
		/// </summary>
		public HierItemReference(IReferenceObject? referenceObject)
		{
			switch (referenceObject)
			{
				case Item item:
					ItemID = item.ID;
					HierID = item.HierID;
					ObjectID = 0;
					ReferenceObject = item;
					break;
				case ItemObject itemobject:
					ItemID = itemobject.ParentItem?.ID ?? 0;
					HierID = itemobject.HierID;
					ObjectID = itemobject.ID;
					ReferenceObject = itemobject;
					break;
				case ItemAspect itemaspect:
					ItemID = itemaspect.ID;
					HierID = 0;
					ObjectID = 0;
					ReferenceObject = itemaspect;
					break;
			}
		}

		public void InitializeReader(MlReader reader)
		{
			// Parsing stops at the first missing or non-numeric attribute, so ids read before it
			// keep their new values and the rest keep their old ones.
			try
			{
				ItemID = int.Parse(reader.GetAttribute("ItemID"));
				HierID = int.Parse(reader.GetAttribute("HierID"));
				ObjectID = int.Parse(reader.GetAttribute("ObjectID"));
			}
			catch
			{
			}
		}

		/// <summary>
		/// No child nodes are read, so every child is reported as unhandled.
		/// </summary>
		public bool Import(MlReader reader, string NodeName)
		{
			return false;
		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("ItemReference");
			writer.WriteAttributeString("ItemID", ItemID.ToString());
			writer.WriteAttributeString("HierID", HierID.ToString());
			writer.WriteAttributeString("ObjectID", ObjectID.ToString());
			writer.WriteEndElement();
		}
	}
}
