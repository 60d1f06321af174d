/*
 * Int enum of the kinds of object a script can belong to, with explicit values 0 to 6. Each member
 * has a StringValue key equal to its name and a DisplayValue label, which mostly just adds spaces.
 */
using System;

using CommunityToolkit.Mvvm.ComponentModel;

using EVRALIX.Common;
using EVRALIX.Project;
using EVRALIX.Enums;

namespace EVRALIX.Project.Scripting
{
    public enum ScriptObjectType : int
    {
        [StringValue("DiagnosticProcedure")]
        [DisplayValue("Diagnostic Procedure")]
        DiagnosticProcedure = 0,
        [StringValue("IndependentProcedure")]
        [DisplayValue("Independent Procedure")]
        IndependentProcedure = 1,
        [StringValue("DiagnosticStep")]
        [DisplayValue("Diagnostic Step")]
        DiagnosticStep = 2,
        /// <summary>
        /// The label is shorter than the key here: EquivalentFaultGroup is shown as Fault Group.
        /// </summary>
        [StringValue("EquivalentFaultGroup")]
        [DisplayValue("Fault Group")]
        EquivalentFaultGroup = 3,
        [StringValue("Test")]
        [DisplayValue("Test")]
        Test = 4,

        [StringValue("Item")]
        [DisplayValue("Item")]
        Item = 5,
        [StringValue("Object")]
        [DisplayValue("Object")]
        Object = 6,
    }
}
