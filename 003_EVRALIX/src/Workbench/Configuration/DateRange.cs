/*
 * Lists preset date ranges for filtering, each with display text.
 */
using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
   /// <summary>
   /// No explicit values are given, so AllDates is 0 and Last365Days is 12; AllDates is also the
   /// default, and inserting a member renumbers every later one.
   /// </summary>
   public enum DateRange
   {
      [DisplayValue("All Dates")]
      AllDates,

      [DisplayValue("Today")]
      Today,

      [DisplayValue("Yesterday")]
      Yesterday,

      [DisplayValue("This Week")]
      ThisWeek,

      [DisplayValue("Last Week")]
      LastWeek,

      [DisplayValue("Last 7 Days")]
      Last7Days,

      [DisplayValue("This Month")]
      ThisMonth,

      [DisplayValue("Last Month")]
      LastMonth,

      [DisplayValue("Last 30 Days")]
      Last30Days,

      [DisplayValue("Last 90 Days")]
      Last90Days,

      [DisplayValue("This Year")]
      ThisYear,

      [DisplayValue("Last Year")]
      LastYear,

      [DisplayValue("Last 365 Days")]
      Last365Days
   }
}
