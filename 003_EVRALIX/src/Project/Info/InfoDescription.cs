/*
 * Keeps the display metadata for one item: display name, description, category, context, sort
 * order and line spacing, plus an optional source object whose events are relayed. Each property
 * setter raises PropertyChanged with the old and new value and sets UpdateRequired, which raises
 * UpdateStateChanged only when the flag flips. The source is hooked and unhooked through
 * SetSourceAndEvents, so its property changes pass straight through and its update notifications
 * mark this object as needing an update. Data is stored either as XML (WriteXml, with Import
 * called once per child node) or as binary (Write and Read), and in binary both sides must keep
 * the same field order. Loading assigns fields directly, so it raises no events and leaves
 * UpdateRequired as it was.
 */
using EVRALIX.Events;
using EVRALIX.Serialization;
using EVRALIX.Xml;

using System;
using System.Linq;
using System.Xml;

namespace EVRALIX.Project.Info;

public class InfoDescription : IDSISerializer, IXmlReader, IDisposable, IComparable<InfoDescription> {
	/// <summary>
	/// Version number written first by Write; Read reads it and discards it.
	/// </summary>
	private static readonly short FILEVER = 100;

	/// <summary>
	/// Owned by this object: Dispose disposes it and sets it to null.
	/// </summary>
	private InfoDescriptionSource? source;

	private ItemContext context = ItemContext.Object;
	private string displayName = string.Empty;

	private string description = string.Empty;

	private string category = string.Empty;

	private int sortOrder;
	private float lineSpacing = 1;

	/// <summary>
	/// Set by every setter and by source update notifications; ResetUpdateRequired clears it
	/// without raising an event.
	/// </summary>
	private bool updateRequired;


	public event EventHandler? UpdateStateChanged;

	private void OnUpdateStateChanged(EventArgs e) {
		UpdateStateChanged?.Invoke(this, e);
	}


	public event PropertyChangedHandler? PropertyChanged;

	private void OnPropertyChanged(PropertyChangedArgs e) {
		PropertyChanged?.Invoke(this, e);
	}


	public InfoDescription() {
	}

	/// <summary>
	/// Hooks the new source's events but does not set UpdateRequired, so a new instance starts
	/// clean.
	/// </summary>
	public InfoDescription(SourceType sourceType) {
		SetSourceAndEvents(new InfoDescriptionSource(sourceType));
	}

	public InfoDescriptionSource? Source {
		get => source;
		set {
			if (source != value) {
				// The arguments are built before the swap so that they carry the old source.
				PropertyChangedArgs args = new("Source", source, value);
				if (SetSourceAndEvents(value)) {
					UpdateRequired = true;
				}

				OnPropertyChanged(args);
			}
		}
	}

	private void Source_PropertyChanged(object? sender, PropertyChangedArgs e) {
		// Passes the source's arguments on unchanged, so listeners see the source's property names
		// as if they came from this object.
		OnPropertyChanged(e);
	}

	private void Source_UpdateStateChanged(object? sender, EventArgs e) {
		// Any update-state change on the source sets this flag to true, even a change that clears
		// the source's own flag.
		UpdateRequired = true;
	}

	public string DisplayName {
		get => displayName;
		set {
			if (displayName != value) {
				PropertyChangedArgs args = new("DisplayName", displayName, value);
				displayName = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public string Description {
		get => description;
		set {
			if (description != value) {
				PropertyChangedArgs args = new("Description", description, value);
				description = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public string Category {
		get => category;
		set {
			if (category != value) {
				PropertyChangedArgs args = new("Category", category, value);
				category = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public ItemContext Context {
		get => context;
		set {
			if (context != value) {
				PropertyChangedArgs args = new("Context", context, value);
				context = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public int SortOrder {
		get => sortOrder;
		set {
			if (sortOrder != value) {
				PropertyChangedArgs args = new("Sort Order", sortOrder, value);
				sortOrder = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public float LineSpacing {
		get => lineSpacing;
		set {
			if (lineSpacing != value) {
				PropertyChangedArgs args = new("Line Spacing", lineSpacing, value);
				lineSpacing = value;
				UpdateRequired = true;

				OnPropertyChanged(args);
			}
		}
	}

	public bool UpdateRequired {
		get => updateRequired;
		set {
			// Repeated edits raise UpdateStateChanged once, until the flag is cleared.
			if (updateRequired != value) {
				updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}
	}

	public void ResetUpdateRequired() {
		// Writes the field directly, so no UpdateStateChanged is raised and the source's own flag
		// is left as it is.
		updateRequired = false;
	}


	public void Dispose() {
		Dispose(true);

		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// Removes every subscriber from both events, so the listeners are no longer referenced, then
	/// disposes the source and drops it.
	/// </summary>
	public void Dispose(bool disposing) {
		if (disposing) {
			if (UpdateStateChanged != null) {
				foreach (EventHandler del in UpdateStateChanged.GetInvocationList().Cast<EventHandler>()) {
					UpdateStateChanged -= del;
				}
			}

			if (PropertyChanged != null) {
				foreach (PropertyChangedHandler del in PropertyChanged.GetInvocationList().Cast<PropertyChangedHandler>()) {
					PropertyChanged -= del;
				}
			}

			if (source != null) {
				source.Dispose();
				source = null;
			}
		}
	}

	/// <summary>
	/// Unhooks the old source before the swap so it can no longer mark this object. Returns false
	/// only when the same reference is passed, and true otherwise, including a change to null.
	/// </summary>
	private bool SetSourceAndEvents(InfoDescriptionSource? value) {
		if (source != value) {
			if (source != null) {
				source.UpdateStateChanged -= Source_UpdateStateChanged;
				source.PropertyChanged -= Source_PropertyChanged;
			}

			source = value;
			if (source != null) {
				source.UpdateStateChanged += Source_UpdateStateChanged;
				source.PropertyChanged += Source_PropertyChanged;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns false for an unrecognised node name without reading it. Missing text becomes an
	/// empty string.
	/// </summary>
	bool IXmlReader.Import(MlReader reader, string NodeName) {
		if (NodeName.Equals("Source")) {
			SetSourceAndEvents(reader.ReadClassData<InfoDescriptionSource>(NodeName));
		} else if (NodeName.Equals("DisplayName")) {
			displayName = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
		} else if (NodeName.Equals("Description")) {
			// Reads with whitespace kept, so line breaks and surrounding spaces in the description
			// are preserved.
			description = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
		} else if (NodeName.Equals("Category")) {
			category = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
		} else if (NodeName.Equals("Context")) {
			context = ItemContextClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
		} else if (NodeName.Equals("SortOrder")) {
			sortOrder = reader.ReadIntNodeValue(NodeName);
		} else if (NodeName.Equals("LineSpacing")) {
			lineSpacing = reader.ReadFloatNodeValue(NodeName);
		} else {
			return false;
		}

		return true;
	}

	public void WriteXml(XmlWriter writer) {
		writer.WriteStartElement("InfoDescription");

		// When present, the source writes its own child element inside InfoDescription.
		source?.WriteXml(writer);

		writer.WriteElementString("DisplayName", displayName);
		// A blank description, a blank category and an Object context are left out. On import, the
		// missing nodes leave the defaults: empty strings and Object.
		if (!string.IsNullOrWhiteSpace(description)) {
			writer.WriteElementString("Description", description);
		}

		if (!string.IsNullOrWhiteSpace(category)) {
			writer.WriteElementString("Category", category);
		}

		if (context != ItemContext.Object) {
			writer.WriteElementString("Context", context.ToXmlString());
		}

		writer.WriteElementString("SortOrder", sortOrder.ToString());
		writer.WriteElementString("LineSpacing", lineSpacing.ToString());

		writer.WriteEndElement();
	}

	/// <summary>
	/// The order must match Write: version, source, three strings, context byte, sort order, line
	/// spacing.
	/// </summary>
	public void Read(ProjectReader reader) {
		reader.ReadInt16();

		SetSourceAndEvents(reader.ReadObject<InfoDescriptionSource>());
		displayName = reader.ReadString();
		description = reader.ReadString();
		category = reader.ReadString();
		context = (ItemContext)reader.ReadByte();
		sortOrder = reader.ReadInt32();
		lineSpacing = reader.ReadSingle();
	}

	public int Write(ProjectWriter writer) {
		int len = 0;
		writer.Write(FILEVER);

		len += writer.WriteObject(source);
		len += writer.WriteString(displayName);
		len += writer.WriteString(description);
		len += writer.WriteString(category);
		writer.Write((byte)context);
		writer.Write(sortOrder);
		writer.Write(lineSpacing);

		// 2 bytes for the version short plus 9 for the context byte (1), the sort order int (4)
		// and the line spacing float (4), plus the lengths reported by WriteObject and
		// WriteString. For example, if those report 30, the result is 41.
		return 2 + 9 + len;
	}

	public override string ToString() {
		return DisplayName;
	}

	public int CompareTo(InfoDescription? other) {
		// Null sorts before any instance. Otherwise only the sort order decides, so two items with
		// equal sort orders compare as equal whatever their names.
		if (other == null) {
			return 1;
		}

		return sortOrder.CompareTo(other.sortOrder);
	}
}
