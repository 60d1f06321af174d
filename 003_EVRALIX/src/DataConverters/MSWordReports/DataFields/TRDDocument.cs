using System.Collections.Generic;

using EVRALIX.DataConverters.MSWordReports.Enums;
using DocumentFormat.OpenXml.Wordprocessing;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using System.Net.Http.Headers;
using Avalonia.Media;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    /// <summary>
    /// Defines a Main document script.
    /// </summary>
    public class TRDDocument : DataFieldRange
    {
        /// <summary>
        /// Root of a main-document script, holding its ranges, sections, footnotes and page setup.
        /// </summary>
        public string FilePath { set; get; } = string.Empty;

        public List<Footnote> Footnotes { get; } = new List<Footnote>();

		/// <summary>
		/// Data Field Ranges
		/// </summary>
		public List<DataFieldRange> Ranges { get; } = new List<DataFieldRange>();

        /// <summary>
        /// Each Section carries its own page setup, headers and footers, separate from the document
        /// PageSetup.
        /// </summary>
        public List<Section> Sections { get; } = new List<Section>();

		/// <summary>
		/// Gets or sets the <see cref="PageSetup"/> object.
		/// </summary>
		public PageSetup PageSetup { get; set; } = new PageSetup();

        public TRDDocument() : base()
        { }
    }
}
