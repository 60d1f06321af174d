/*
 * Defines two enumerations for the commenting code, one of entity kinds and one of identifier
 * kinds. Members carry attributes from EVRALIX.Enums that pair each value with text, so callers
 * read labels and stored strings from those attributes instead of from member names.
 */
using System.Collections.Generic;

namespace DesignViewer.Commenting
{
   /// <summary>
   /// Members have no explicit values, so they number from zero in declaration order: Unknown is 0,
   /// Design 1, Symbol 27. Inserting or reordering members shifts every later number wherever the
   /// numeric value is stored or compared.
   /// </summary>
   public enum eXpressCommentEntityType
   {
      /// <summary>
      /// Unknown is the only member whose string value differs from its name; both texts read
      /// "Unspecified".
      /// </summary>
      [EVRALIX.Enums.DisplayValue("Unspecified")]
      [EVRALIX.Enums.StringValue("Unspecified")]
      Unknown,

      [EVRALIX.Enums.DisplayValue("Design")]
      [EVRALIX.Enums.StringValue("Design")]
      Design,

      [EVRALIX.Enums.DisplayValue("Instance")]
      [EVRALIX.Enums.StringValue("Instance")]
      Instance,

      [EVRALIX.Enums.DisplayValue("Component")]
      [EVRALIX.Enums.StringValue("Component")]
      Component,

      [EVRALIX.Enums.DisplayValue("Port")]
      [EVRALIX.Enums.StringValue("Port")]
      Port,

      [EVRALIX.Enums.DisplayValue("Net")]
      [EVRALIX.Enums.StringValue("Net")]
      Net,

      [EVRALIX.Enums.DisplayValue("Function")]
      [EVRALIX.Enums.StringValue("Function")]
      Function,

      /// <summary>
      /// For multiword members the display value has spaces while the string value repeats the
      /// member name, e.g. "I/O Flag" against "IOFlag".
      /// </summary>
      [EVRALIX.Enums.DisplayValue("Input Filter")]
      [EVRALIX.Enums.StringValue("InputFilter")]
      InputFilter,

      [EVRALIX.Enums.DisplayValue("Object State")]
      [EVRALIX.Enums.StringValue("ObjectState")]
      ObjectState,

      [EVRALIX.Enums.DisplayValue("Design State")]
      [EVRALIX.Enums.StringValue("DesignState")]
      DesignState,

      [EVRALIX.Enums.DisplayValue("Failure Mode")]
      [EVRALIX.Enums.StringValue("FailureMode")]
      FailureMode,

      [EVRALIX.Enums.DisplayValue("Failure Effect")]
      [EVRALIX.Enums.StringValue("FailureEffect")]
      FailureEffect,

      [EVRALIX.Enums.DisplayValue("I/O Flag")]
      [EVRALIX.Enums.StringValue("IOFlag")]
      IOFlag,

      [EVRALIX.Enums.DisplayValue("Annotation")]
      [EVRALIX.Enums.StringValue("Annotation")]
      Annotation,

      [EVRALIX.Enums.DisplayValue("Test Set")]
      [EVRALIX.Enums.StringValue("TestSet")]
      TestSet,

      [EVRALIX.Enums.DisplayValue("Virtual Test Set")]
      [EVRALIX.Enums.StringValue("VirtualTestSet")]
      VirtualTestSet,

      [EVRALIX.Enums.DisplayValue("Test Program")]
      [EVRALIX.Enums.StringValue("TestProgram")]
      TestProgram,

      [EVRALIX.Enums.DisplayValue("Test")]
      [EVRALIX.Enums.StringValue("Test")]
      Test,

      [EVRALIX.Enums.DisplayValue("Prognosis")]
      [EVRALIX.Enums.StringValue("Prognosis")]
      Prognosis,

      [EVRALIX.Enums.DisplayValue("Class")]
      [EVRALIX.Enums.StringValue("Class")]
      Class,

      [EVRALIX.Enums.DisplayValue("Subset")]
      [EVRALIX.Enums.StringValue("Subset")]
      Subset,

      [EVRALIX.Enums.DisplayValue("Duty Cycle List")]
      [EVRALIX.Enums.StringValue("DutyCycleList")]
      DutyCycleList,

      [EVRALIX.Enums.DisplayValue("Operating Mode")]
      [EVRALIX.Enums.StringValue("OperatingMode")]
      OperatingMode,

      [EVRALIX.Enums.DisplayValue("Signal Definition")]
      [EVRALIX.Enums.StringValue("SignalDefinition")]
      SignalDefinition,

      [EVRALIX.Enums.DisplayValue("Fault Template")]
      [EVRALIX.Enums.StringValue("FaultTemplate")]
      FaultTemplate,

      [EVRALIX.Enums.DisplayValue("Maintenance Plan")]
      [EVRALIX.Enums.StringValue("MaintenancePlan")]
      MaintenancePlan,

      [EVRALIX.Enums.DisplayValue("Attribute Definition")]
      [EVRALIX.Enums.StringValue("AttributeDefinition")]
      AttributeDefinition,

      [EVRALIX.Enums.DisplayValue("Symbol")]
      [EVRALIX.Enums.StringValue("Symbol")]
      Symbol,
   };

   /// <summary>
   /// Here values are set explicitly from 0x00 to 0x03, so reordering keeps the numbers, and
   /// members carry only a string value.
   /// </summary>
   public enum eXpressIDType
   {
      [EVRALIX.Enums.StringValue("Unspecified")]
      Unknown = 0x00,

      [EVRALIX.Enums.StringValue("eXpressID")]
      eXpressID = 0x01,

      /// <summary>
      /// These string values are lowercase and "element_id" has an underscore, so string matching
      /// must use them rather than the member names.
      /// </summary>
      [EVRALIX.Enums.StringValue("name")]
      Name = 0x02,

      [EVRALIX.Enums.StringValue("element_id")]
      ElementID = 0x03,
   };
}
