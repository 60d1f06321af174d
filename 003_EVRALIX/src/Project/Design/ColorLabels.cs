using SkiaSharp;
using System;
using System.Collections.Generic;
using EVRALIX.Project.Types;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Sets of Color Labels
    /// </summary>
    public class ColorLabels : Serialization.IDSISerializer, Xml.IXmlReader
    {
        /// <summary>
        /// This version is written ahead of the three collections; Read consumes it as an Int16
        /// without checking its value.
        /// </summary>
        private static readonly short FILEVER = 100;

        /// <summary>
        /// Usually raised when the visibility status is changed by user
        /// </summary>
        public event EventHandler? StatusChanged;

        /// <summary>
        /// Colors and Labels used on the Objects (U, R, J, ect)
        /// </summary>
        public Types.ColorLabelCollection Object_Labels { get; private set; }

        /// <summary>
        /// Colors and Labels used on the Objects (U, R, J, ect) that are IO Objects
        /// </summary>
        public Types.ColorLabelCollection IO_Labels { get; private set; }

        /// <summary>
        /// Colors and labels used on nets (less item specific)
        /// </summary>
        public Types.ColorLabelCollection Net_Labels { get; private set; }

        /// <summary>
        /// Colors and labels used on Diagnostic Locations, Good Locations, and the Session
        /// </summary>
        public Types.ColorLabelCollection Diagnostic_Labels { get; private set; }

        /// <summary>
        /// Colors and labels used on Active Net (test coverage) overlay
        /// </summary>
        public Types.ColorLabelCollection TestCoverage_Labels { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ColorLabels()
        {
            Object_Labels = new Types.ColorLabelCollection();
            IO_Labels = new Types.ColorLabelCollection();
            Net_Labels = new Types.ColorLabelCollection();
            Diagnostic_Labels = new Types.ColorLabelCollection();
            // Diagnostic and test coverage labels are not written by Write or WriteXml, so their
            // colors and texts always come from this constructor, even after a load.
            Diagnostic_Labels.AddRange([
                new ColorLabel(Draw.DefaultColors.Isolated, "Isolated Failure", ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.IsolatedWithin, "Failure Isolated Within", ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.PrimarySuspect, "Primary Suspect" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.SecondarySuspect, "Secondary Suspect" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Good, "Proven Good (Fully)" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.PartiallyGood, "Proven Good (Partially)" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Session, "Unknown", ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Location, "Test Location" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Stimuli, "Test Stimuli", ColorLabelType.Standard),
                ]);

            // Good, Location and Stimuli reuse the same default colors as Diagnostic_Labels, so
            // these two sets share entries of the same color.
            TestCoverage_Labels = new Types.ColorLabelCollection();
            TestCoverage_Labels.AddRange([
                new ColorLabel(Draw.DefaultColors.Good, "Test Coverage" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Interference, "Test Interference" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Location, "Test Location" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.Stimuli, "Test Stimuli" , ColorLabelType.Standard),
                new ColorLabel(Draw.DefaultColors.RelatedNet, "Related Net" , ColorLabelType.Standard),
                ]);
        }

        /// <summary>
        /// Read an object's state from file
        /// </summary>
        /// <param name="reader"></param>
        public void Read(Serialization.ProjectReader reader)
        {
            //Prepare for future expansion
            reader.ReadInt16();
            //Colors and labels for objects
            reader.ReadClassData(Object_Labels);
            //Colors and labels for IO objects
            reader.ReadClassData(IO_Labels);
            //Get nets
            reader.ReadClassData(Net_Labels);          
        }

        /// <summary>
        /// Write an object's state to file
        /// </summary>
        /// <param name="writer"></param>
        /// <returns>Total bytes written</returns>
        public int Write(Serialization.ProjectWriter writer)
        {
            writer.Write(FILEVER);
            // The order Object, IO, Net must match the order of the ReadClassData calls in Read,
            // since the binary form has no names.
            int retval = writer.WriteObject(Object_Labels);
            retval += writer.WriteObject(IO_Labels);
            retval += writer.WriteObject(Net_Labels);
            // The 2 added bytes are the Int16 version written from FILEVER, which is not part of
            // the WriteObject totals.
            return retval + 2;
        }

        /// <summary>
        /// Import from an XML object
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="NodeName"></param>
        /// <returns>True if successful</returns>
        bool Xml.IXmlReader.Import(Xml.MlReader reader, string NodeName)
        {
            // Names are matched exactly and case-sensitively against the element names written by
            // WriteXml.
            if (NodeName.Equals("Object_Labels"))
            {
                reader.ReadObjectData(Object_Labels, NodeName);
            }
            else if (NodeName.Equals("IO_Labels"))
            {
                reader.ReadObjectData(IO_Labels, NodeName);
            }
            else if (NodeName.Equals("Net_Labels"))
            {
                reader.ReadObjectData(Net_Labels, NodeName);
            }
            else
            {
                // Any other node name is reported back as not handled, and nothing is read for it.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes data as XML to the current XML writer
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="localName"></param>
        public void WriteXml(System.Xml.XmlWriter writer, string localName)
        {
            // The child element names written here must stay equal to the names checked in Import,
            // or those collections are skipped on load.
            writer.WriteStartElement(localName);
            Object_Labels.WriteXml(writer, "Object_Labels");
            IO_Labels.WriteXml(writer, "IO_Labels");
            Net_Labels.WriteXml(writer, "Net_Labels");
            writer.WriteEndElement();
        }

        /// <summary>
        /// True if Any color label objects contain data
        /// </summary>
        public bool HasData
        {
            get
            {
                // Only the three stored collections count; the constructor always fills Diagnostic
                // and TestCoverage labels, so a new instance still reports false.
                return Object_Labels.Count > 0 || IO_Labels.Count > 0 || Net_Labels.Count > 0;
            }
        }

        /// <summary>
        /// For a given hierarchy, adds the colors used by its symbols and nets
        /// </summary>
        /// <param name="hierData"></param>
        /// <param name="parent"></param>
        public void AddColorLabels(HierData hierData, FunctionalObject? parent)
        {
            // A null parent returns before any color is gathered or any handler is attached.
            if (parent is null) return;
            int i;
            Types.Appearance.ObjectSymbol? symbol;
            Types.ObjectAppearance objectAppearance;

            List<Types.ObjectAppearance> appearances = hierData.Appearances;
            SKColor color;
            // The flag comes from the parent, not from each appearance, so every label gathered in
            // one call gets the same value.
            bool isObject = parent is ItemObject;

            //Find unique colors added
            for (i = 0; i < appearances.Count; i++)
            {
                objectAppearance = appearances[i];
                symbol = objectAppearance.Symbol;
                if (symbol is not null)
                {
                    color = symbol.Color;
                    // IO versus Object is decided by each appearance's own ParentObject,
                    // independent of the parent argument.
                    if (objectAppearance.ParentObject is IoObject)
                    {
                        IO_Labels.AddMissingColorLabel(hierData.ParentID, color, false, isObject);
                    }
                    else
                    {
                        Object_Labels.AddMissingColorLabel(hierData.ParentID, color, false, isObject);                        
                    }
                }
            }

            //Wires
            List<Design.nets.NetAppearance> netAppearances = hierData.NetAppearances;
            for (i = 0; i < netAppearances.Count; i++)
            {
                nets.NetAppearance netApp = netAppearances[i];
                // Only a segment width above 1 passes true; a width of 1 or less passes false.
                Net_Labels.AddMissingColorLabel(hierData.ParentID, netApp.Color, (netApp.SegmentWidth > 1), isObject, true);
            }

            //For now just attaching the label objects (not subscribed in XAML like the others)
            foreach(ColorLabel cl in Diagnostic_Labels)
                cl.StatusVisibilityChanged += Label_StatusVisibilityChanged;

            // Every label in all five collections is hooked to the same handler, so a toggle
            // anywhere raises StatusChanged.
            foreach (ColorLabel cl in TestCoverage_Labels)
                cl.StatusVisibilityChanged += Label_StatusVisibilityChanged;            

            //Pass the even along to the ColorLabels
            foreach (ColorLabel cl in IO_Labels) //Do these first here. Typically most important for activation turn-on/off hint
                cl.StatusVisibilityChanged += Label_StatusVisibilityChanged;

            foreach (ColorLabel cl in Object_Labels)
                cl.StatusVisibilityChanged += Label_StatusVisibilityChanged;

            foreach (ColorLabel cl in Net_Labels)
                cl.StatusVisibilityChanged += Label_StatusVisibilityChanged;
            
        }

        /// <summary>
        /// The event is raised with this ColorLabels as sender, so listeners do not receive the
        /// label that changed.
        /// </summary>
        private void Label_StatusVisibilityChanged(object? sender, EventArgs e)
        {
            StatusChanged?.Invoke(this, e);
        }
    }
}
