/*
 * Int enum of set operations for combining subsets; values are implicit, so Add is 0, Subtract 1
 * and Intersection 2.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Enums;
namespace EVRALIX.Project.Subsets
{
    public enum SubsetOperator : int
    {
        [StringValue("Add")]
        [DisplayValue("Add")]
        Add,
        [StringValue("Subtract")]
        [DisplayValue("Subtract")]
        Subtract,
        [StringValue("Intersection")]
        [DisplayValue("Intersection")]
        Intersection,
    }
}
