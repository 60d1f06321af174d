using System;
using System.Linq;
using System.Reflection;
using EVRALIX.Enums;

namespace EVRALIX.Project.Design
{
    /// <summary>
    /// Class where the item to aspect relationship is stored as a class that can be added to a sorted list
    /// </summary>
    public class AspectReference
    {
        //--------------------------------
        #region Public enumerated type
        //--------------------------------
        /// <summary>
        /// indicates the type of reference
        /// </summary>
        public enum AspectReferenceType { ItemReference, Function, FailureMode};
        #endregion Public enumerated type

        //---------------------------
        #region Public Properties
        //---------------------------
        /// <summary>
        /// determines the relationship type of the aspect reference - either an Item Reference, or a Function or FailureMode
        /// </summary>
        public AspectReferenceType ReferenceType
        {
            // ItemObject wins when set; otherwise a Function failure is a Function reference, and
            // anything else is a failure mode, including a null Failure.
            get
            {
                if (ItemObject != null) return AspectReferenceType.ItemReference;
                if (Failure is Function) return AspectReferenceType.Function;
                return  AspectReferenceType.FailureMode;
            }
        }
        /// <summary>
        /// If used, the Aspect
        /// reference refers to a project Item
        /// </summary>
        public ItemAspect Aspect { get; private set; }
        /// <summary>
        /// If used, the Aspect reference refers to a project Item
        /// </summary>
        public IItemObject ItemObject { get; private set; }
        /// <summary>
        /// If used, the Aspect reference refers to a failure mode, which can be a Project Top Level Event
        /// or a Function Failure
        /// </summary>
        public FailureItem Failure { get; private set; }
        //--------------------------------
        #endregion Public Properties
        //--------------------------------
 
        #region Constructors
        //---------------------------
        /// <summary>
        /// Constructor for project Item reference
        /// </summary>
        /// <param name="aspect">The Aspect</param>
        /// <param name="itemObject">The Item Object</param>
        public AspectReference(ItemAspect aspect, IItemObject itemObject) 
        {
            // An item reference never carries a failure, so ReferenceType reports ItemReference
            // whenever itemObject is not null.
            Aspect = aspect;
            ItemObject = itemObject;
            Failure = null;
        }
        /// <summary>
        /// Constructor for Failure Mode Reference
        /// </summary>
        /// <param name="aspect">The Aspect</param>
        /// <param name="failure">the failure mode being modified</param>
        public AspectReference(ItemAspect aspect, FailureItem failure)
        {
            // Clearing ItemObject makes ReferenceType depend only on the failure's runtime type.
            this.Aspect = aspect;
            this.ItemObject = null;
            this.Failure = failure;
        }
        //-------------------------------
        #endregion Public Constructors
        //-------------------------------
    }
    // Extesion method used to get the string value from an enum
    //-------------------------------------------------------------------------------
    #region ClassificationDefinedByExtensions class

    public static class ClassificationDefinedByExtensions
    {

        // This extension method is broken out so you can use a similar pattern with 
        // other enums

        /// <summary>
        /// Gets the string value.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static string ToXmlString(this ClassificationDefinedBy val)
        {
            // Returns an empty string when the value matches no named field, such as a numeric
            // value cast to the enum.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            StringValueAttribute[] attributes = (StringValueAttribute[])fi.GetCustomAttributes(
                typeof(StringValueAttribute), false);
            // A member without the attribute yields an empty string rather than throwing; only the
            // first attribute is used.
            if (attributes.Length == 0) return "";
            return attributes[0].StringValue;
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <param name="val">The val.</param>
        /// <returns></returns>
        public static string ToDisplayString(this ClassificationDefinedBy val)
        {
            // Same lookup as ToXmlString, but it reads the display attribute, so the XML and
            // display text can differ for the same member.
            FieldInfo fi = val.GetType().GetField(val.ToString());
            if (fi == null) return string.Empty;
            DisplayValueAttribute[] attributes = (DisplayValueAttribute[])fi.GetCustomAttributes(
                typeof(DisplayValueAttribute), false);
            // Returns empty when the member has no DisplayValue attribute, so callers must handle
            // a blank label.
            if (attributes.Length == 0) return "";
            return attributes[0].DisplayValue;
        }
    }
    #endregion ClassificationDefinedByExtensions class
}
