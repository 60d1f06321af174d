/*
 * Holds the settings of one description source definition (ID, name, source type, type-specific
 * fields and sort order) and raises UpdateStateChanged when a property setter changes a value.
 * Loading goes through MlReader: InitializeReader reads the ID, IsDefault and SortOrder
 * attributes, and Import fills the rest from child elements by name. Both write the fields
 * directly, so loading raises no change events. WriteXml writes the same attribute and element
 * names, leaving out blank optional text and fields that do not apply to the source type.
 * Definitions are ordered by SortOrder, through either the static CompareBySortOrder or the
 * IComparer implementation.
 */
using System;
using System.Collections.Generic;
using EVRALIX.Xml;
using System.Xml;
using EVRALIX.Project;

namespace EVRALIX.Project.Text
{
    /// <summary>
    /// The definition of a Description Source.
    /// </summary>
	public class DescriptionSourceDefinition:IXmlReaderPreProcess,IDisposable,IComparer<DescriptionSourceDefinition>
	{
		private int _id;
		private bool _isDefault;
		private string _name=string.Empty;
		private string _description=string.Empty;
		private DescriptionSourceType _sourceType=DescriptionSourceType.DefaultDescription;
		private string _infoDesignName=string.Empty;
		private string _attributeName=string.Empty;
		private int _referenceDocumentID;
		/// <summary>
		/// Starts at -1 for the parameterless constructor and the two default definitions, so these
		/// sort ahead of any definition with a non-negative order.
		/// </summary>
		private int _sortOrder=-1;

		/// <summary>
		/// Derived classes can write this field directly, which, unlike the UpdateRequired setter,
		/// raises no event.
		/// </summary>
		protected bool _updateRequired;
		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this,e);
		}

        /// <summary>
        /// The ID. Must be unique.
        /// </summary>
		public int ID
		{
			get { return _id; }
			set
			{
				// Each setter returns early on an unchanged value, so assigning the current ID
				// again raises no UpdateStateChanged event.
				if (_id==value)
					return;

				_id=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the name.
        /// </summary>
		public String Name
		{
			get { return _name; }
			set
			{
				// String equality compares content, so assigning an equal but separate string
				// counts as no change.
				if (_name==value)
					return;

				_name=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the description.
        /// </summary>
		public String Description
		{
			get { return _description; }
			set
			{
				if (_description==value)
					return;

				_description=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the source type
        /// </summary>
		public DescriptionSourceType SourceType
		{
			get { return _sourceType; }
			set
			{
				if (_sourceType==value)
					return;

				_sourceType=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the Info Design name.
        /// </summary>
		public String InfoDesignName
		{
			get { return _infoDesignName; }
			set
			{
				if (_infoDesignName==value)
					return;

				_infoDesignName=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the attribute name.
        /// </summary>
		public String AttributeName
		{
			get { return _attributeName; }
			set
			{
				if (_attributeName==value)
					return;

				_attributeName=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the sort order.
        /// </summary>
		public int SortOrder
		{
			get { return _sortOrder; }
			set
			{
				if (_sortOrder==value)
					return;

				_sortOrder=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets whether it is the default.
        /// </summary>
		public bool IsDefault
		{
			get { return _isDefault; }
			set
			{
				if (_isDefault==value)
					return;

				_isDefault=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets the reference document ID.
        /// </summary>
		public int ReferenceDocumentID
		{
			get { return _referenceDocumentID; }
			set
			{
				if (_referenceDocumentID==value)
					return;

				_referenceDocumentID=value;
				UpdateRequired=true;
			}
		}

        /// <summary>
        /// Returns/Sets whether the definition has been updated.
        /// </summary>
		public bool UpdateRequired
		{
			get { return _updateRequired; }
			// There is no equality check here, so every assignment raises the event, including
			// setting false when it is already false.
			set
			{
				_updateRequired=value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}
		/// <summary>
		/// Clears the flag without raising UpdateStateChanged, so listeners are not told the state
		/// went back to unchanged.
		/// </summary>
		public void ResetUpdateRequired()
		{
			_updateRequired=false;
		}

        /// <summary>
        /// Default Constructor
        /// </summary>
		public DescriptionSourceDefinition()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id"></param>
        /// <param name="sortOrder"></param>
        /// <param name="name"></param>
		public DescriptionSourceDefinition(int id,int sortOrder,string name)
		{
			// Assigns the fields directly, so a new definition starts with UpdateRequired false
			// and raises no event.
			_id=id;
			_sortOrder=sortOrder;
			_name=name;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public void Dispose(bool disposing)
		{
			// Walks the delegate's invocation list and removes each handler, so the definition
			// stops holding references to its listeners.
			if (disposing)
			{
				if (UpdateStateChanged!=null)
				{
					foreach(var d in UpdateStateChanged.GetInvocationList())
					{
						UpdateStateChanged -= (EventHandler)d;
					}
				}
			}
		}

		public void InitializeReader(MlReader reader)
		{
			// Assigned to fields rather than through the setters, so reading attributes raises no
			// UpdateStateChanged event.
			_id=reader.ReadAttributeIntValue("ID");
			_isDefault=reader.ReadAttributeBooleanValue("IsDefault");
			_sortOrder=reader.ReadAttributeIntValue("SortOrder");
		}

		public virtual bool Import(MlReader reader,String NodeName)
		{
			// Each recognised element name fills one field and returns true. Any other name
			// returns false, reporting the element as not handled here.
			if (NodeName.Equals("Name"))
			{
				// A missing text value becomes an empty string, which matches the field's initial
				// value.
				_name=reader.ReadTextNodeValue(NodeName)?? string.Empty;
			}
			else if (NodeName.Equals("Description"))
			{
				_description=reader.ReadTextNodeValue(NodeName)?? string.Empty;
			}
			else if (NodeName.Equals("SourceType"))
			{
				// A missing SourceType value is passed to the parser as an empty string rather
				// than null.
				_sourceType=DescriptionSourceTypeClass.ParseXmlString(reader.ReadTextNodeValue(NodeName)??string.Empty);
			}
			else if (NodeName.Equals("InfoDesignName"))
			{
				_infoDesignName=reader.ReadTextNodeValue(NodeName)??string.Empty;
			}
			else if (NodeName.Equals("AttributeName"))
			{
				_attributeName=reader.ReadTextNodeValue(NodeName)??string.Empty;
			}
			else if (NodeName.Equals("ReferenceDocumentID"))
			{
				_referenceDocumentID=reader.ReadIntNodeValue(NodeName);
			}
			else
				return false;

			return true;

		}

		public void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("DescriptionSourceDefinition");
				writer.WriteAttributeString("ID",_id.ToString());
				writer.WriteAttributeString("IsDefault",_isDefault.ToString());
				writer.WriteAttributeString("SortOrder",_sortOrder.ToString());
				writer.WriteElementString("Name",_name);
				writer.WriteElementString("SourceType",_sourceType.ToXmlString());
				// A blank or whitespace-only description or info design name is not written at
				// all.
				if (!string.IsNullOrWhiteSpace(Description))
				{
					writer.WriteElementString("Description",_description);
				}
				if (!string.IsNullOrWhiteSpace(_infoDesignName))
				{
					writer.WriteElementString("InfoDesignName",_infoDesignName);
				}
				// AttributeName is written only for attribute types. ReferenceDocumentID is
				// written only for reference document types and only when it is positive; an
				// omitted value reads back as 0.
				switch(SourceType)
				{
					case DescriptionSourceType.Attribute:
					case DescriptionSourceType.DetectionAttribute:
						if (!string.IsNullOrWhiteSpace(AttributeName))
						{
							writer.WriteElementString("AttributeName",_attributeName);
						}
						break;
					case DescriptionSourceType.ReferenceDocument:
					case DescriptionSourceType.DetectionReferenceDocument:
						if (ReferenceDocumentID>0)
						{
							writer.WriteElementString("ReferenceDocumentID",_referenceDocumentID.ToString());
						}
						break;
				}
			writer.WriteEndElement();//DescriptionSourceDefinition
		}

        /// <summary>
        /// Returns the default Test description definition.
        /// </summary>
        /// <returns></returns>
		public static DescriptionSourceDefinition DefaultTestDefinition
		{
			// Builds a new instance on every access. The object initializer goes through the
			// setters: setting IsDefault changes it from false to true, so the result always has
			// UpdateRequired true, with ID 0 and SortOrder -1.
			get{return new DescriptionSourceDefinition{Name=WinFormStrings.TestProcedure,IsDefault = true};}
		}

        /// <summary>
        /// Returns the default Fault Group description definition.
        /// </summary>
        /// <returns></returns>
		public static DescriptionSourceDefinition DefaultFaultGroupDefinition
		{
			// Also a new instance per access, so two reads give distinct objects with equal
			// content, and reference comparisons between them fail.
			get{return new DescriptionSourceDefinition{Name=WinFormStrings.RepairInstructions,IsDefault=true};}
		}

		public override String ToString()
		{
			return Name;
		}

		/// <summary>
		/// Orders by SortOrder alone, for example 2 before 5. Unlike Compare it does not check for
		/// null, so both arguments must be non-null.
		/// </summary>
		public static int CompareBySortOrder(DescriptionSourceDefinition x,DescriptionSourceDefinition y)
		{
			return x.SortOrder.CompareTo(y.SortOrder);
		}

		/// <summary>
		/// A null sorts before any non-null definition, and two nulls are equal. Equal SortOrder
		/// values, such as two -1 defaults, return 0, which leaves their relative order up to the
		/// sort.
		/// </summary>
		public int Compare(DescriptionSourceDefinition x, DescriptionSourceDefinition y)
		{
			if (x==null)
			{
				if (y==null)
					return 0;
				return -1;
			}
			if (y==null)
				return 1;
			return x.SortOrder.CompareTo(y.SortOrder);
		}
	}
}
