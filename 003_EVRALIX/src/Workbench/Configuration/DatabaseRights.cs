/*
 * Numbers the database permissions a user can hold. Each right carries attributes giving its
 * display text, its default for ordinary users and for administrators, and which workbench
 * versions it applies to.
 */
using System;

using EVRALIX.Enums;

namespace EVRALIX.Workbench.Configuration
{
	/// <summary>
	/// Backed by UInt16, with values starting at 6000. Number 6010 is unassigned, so the values are
	/// not contiguous.
	/// </summary>
	public enum DatabaseRights : UInt16
	{
		[DisplayValue("Allow user to edit session transactions.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		EditSessionTransactions = 6000,

		[DisplayValue("Allow user to delete session transactions.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		DeleteSessionTransaction = 6001,

		[DisplayValue("Allow user to view tracking reports.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		ViewTrackingReports = 6002,

		[DisplayValue("Allow user to edit ticket transaction types.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		EditTicketTransactions = 6003,

		[DisplayValue("Allow user to delete ticket transactions.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		DeleteTicketTransactions = 6004,

		[DisplayValue("Allow user to reopen closed tickets.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		ReopenTicket = 6005,

		[DisplayValue("Allow user to cancel tickets.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		CancelTicket = 6006,

		[DisplayValue("Allow user to delete tickets.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		DeleteTicket = 6007,

		[DisplayValue("Allow user to edit remediations.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		EditRemediations = 6008,

		[DisplayValue("Allow user to delete remediations.")]
		[DefaultBooleanValue(true)]
		[DefaultAdminValue(true)]
		[IsWorkbench5(true)]
		[IsWorkbench4(true)]
		DeleteRemediations = 6009,

      /// <summary>
      /// This member is 6011, not 6010, because the sequence skips a number here.
      /// </summary>
      [DisplayValue("Allow user to add custom fault remediations.")]
      [DefaultBooleanValue(true)]
      [DefaultAdminValue(true)]
      [IsWorkbench5(true)]
      [IsWorkbench4(true)]
      AddCustomFaultRemediations = 6011,

      [DisplayValue("Allow user to add custom fault resolutions.")]
      [DefaultBooleanValue(true)]
      [DefaultAdminValue(true)]
      [IsWorkbench5(true)]
      [IsWorkbench4(true)]
      AddCustomFaultResolutions = 6012,

      /// <summary>
      /// This is the only right whose default for ordinary users is false. Every right shown
      /// defaults to true for administrators and is marked true for both workbench versions.
      /// </summary>
      [DisplayValue("Allow user to administer user accounts.")]
      [DefaultBooleanValue(false)]
      [DefaultAdminValue(true)]
      [IsWorkbench5(true)]
      [IsWorkbench4(true)]
      AdministerUsers = 6013
   }
}
