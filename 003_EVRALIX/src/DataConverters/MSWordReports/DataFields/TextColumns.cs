using Avalonia.Media;

using System.Collections.Generic;
using EVRALIX.DataConverters.MSWordReports.DataFields;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
	/// <summary>
	/// Defines a single Text Column.
	/// </summary>
	public class TextColumn
	{
		/// <summary>
		/// Width, spacing and line flag for one column.
		/// </summary>
		public float Width { get; set; }

		public float Space { get; set; }

		public bool LineBetween { get; set; }

		public TextColumn()
        {

        }
	}

	/// <summary>
	/// Defines a collection of text columns.
	/// </summary>
	public class TextColumns
	{
		/// <summary>
		/// Page-level column settings; ColumnCount always follows the Columns list rather than
		/// being stored.
		/// </summary>
		public bool EvenlySpaced { get; set; }

		public bool LineBetween { get; set; }

		public float Width { get; set; }

		public float Spacing { get; set; }

		public FlowDirection FlowDirection { get; set; }

		public int ColumnCount
        {
			get { return Columns.Count; }
        }

		public List<TextColumn> Columns { get; set; } = new List<TextColumn>();

		public TextColumns()
        {

        }

		/// <summary>
		/// Inserts a text column definition at the end of the list of columns.
		/// </summary>
		public void AddColumn(float width, float space, bool lineBetween)
		{
			TextColumn column = new TextColumn();
			column.Width = width;
			column.Space = space;
			column.LineBetween = lineBetween;
			Columns.Add(column);
		}
	}
}
