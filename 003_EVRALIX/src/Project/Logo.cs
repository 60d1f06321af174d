using System;
using System.ComponentModel;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.Project
{
	/// <summary>Logo object.</summary>
	public sealed class Logo : IDSISerializer, IXmlReader, IDisposable
	{
		/// <summary>
		/// Written first by Write; Read consumes it but ignores the value, so every file is read
		/// with the current layout.
		/// </summary>
		private static readonly short FILEVER = 100;

		/// <summary>Event fired when the update state changes.</summary>
		public event System.EventHandler UpdateStateChanged;
		/// <summary>Raises the change event.</summary>
		/// <param name="e">The event arguments.</param>
		private void OnUpdateStateChanged(EventArgs e)
		{
			UpdateStateChanged?.Invoke(this, e);
		}

		/// <summary>The logo file.</summary>
		public string Filename
		{
			get => filename;
			set
			{
				// Assigning the current value does nothing, so it neither sets UpdateRequired nor
				// raises UpdateStateChanged.
				if(filename != value)
				{
					filename = value;
					UpdateRequired = true;
				}
			}
		}
		/// <summary>Indicator of if the logo should be displayed or not.</summary>
		public bool Display
		{
			get => display;
			set
			{
				if(display != value)
				{
					display = value;
					UpdateRequired = true;
				}
			}
		}
		/// <summary>The logo's position on screen.</summary>
		public LogoPosition Position
		{
			get => position;
			set
			{
				if(position != value)
				{
					position = value;
					UpdateRequired = true;
				}
			}
		}
		/// <summary>Initializes a new instance of the <see cref="Logo"/> class.</summary>
		public Logo() { }

		#region Dispose of Object
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
		/// <summary>Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.</summary>
		/// <param name="disposing">A value indicating whether or not the object is disposing.</param>
		public void Dispose(bool disposing)
		{
			// Detaches every subscriber so this object no longer holds references to them after
			// disposal.
			if(disposing && (UpdateStateChanged != null))
			{
				foreach(System.EventHandler d in UpdateStateChanged.GetInvocationList().Cast<System.EventHandler>())
				{
					UpdateStateChanged -= d;
				}
			}
		}
		#endregion
		/// <summary>The update required flag.</summary>
		private bool updateRequired = false;
		/// <summary>The property to check if an update is needed in the UI.</summary>
		[Browsable(false)]
		public bool UpdateRequired
		{
			get => updateRequired;
			set
			{
				// The event fires only when the flag changes; while it is already true, further
				// edits raise nothing until the flag is reset.
				if(updateRequired != value)
				{
					updateRequired = value;
					OnUpdateStateChanged(EventArgs.Empty);
				}
			}
		}
		/// <summary>Resets the update state flag to false.</summary>
		public void ResetUpdateRequired()
		{
			// Writes the field directly, so clearing the flag never raises UpdateStateChanged.
			updateRequired = false;
		}
		#region IDSISerializer implementation
		/// <summary>Reads the object in from the specified reader.</summary>
		/// <param name="reader">The reader to read from.</param>
		public void Read(EVRALIX.Serialization.ProjectReader reader)
		{
			reader.ReadInt16();//internal version number
			filename = reader.ReadString();
			// Field order must match Write: version, filename, display, position.
			display = reader.ReadBoolean();
			position = (LogoPosition)reader.ReadByte();
		}
		/// <summary>Writes the object out to the specified writer.</summary>
		/// <param name="writer">The writer to write out to.</param>
		/// <returns>The number of bytes written.</returns>
		public int Write(EVRALIX.Serialization.ProjectWriter writer)
		{
			writer.Write(FILEVER);
			int written = writer.WriteString(filename);
			writer.Write(display);
			writer.Write((byte)position);
			// Two bytes for the version and one each for the bool and the position byte, plus what
			// WriteString reports; a string reported as 10 bytes gives 14.
			return 2 + 2 + written;
		}
		#endregion
		#region Misc
		/// <summary>
		/// These defaults stay in place for any element missing from imported XML.
		/// </summary>
		private string filename = "";
		private bool display = true;
		private LogoPosition position = LogoPosition.TopRight;
		/// <summary>Returns root node name.</summary>
		/// <returns>The string representation of the node name.</returns>
		public override string ToString()
		{
			return "Logo: " + filename;
		}
		/// <summary>Writes the object out to XML for serialization.</summary>
		/// <param name="writer">The XML node writer used for the output.</param>
		/// <param name="localName">The name of the element to write.</param>
		public void WriteXml(System.Xml.XmlWriter writer, string localName)
		{
			writer.WriteStartElement(localName);
				writer.WriteElementString("Filename", filename);
				writer.WriteElementString("Display", display.ToString());
				// Written as the enum name so Import can turn it back with Enum.Parse.
				writer.WriteElementString("Position", position.ToString());
			writer.WriteEndElement();
		}
		/// <summary>Reads an object from an XML reader.</summary>
		/// <param name="reader">The XML node reader.</param>
		/// <param name="NodeName">The nodes name.</param>
		/// <returns>A value indicating whether or not the node was handled.</returns>
		bool IXmlReader.Import(MlReader reader, string NodeName)
		{
			// Names match case-sensitively, and false leaves unknown elements to the caller.
			// Fields are set directly, so importing never sets UpdateRequired.
			if(NodeName.Equals("Filename"))
			{
				filename = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
			}
			else if(NodeName.Equals("Display"))
			{
				display = reader.ReadBooleanNodeValue(NodeName);
			}
			else if(NodeName.Equals("Position"))
			{
				// A missing or unrecognized name makes Enum.Parse throw, because null is turned
				// into an empty string first.
				position = (LogoPosition)Enum.Parse
					(typeof(LogoPosition), reader.ReadTextNodeValue(NodeName) ?? string.Empty);
			}
			else return false;
			return true;
		}
		#endregion
	}
}
