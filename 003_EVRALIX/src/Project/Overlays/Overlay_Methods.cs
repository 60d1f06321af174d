/*
 * Paints an overlay, saves it to XML and loads it from XML, searches through its associations,
 * views and vectors, scales it and makes view copies. Loading puts the diagnostic into the
 * reader's parameters. InitializeReader captures it, Import passes it on only while the Messages
 * element is read, and ReaderPostProcessing releases it. Post-processing also attaches
 * associations to their groups and drops message references whose Message is null. Saving stamps
 * the version date, handles overwrite and backup, writes the file and then clears the dirty flags.
 */
using Avalonia;
using Avalonia.Controls;
using EVRALIX.Workbench;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.Xml;
using EVRALIX.Views;
using EVRALIX.Draw;
using EVRALIX.Project.Types;
using EVRALIX.Project.Layout;
using EVRALIX.Project.Design;
using EVRALIX.Project.Overlays.VectorElements;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace EVRALIX.Project.Overlays
{
    public sealed partial class Overlay : IXmlReader, IXmlReaderPostProcessing, IXmlReaderPreProcess, IDisposable
    {
        /// <summary>
        /// Clears the flag field directly, so no UpdateStateChanged is raised; of the children,
        /// only the version is reset, and the collections keep their own flags.
        /// </summary>
        public void ResetUpdateRequired() {
            updateRequired = false;
            if (version != null) {
                version.ResetUpdateRequired();
                }
            }
        
        
        /// <summary>
        /// Sets the static DPI shared by all vectors before anything paints. Associations and then
        /// annotations are painted from the last index to the first, and popup messages are painted
        /// after them at the layout's view position. A null layout paints nothing.
        /// </summary>
        public void Paint(ImageViewLayout layout, string rootPath, float xratio, float yratio)
            {
            if (layout != null) {
                OverlayVector.DPI = layout.Scale;

                SKPoint position;
                int index = Associations.Count;
                while(--index >= 0) Associations[index].Paint(layout);

                index = Annotations.Count;
                while (--index >= 0) Annotations[index].Paint(layout);

                position = layout.ViewPosition;
                foreach (OverlayMessageReference message in PopupMessages)
                    message.PaintMessage(layout, new Avalonia.Point(position.X, position.Y), 
                        rootPath, xratio, yratio);
                }
            }
        
        /// <summary>
        /// Sets the target path only; nothing is written until SaveXML runs.
        /// </summary>
        public void SetSaveFile(string filename) {
            Filename = filename;
            }
        
        /// <summary>
        /// The parameter shadows the Filename property, hence the this qualifier.
        /// </summary>
        public void SaveXML(string Filename, bool OverwritePrompt, bool SaveBackup,
                Avalonia.Controls.Window window) {
            this.Filename = Filename;
            SaveXML(OverwritePrompt, SaveBackup, window);
            }

        public void SaveXML(Uri URI, bool OverwritePrompt, bool SaveBackup,
                Avalonia.Controls.Window window) {
            Filename = URI.LocalPath;
            SaveXML(OverwritePrompt, SaveBackup, window);
            }

        /// <summary>
        /// If the file exists and OverwritePrompt is set, it is written only when the dialog
        /// answers Yes. With SaveBackup the old file is first moved to Filename plus "BAK", so
        /// a.xml becomes a.xmlBAK and replaces any earlier backup. Without a prompt the existing
        /// file is deleted and no backup is made. Any exception is reported, and the dirty flags
        /// then stay set.
        /// </summary>
        public void SaveXML(bool OverwritePrompt, bool SaveBackup, Avalonia.Controls.Window owner) {
            // The date is stamped before the prompt, so it changes even when the user cancels.
            version.Date = DateTime.Now;
            try {
                if (File.Exists(Filename)) {
                    if (OverwritePrompt) {
                        OverwritePromptYesNo prompt = 
                            new OverwritePromptYesNo("Overlay Overwrite Confirmation", 
                            Path.GetFileName(Filename));
                        if (prompt.ShowDialog(owner)!=null && prompt.Results == OverwritePromptYesNo.Overwrite.Yes) {
                            if (File.Exists(Filename)) {
                                if (SaveBackup) {
                                    string strBackupFile = Filename + "BAK";
                                    if (File.Exists(strBackupFile))
                                        File.Delete(strBackupFile);
                                    File.Move(Filename, strBackupFile);
                                    }
                                }
                            } else return;
                        } else File.Delete(Filename);
                    }
            
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Encoding = Encoding.Default;

                using (XmlWriter writer = XmlWriter.Create(Filename, settings)) {
                    writer.WriteStartDocument();
                    WriteXml(writer);
                    writer.WriteEndDocument();
                    writer.Close();
                    }
                // Reached only after the writer has closed without an exception.
                ResetUpdateRequired();
                }
            catch (Exception e) {
                ErrorMessages.ErrorMessage(e, "Error - View Overlay Save Error");
                }
            }

        /// <summary>
        /// Reports faults through ErrorMessages.
        /// </summary>
        public static Overlay LoadXML(OverlayReference reference, string filename, WorkbenchDiagnostic diagnostic)
            {
            return LoadXML(reference, filename, diagnostic, false);
            }

        /// <summary>
        /// Returns null when the diagnostic is null, the file is missing, the content is not an
        /// overlay or reading throws; ignoreFault only silences the error messages. Filename is set
        /// only on a loaded overlay.
        /// </summary>
        public static Overlay LoadXML(OverlayReference reference, string filename, 
                    WorkbenchDiagnostic diagnostic, bool ignoreFault)
            {
            if (diagnostic == null) return null;
            Overlay overlay = null;
            try {
                if (File.Exists(filename)) {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // Fragment conformance lets the reader accept input that is not a
                    // single-rooted document.
                    settings.ConformanceLevel = ConformanceLevel.Fragment;
                    settings.IgnoreWhitespace = false;
                    settings.IgnoreComments = true;

                    using (MlReader reader = new MlReader(XmlReader.Create(filename, settings))) {
                        if (IsOverlay(reader)) {
                            // The parameters carry the diagnostic to InitializeReader and are
                            // cleared once the overlay has been read.
                            reader.Parameters = new object[] { diagnostic };
                            overlay = reader.ReadClassData<Overlay>("Overlay");
                            reader.Parameters = null;

                            // The reference's page overrides the page set while reading.
                            overlay.Reference = reference;
                            if (reference != null)
                                overlay.Page = reference.Page;
                            }
                        }
                    }
                else if (!ignoreFault) ErrorMessages.ErrorMessage("Unable to locate file " + filename, 
                    "Error - File Open Error");
                }
            catch (Exception e) {
                if (!ignoreFault)
                    ErrorMessages.ErrorMessage(e, "Error - View Overlay Load Error in WorkbenchDiagnostic");
                }

            if (overlay != null) overlay.Filename = filename;
            return overlay;
            }


        public static bool IsOverlay(MlReader reader)
            {
            return reader.IsType("Overlay", "Error - Invalid Overlay File");
            }

        public override string ToString() {
            return string.Format("Overlay {0} Associations", Associations.Count);
            }

        private WorkbenchDiagnostic _diagnostic;

        /// <summary>
        /// Takes the first parameter as the diagnostic and clears Parameters so nested reads do not
        /// see it; Import hands it back out only for the Messages element.
        /// </summary>
        public void InitializeReader(MlReader reader) {
            if (reader.Parameters!=null && reader.Parameters.Length > 0)
                _diagnostic = reader.Parameters[0] as WorkbenchDiagnostic;
            else _diagnostic = null;
            reader.Parameters = null;
            }

        /// <summary>
        /// Associations are added with notify false so loading does not mark the overlay dirty. Any
        /// unknown element name returns false.
        /// </summary>
        bool IXmlReader.Import(MlReader reader, string NodeName) {
            if (NodeName.Equals("Version"))
                version = reader.ReadClassData<DiagMLVersion>(NodeName);
            else if (NodeName.Equals("Scale")) {
                foundScale = true;
                overlayScale = ParseData.ReadAttributeScaleValue(reader, NodeName);
                }
            else if (NodeName.Equals("Association"))
                Associations.Add(reader.ReadClassData<Association>(NodeName), false);
            else if (NodeName.Equals("Annotation"))
                Annotations.Add(reader.ReadClassData<Annotation>(NodeName));
            else if (NodeName.Equals("AssociationGroups"))
                reader.ReadObjectData<AssociationGroupCollection>(AssociationGroups, NodeName);
            else if (NodeName.Equals("Messages")) {
                reader.Parameters = new object[] { _diagnostic };
                reader.ReadObjectData<OverlayMessageReferenceCollection>(PopupMessages, NodeName);
                reader.Parameters = null;
                }
            else return false;
            return true;
            }

        /// <summary>
        /// An association whose GroupID matches no group stays ungrouped. Message references with
        /// no resolved Message are removed from the end backwards so the remaining indices stay
        /// valid. Each removal sets the collection's UpdateRequired, so an overlay that lost
        /// references during load comes back marked dirty.
        /// </summary>
        public void ReaderPostProcessing(MlReader reader) {
            foreach (Association association in Associations) {
                AssociationGroup group = AssociationGroups.Find(association.GroupID);
                group?.Associations.Add(association);
            }

            _diagnostic = null;
            int index = PopupMessages.Count;
            while (--index >= 0)
                if (PopupMessages[index].Message==null)
                    PopupMessages.RemoveAt(index);
            }

        /// <summary>
        /// Elements are written in the order Version, Scale, associations, annotations,
        /// AssociationGroups, Messages; the overlay's dirty flag is passed to the version's writer.
        /// </summary>
        public void WriteXml(XmlWriter writer) {
            writer.WriteStartElement("Overlay");

            version?.WriteXml(writer, "Version", updateRequired);

            DrawMlWriter.WriteAttributeScaleValue(writer, overlayScale, "Scale");

            int capacity = Associations.Count;
            for (int index = 0; index < capacity; index++)
                Associations[index].WriteXml(writer);

            foreach (Annotation annotation in Annotations)
                annotation.WriteXml(writer);

            AssociationGroups.WriteXml(writer);
            PopupMessages.WriteXml(writer);

            writer.WriteEndElement();
            }

        /// <summary>
        /// Searches associations from last to first and compares views with ==, returning the first
        /// owner found.
        /// </summary>
        public Association FindAssociationForView(AssociationView view) {
            Association association;
            int index = Associations.Count;
            while (--index >= 0) {
                association = Associations[index];
                int index2 = association.Views.Count;
                while (--index2 >= 0)
                    if (association.Views[index2] == view)
                        return association;
                }
            return null;
            }

        /// <summary>
        /// Returns the first view, scanning backwards, whose Contains accepts the vector.
        /// </summary>
        public AssociationView FindAssociationViewForVector(OverlayVector vector) {
            Association association;
            int index = Associations.Count;
            while (--index >= 0) {
                association = Associations[index];
                int index2 = association.Views.Count;
                while (--index2 >= 0)
                    if (association.Views[index2].Contains(vector))
                        return association.Views[index2];
                }
            return null;
            }

        /// <summary>
        /// Scans associations, views and vectors from last to first, so if an element is in several
        /// vectors the one found last in list order wins.
        /// </summary>
        public OverlayVector FindVectorForElement(AbstractVectorElement element) {
            Association association;
            AssociationView view;
            int index = Associations.Count;
            while (--index >= 0) {
                association = Associations[index];
                int index2 = association.Views.Count;
                while (--index2 >= 0) {
                    view = association.Views[index2];
                    int index3 = view.Vectors.Count;
                    while (--index3 >= 0)
                        if (view.Vectors[index3].Contains(element))
                            return view.Vectors[index3];
                    }
                }
            return null;
            }

        /// <summary>
        /// Scans forward, unlike FindVectorForElement, so when an element is in several views the
        /// two searches can disagree.
        /// </summary>
        public AssociationView FindAssociationViewForElement(AbstractVectorElement element) {
            foreach (Association association in Associations) {
                foreach (AssociationView view in association.Views) {
                    foreach (OverlayVector vector in view.Vectors)
                        if (vector.Contains(element)) return view;
                    }
                }
            return null;
            }

        /// <summary>
        /// Rebuilds the path of the vector holding the element; a null element or one with no
        /// vector does nothing.
        /// </summary>
        public void UpdateVectorForElement(AbstractVectorElement element) {
            if (element == null) return;

            OverlayVector vector = FindVectorForElement(element);
            vector?.UpdatePath();
            }

        /// <summary>
        /// Only associations are scaled; annotations and OverlayScale are left unchanged.
        /// </summary>
        public void Scale(float xscale, float yscale)
            {
            int index = Associations.Count;
            while (--index >= 0)
                Associations[index].Scale(xscale, yscale);
            }

        public bool Contains(IReferenceObject referenceObject)
            {
            foreach (Association association in Associations)
                if (association.Contains(referenceObject)) return true;
            return false;
            }

        public bool Contains(EVRALIX.Workbench.PopupMessages.Message message) {
            return PopupMessages.Contains(message);            
            }

        public void Invalidate() {
            foreach (Association association in Associations) association.Invalidate();
            }

        /// <summary>
        /// Builds a new list on every access; an object referenced more than once appears more than
        /// once, and null references are skipped.
        /// </summary>
        public List<IReferenceObject> ReferenceObjects
            {
            get
                {
                List<IReferenceObject> list = new List<IReferenceObject>();
                foreach (Association association in Associations)
                    foreach (ItemReference reference in association.References)
                        if (reference.ReferenceObject != null) list.Add(reference.ReferenceObject);
                return list;
                }
            }

        /// <summary>
        /// Does nothing without a diagnostic and its design; each association gets the same match
        /// limit.
        /// </summary>
        public void SetDesignReferences(WorkbenchDiagnostic diagnostic)
            {
            if (diagnostic == null || diagnostic.Design == null) return;

            const int maxMatches = 1000;

            foreach (Association association in Associations) 
                association.SetDesignReferences(diagnostic.Design, diagnostic.ItemAspects, maxMatches);
            }

        // Creates a shallow copy of the overlay
        // Intended only for viewing, allows original overlay
        // to be unlocked and modified without affecting the view
        // most objects are shared
        public Overlay MakeViewCopy()
            {
            // The copy gets a fresh version, default scale, page 1, no reference, an empty
            // filename and no popup messages. Annotations and groups are the same instances, while
            // associations are each copied through their own MakeViewCopy and added without
            // notification.
            Overlay overlay = new Overlay();

            overlay.Annotations.Capacity = Annotations.Count;
            foreach (Annotation annotation in Annotations)
                overlay.Annotations.Add(annotation);

            overlay.AssociationGroups.Capacity = AssociationGroups.Count;
            foreach (AssociationGroup group in AssociationGroups)
                overlay.AssociationGroups.Add(group);

            overlay.Associations.Capacity = Associations.Count;
            foreach (Association association in Associations)
                overlay.Associations.Add(association.MakeViewCopy(), false);

            return overlay;
            }
        }
    }
