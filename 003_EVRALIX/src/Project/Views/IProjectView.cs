/*
 * Declares the contract for a named project view, plus the enums and event delegates that go with
 * it. A view reports its kind through ViewType and can produce a copy of itself through
 * MakeViewCopy. Nearly every enum member carries a StringValue attribute giving its text name.
 * PanelType and ViewDisplayType also carry separate DisplayValue or Description text.
 * DiagnosticOpenMode, DockLocation, PanelType, ProjectViewClassification and ProjectViewType are
 * byte-backed with explicit values, so their numbers stay fixed if members are reordered.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Enums;

namespace EVRALIX.Project.Views
{
   /// <summary>
   /// ViewType is read-only, so an implementer fixes its kind; Name can be both read and
   /// reassigned.
   /// </summary>
   public interface IProjectView
   {
      ProjectViewType ViewType { get; }
      string Name { get; set; }

      /// <summary>
      /// Returns the copy as the interface type, so callers must cast to reach members specific to
      /// the implementation.
      /// </summary>
      IProjectView MakeViewCopy();
   }

   /// <summary>
   /// Each mode owns one bit, so modes combine with bitwise OR; for example, Interactive | Monitor
   /// is 0x02 | 0x04 = 0x06.
   /// </summary>
   [Flags]
   public enum DiagnosticOpenMode : byte
   {
      [StringValue("None")]
      None = 0x00,
      [StringValue("GuidedTroubleshooting")]
      GuidedTroubleshooting = 0x01,
      [StringValue("Interactive")]
      Interactive = 0x02,
      [StringValue("Monitor")]
      Monitor = 0x04,
      [StringValue("Automated")]
      Automated = 0x08,

      /// <summary>
      /// 0x0f is 0x01 | 0x02 | 0x04 | 0x08, so All equals all four modes set; a new mode would need
      /// its bit added here too.
      /// </summary>
      [StringValue("All")]
      All = 0x0f
   }

   /// <summary>
   /// The values run 0x00 to 0x0b without gaps, and this is not a flags enum, so locations are
   /// exclusive and must not be OR-ed together.
   /// </summary>
   public enum DockLocation : byte
   {
      [StringValue("Document")] Document = 0x00,
      [StringValue("Top")] Top = 0x01,
      [StringValue("Left")] Left = 0x02,
      [StringValue("Bottom")] Bottom = 0x03,
      [StringValue("Right")] Right = 0x04,
      [StringValue("TopLeft")] TopLeft = 0x05,
      [StringValue("MiddleLeft")] MiddleLeft = 0x06,
      [StringValue("BottomLeft")] BottomLeft = 0x07,
      [StringValue("TopRight")] TopRight = 0x08,
      [StringValue("MiddleRight")] MiddleRight = 0x09,
      [StringValue("BottomRight")] BottomRight = 0x0a,
      [StringValue("Float")] Float = 0x0b
   }

   /// <summary>
   /// The StringValue text follows the member name, while DisplayValue holds the text shown to
   /// users.
   /// </summary>
   public enum PanelType : byte
   {
      [StringValue("Unspecified"), DisplayValue("Unspecified")] Unspecified = 0x00,
      [StringValue("DesignView"), DisplayValue("Design View")] DesignView = 0x01,
      [StringValue("ImageView"), DisplayValue("Image View")] ImageView = 0x02,
      [StringValue("GuidedTroubleShooting"), DisplayValue("Guided TroubleShooting")] GuidedTroubleShooting = 0x03,
      [StringValue("IsolationSequence"), DisplayValue("Isolation Sequence")] IsolationSequence = 0x04,
      [StringValue("SuspectList"), DisplayValue("Suspect List")] SuspectList = 0x05,
      [StringValue("TestProcedure"), DisplayValue("Test Procedure")] TestProcedure = 0x06,
      [StringValue("ObjectProperties"), DisplayValue("Object Properties")] ObjectProperties = 0x07,
      /// <summary>
      /// Here the StringValue and DisplayValue texts differ ("TestList" against "Test Results
      /// Checklist"), so neither text can stand in for the other; AvailableDocuments below differs
      /// the same way.
      /// </summary>
      [StringValue("TestList"), DisplayValue("Test Results Checklist")] TestList = 0x08,
      [StringValue("AvailableDocuments"), DisplayValue("Reference Documents")] AvailableDocuments = 0x09,
      [StringValue("DiagnosticFlowDiagram"), DisplayValue("Diagnostic Flow Diagram")] DiagnosticFlowDiagram = 0x0a,
      [StringValue("InfoPanel"), DisplayValue("Info Panel")] InfoPanel = 0x0b,
      [StringValue("TestResults"), DisplayValue("Test Results")] TestResults = 0x0c,
      [StringValue("FaultCodes"), DisplayValue("Fault Codes")] FaultCodes = 0x0d,
      [StringValue("MonitorController"), DisplayValue("Monitor Controller")] MonitorController = 0x0e,
      [StringValue("SuspectedConnections"), DisplayValue("Suspected Connections")] SuspectedConnections = 0x0f,
      [StringValue("ResolutionHistory"), DisplayValue("Resolution History")] ResolutionHistory = 0x10,
      [StringValue("TroubleshootingTicket"), DisplayValue("Troubleshooting Ticket")] TroubleshootingTicket = 0x11,
      [StringValue("ActionLog"), DisplayValue("Action Log")] ActionLog = 0x12,

      // NEVER CHANGE THE NUMBERS ABOVE - NEW TYPES ADDED AT THE END ONLY!
   }

   /// <summary>
   /// Handler signature for events that report a change to view details.
   /// </summary>
   public delegate void ViewDetailsChangedEventHandler(object sender, ViewDetailsChangedEventArgs e);
   /// <summary>
   /// No explicit values are given, so Design is 0 through Object at 3 by declaration order;
   /// inserting a member renumbers every member after it.
   /// </summary>
   public enum ViewDetailsType
   {
      [StringValue("DesignView")] Design,
      [StringValue("ProjectView")] ProjectView,
      [StringValue("RelatedProjectView")] RelatedProjectView,
      [StringValue("ObjectView")] Object
   }

   public enum ProjectViewClassification : byte
   {
      [StringValue("Unspecified")] Unspecified = 0x00,
      [StringValue("Drawing")] Drawing = 0x01,
      [StringValue("Photo")] Photo = 0x02,
      [StringValue("Schematic")] Schematic = 0x03,
      [StringValue("Documentation")] Documentation = 0x04
   }

   /// <summary>
   /// Unlike the other members, html uses lower case in both the member name and its StringValue.
   /// </summary>
   public enum ProjectViewType : byte
   {
      [StringValue("Unspecified")] Unspecified = 0x00,
      [StringValue("Design")] Design = 0x01,
      [StringValue("Image")] Image = 0x02,
      [StringValue("PDF")] PDF = 0x03,
      [StringValue("html")] html = 0x04
   }

   /// <summary>
   /// Values are explicit, so the default value of a ViewDisplayType field is Visible (0), not
   /// Default (1).
   /// </summary>
   public enum ViewDisplayType
   {
      [StringValue("Visible"), Description("Visible")] Visible = 0,
      [StringValue("Default"), Description("Default")] Default = 1,
      [StringValue("Hidden"), Description("Hidden")] Hidden = 2,
      [StringValue("WithSuspects"), Description("With Suspects")] WithSuspects = 3
   }

   /// <summary>
   /// These two delegates have the same signature but are distinct types, so an instance of one
   /// cannot be assigned to a variable of the other, although one method can be bound to either.
   /// </summary>
   public delegate void SelectableObjectChangedHandler(object sender, ObjectSelectionArgs e);
   public delegate void SelectedObjectChangedHandler(object sender, ObjectSelectionArgs e);
}
