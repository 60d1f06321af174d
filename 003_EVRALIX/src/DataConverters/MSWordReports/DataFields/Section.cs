namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
	/// <summary>
	/// Defines a collection of page setup, headers and footers.
	/// </summary>
	public class Section
	{
		/// <summary>
		/// Gets or sets the Page Setup root element.
		/// </summary>
		public PageSetup PageSetup { get; set; } = new PageSetup();

		/// <summary>
		/// Gets or sets the Headers root element.
		/// </summary>
		public HeadersFooters Headers { get; set; } = new HeadersFooters();

		/// <summary>
		/// Gets or sets the Footers root element.
		/// </summary>
		public HeadersFooters Footers { get; set; } = new HeadersFooters();

		/// <summary>
		/// Default class constructor.
		/// </summary>
		public Section()
		{

		}
	}
}
