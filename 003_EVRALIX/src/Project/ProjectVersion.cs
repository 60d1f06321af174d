/*
 * Holds a project's version record: date, revision text, implementer, publishing tool, purpose and
 * history. It also tracks whether the record has changed since the last reset. Each property
 * setter sets UpdateRequired only on a real change, and that raises UpdateStateChanged; changes
 * inside the publishing Tool reach the same flag through Object_UpdateStateChanged. The record is
 * saved as a binary block through ProjectWriter, in a standalone or an embedded layout, or as an
 * XML element. It is loaded back through the matching Read method, or through Import called once
 * per child node.
 */
using System;
using System.Linq;
using EVRALIX.Serialization;
using EVRALIX.Xml;
using EVRALIX.Project.Types;

namespace EVRALIX.Project
{
    public class ProjectVersion : IDSISerializer, IXmlReader, IDisposable, IDSIEmbeddedSerializer
    {
        #region Events

        public event EventHandler? UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Handler attached to the publishing tool's UpdateStateChanged; any notification from the
        /// tool marks this version as changed, whatever state the tool itself reports.
        /// </summary>
        protected void Object_UpdateStateChanged(object? sender, EventArgs e)
        {
            UpdateRequired = true;
        }

        #endregion

        #region Attributes

        protected DateTime date;
        protected string revision = string.Empty;
        protected string implementer = string.Empty;
        /// <summary>
        /// Starts as a tool named from the executing assembly's title and version, so a fresh
        /// record names the running program as its publisher.
        /// </summary>
        protected Tool publishTool = new(AssemblyTitle, AssemblyVersion);
        protected string purpose = string.Empty;
        protected string history = string.Empty;
        protected bool updateRequired;

        /// <summary>
        /// Tag written by Write; Read takes the string-revision layout for any tag other than 100.
        /// </summary>
        private static readonly short FILEVER = 101;
        private static readonly short EmbeddedFILEVER = 100;       
        #endregion

        public DateTime Date
        {
            get => date;
            set
            {
                if (date != value)
                {
                    date = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Revision
        {
            get => revision;
            set
            {
                if (revision != value)
                {
                    revision = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Implementer
        {
            get => implementer;
            set
            {
                if (implementer != value)
                {
                    implementer = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// Swapping the tool moves the change subscription from the old instance to the new one, so
        /// edits to a replaced tool no longer mark this record and edits to the new one do.
        /// </summary>
        public Tool PublishTool
        {
            get => publishTool;

            set
            {
                if (publishTool != value)
                {
                    if (publishTool != null)
                    {
                        publishTool.UpdateStateChanged -= Object_UpdateStateChanged;
                    }

                    publishTool = value;
                    UpdateRequired = true;

                    if (publishTool != null)
                    {
                        publishTool.UpdateStateChanged += Object_UpdateStateChanged;
                    }
                }
            }
        }

        public string Purpose
        {
            get => purpose;
            set
            {
                if (purpose != value)
                {
                    purpose = value;
                    UpdateRequired = true;
                }
            }
        }

        public string History
        {
            get => history;
            set
            {
                if (history != value)
                {
                    history = value;
                    UpdateRequired = true;
                }
            }
        }

        #region Update Functions

        /// <summary>
        /// Raises UpdateStateChanged only when the flag flips, so repeated edits after the first
        /// send a single notification.
        /// </summary>
        public bool UpdateRequired
        {
            get => updateRequired;
            set
            {
                if (updateRequired != value)
                {
                    updateRequired = value;
                    OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag by writing the field directly, so no UpdateStateChanged is raised here,
        /// then clears the tool's own flag.
        /// </summary>
        public void ResetUpdateRequired()
        {
            updateRequired = false;
            publishTool.ResetUpdateRequired();
        }
        #endregion

        public ProjectVersion()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void Dispose(bool disposing)
        {
            if (disposing && UpdateStateChanged != null)
            {
                foreach (EventHandler p in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
                {
                    UpdateStateChanged -= p;
                }
            }
        }

        #region IDSISerializer members

        /// <summary>
        /// Assigns through the properties, so each value that differs from the current one sets
        /// UpdateRequired. Fields must be read in exactly the order Write emits them.
        /// </summary>
        public virtual void Read(ProjectReader reader)
        {
            short version = reader.ReadInt16();

            Date = reader.ReadDateTime();

            // version 100 to 101 change revision from a single to a string
            if (version == 100)
            {
                // Version 100 stored the revision as a float: 0 means no revision and becomes an
                // empty string, and any other number becomes its text, e.g. a stored 2 gives "2".
                float r = reader.ReadSingle();

                if (r == 0)
                {
                    Revision = string.Empty;
                }
                else
                {
                    Revision = r.ToString();
                }
            }
            else
            {
                Revision = reader.ReadString();
            }

            Implementer = reader.ReadString();
            // PublishTool is passed in and not reassigned here, so the instance and its change
            // subscription stay the same.
            reader.ReadEmbeddedClassData<Tool>(PublishTool);
            Purpose = reader.ReadString();
            History = reader.ReadString();
        }

        /// <summary>
        /// Embedded layout: the tag is skipped and the revision is always a string. Embedded data
        /// must be read here and not with Read, since its tag of 100 would send Read down the
        /// float-revision branch.
        /// </summary>
        public virtual void ReadEmbeddedFormat(ProjectReader reader)
        {
            _ = reader.ReadInt16();

            Date = reader.ReadDateTime();
            Revision = reader.ReadString();
            Implementer = reader.ReadString();
            reader.ReadEmbeddedClassData<Tool>(PublishTool);
            Purpose = reader.ReadString();
            History = reader.ReadString();
        }

        public virtual int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);

            // The stamp written is the current time and not the Date property, so the saved date
            // records when the block was written; the in-memory Date is left unchanged.
            writer.Write(DateTime.Now); // update the version writing date

            int length = writer.WriteString(Revision);
            length += writer.WriteString(Implementer);
            length += writer.WriteObject(PublishTool);
            length += writer.WriteString(Purpose);
            length += writer.WriteString(History);

            // Adds the lengths reported by the variable-size writes to a fixed 14 for the tag and
            // date.
            return 14 + length;
        }

        public virtual int WriteEmbeddedFormat(ProjectWriter writer)
        {
            // Differs from Write only in its tag and in writing the tool with WriteEmbeddedObject
            // instead of WriteObject.
            writer.Write(EmbeddedFILEVER);

            writer.Write(DateTime.Now); // update the version writing date

            int length = writer.WriteString(Revision);
            length += writer.WriteString(Implementer);
            length += writer.WriteEmbeddedObject(PublishTool);
            length += writer.WriteString(Purpose);
            length += writer.WriteString(History);

            return 14 + length;
        }
        #endregion

        #region IXmlReader Members

        /// <summary> Reads the data from the <see cref="EVRALIX.Xml.MlReader"/> to the Version Class.</summary>
        /// <param name="reader"> The <see cref="EVRALIX.Xml.MlReader"/> </param>
        /// <returns> True if the data was read sucessfully; otherwise, False. </returns>
        public virtual bool Import(MlReader reader, string NodeName)
        {
            // Sets the backing fields directly, so importing raises no UpdateStateChanged and
            // leaves UpdateRequired as it was. Returns false for a node name it does not handle.
            if (NodeName.Equals("Date"))
            {
                date = reader.ReadDateNodeValue(NodeName);
            }
            else if (NodeName.Equals("Revision"))
            {
                string revNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;

                // A revision of "0" is stored as empty, matching how version 100 binary data
                // treats a zero revision.
                if (revNumber.Equals("0"))
                {
                    revNumber = string.Empty;
                }

                revision = revNumber;
            }
            else if (NodeName.Equals("Implementer"))
            {
                implementer = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("PublisherTool"))
            {
                // The tool's name and version come from attributes of the PublisherTool element,
                // and a missing attribute gives an empty string; the reader then moves to that
                // element's end.
                publishTool = new Tool(reader.Reader.GetAttribute("Name") ?? string.Empty, reader.Reader.GetAttribute("Version") ?? string.Empty);
                reader.ReadToEndElement(NodeName);
            }
            else if (NodeName.Equals("Purpose"))
            {
                purpose = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("History"))
            {
                history = reader.ReadTextNodeValueWithWhiteSpace(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }

        public virtual void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);

            // Writes today's date in yyyy-MM-dd form instead of Date, so the time of day is
            // dropped and the file records when it was exported.
            writer.WriteElementString("Date", $"{DateTime.Now:yyyy-MM-dd}");
            writer.WriteElementString("Revision", Revision);

            // Date and Revision are always written. Implementer, Purpose and History are written
            // only when they hold something other than whitespace, and the tool only when its name
            // is non-empty.
            if (Implementer.Trim().Length > 0)
            {
                writer.WriteElementString("Implementer", Implementer);
            }

            if (publishTool != null && publishTool.Name != null && publishTool.Name.Length > 0)
            {
                publishTool.WriteXml(writer, "PublisherTool");
            }

            if (Purpose.Trim().Length > 0)
            {
                writer.WriteElementString("Purpose", Purpose);
            }

            if (History.Trim().Length > 0)
            {
                writer.WriteElementString("History", History);
            }

            writer.WriteEndElement();
        }
        #endregion

        #region Static Methods

        public static string AssemblyTitle
        {
            get
            {
                System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                object[] attributes = assembly.GetCustomAttributes(typeof(System.Reflection.AssemblyTitleAttribute), false);

                // Falls back to the assembly file name without its extension when there is no
                // title attribute or its title is empty, e.g. a file named Foo.dll gives "Foo".
                if (attributes.Length > 0 && attributes[0] is System.Reflection.AssemblyTitleAttribute titleAttribute && titleAttribute.Title != string.Empty)
                {
                    return titleAttribute.Title;
                }

                return System.IO.Path.GetFileNameWithoutExtension(assembly.Location);
            }
        }

        /// <summary>
        /// Empty when the assembly name carries no version.
        /// </summary>
        public static string AssemblyVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? string.Empty;

        #endregion
    }
}
