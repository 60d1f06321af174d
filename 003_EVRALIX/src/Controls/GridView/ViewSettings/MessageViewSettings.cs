/*
 * Defines the grid columns offered for popup message objects and moves values between those
 * columns, the grid rows and the Message objects behind them. A static constructor builds four
 * fixed groups of column definitions (general details, caption, body and icon), and every instance
 * shares them. FillViewControlTree shows the groups as tree nodes, and TreeControlAfterCheck adds
 * a checked column to SelectedColumns or removes an unchecked one. InitializeGrid puts a fixed
 * name column first and then calls BuildGridColumns. FillGrid builds one row per message that
 * passes RowIsNotFiltered, and UpdateObject and UpdateCell write an edited value back to the
 * message or to the row, matching on column name strings throughout.
 */
using System;
using System.Collections.Generic;

using EVRALIX.Utility;
using EVRALIX.Draw;
using EVRALIX.Workbench;
using EVRALIX.Workbench.PopupMessages;
using EVRALIX.AvaloniaTreeNodes;
using EVRALIX.Collections.SelectedObjects;

using Avalonia.Media;
using Avalonia.Media.Fonts;
using Avalonia.Data;
using Avalonia.Controls;

using SkiaSharp;

using Colors = EVRALIX.Draw.Colors;


namespace EVRALIX.Controls.GridView.ViewSettings
	{

	/// <summary>
	/// Grid view settings for the Messages contents type. Its behaviour depends on the ColumnName
	/// strings set in the static constructor, because FillGrid, RowIsNotFiltered, UpdateObject and
	/// UpdateCell each match on those same literals. Renaming a column therefore means changing
	/// every one of those places.
	/// </summary>
	public class MessageViewSettings : AbstractViewSettings
		{

		/// <summary>
		/// Column definitions for the message-wide settings: display style, fit width and overall
		/// width. The four arrays are static readonly, so a single set of GridContextItem objects
		/// is shared by every instance.
		/// </summary>
		static readonly GridContextItem[] _messageDetails;
		/// <summary>
		/// Caption columns. The order matters, because the static constructor later changes
		/// elements 2 and 3 by index.
		/// </summary>
		static readonly GridContextItem[] _messageCaptionDetails;
		/// <summary>
		/// Body text columns, which mirror the caption group but use the Message* properties.
		/// </summary>
		static readonly GridContextItem[] _messageBodyDetails;
		/// <summary>
		/// Icon columns: the icon choice, a file name and a size.
		/// </summary>
		static readonly GridContextItem[] _messageIcon;

		/// <summary>
		/// Tells the grid framework that these settings handle message objects.
		/// </summary>
		public override GridContentsType ContentsType
			{
			get
				{
				return GridContentsType.Messages;
				}
			}

		/// <summary>
		/// Returns the shared array itself and not a copy, so a change made through it is seen by
		/// every instance.
		/// </summary>
		public static GridContextItem[] MessageDetails
			{
			get
				{
				return _messageDetails;
				}
			}

		public static GridContextItem[] MessageCaptionDetails
			{
			get
				{
				return _messageCaptionDetails;
				}
			}

		public static GridContextItem[] MessageBodyDetails
			{
			get
				{
				return _messageBodyDetails;
				}
			}

		public static GridContextItem[] MessageIcon
			{
			get
				{
				return _messageIcon;
				}
			}



		/// <summary>
		/// Runs once, before the class is first used, and fills all four column groups. Each
		/// GridContextItem set up here lives for the whole process.
		/// </summary>
		static MessageViewSettings()
			{
			// One highlight colour reused as DefaultColor for every choice column, which keeps
			// those columns looking alike.
			SKColor choiceColor = Colors.CornflowerBlue.ToSKColor();

			// The Enum columns carry ComboBoxItems that pair display text with the value stored on
			// the message. The Boolean column also colours each choice, Aqua for True and
			// DarkOliveGreen for False.
			_messageDetails = new GridContextItem[]
				{
					new GridContextItem
				{
				// Its choices map to the MessageDisplayStyle values that UpdateObject and
				// UpdateCell accept as typed values.
				ColumnName = "Display Style",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = choiceColor,
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem{Text = "Caption and Text", Value = MessageDisplayStyle.CaptionAndText},
					new ComboBoxGridItem{Text = "Caption Only",     Value = MessageDisplayStyle.CaptionOnly},
					new ComboBoxGridItem{Text = "Text Only",        Value = MessageDisplayStyle.TextOnly}
					},
				ValueType = typeof(TextJustification)
				},

					new GridContextItem
				{
				ColumnName = "Fit Width",
				DataType = GridDataType.Boolean,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = Colors.Aqua.ToSKColor(),
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem { Text = "True",  Value = true, BackgroundColor = Colors.Aqua.ToSKColor() },
					new ComboBoxGridItem { Text = "False", Value = false, BackgroundColor = Colors.DarkOliveGreen.ToSKColor() }
					},
				ValueType = typeof(bool)
				},

					new GridContextItem
				{
				ColumnName = "Overall Width",
				DataType = GridDataType.Integer,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				}

				};



			// The two font name columns here are Enum columns with no ComboBoxItems. FillGrid
			// fills their choices from the system fonts each time it runs.
			_messageCaptionDetails = new GridContextItem[]
					{
					new GridContextItem
				{
				// A free-text column. UpdateObject writes any string value straight to
				// CaptionText.
				ColumnName = "Caption Text",
				DataType = GridDataType.String,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Caption Justification",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = choiceColor,
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem { Text = "Left",   Value = TextJustification.Left },
					new ComboBoxGridItem { Text = "Center", Value = TextJustification.Center },
					new ComboBoxGridItem { Text = "Right",  Value = TextJustification.Right },
					new ComboBoxGridItem { Text = "Full",   Value = TextJustification.Full }
					},
				ValueType = typeof(TextJustification)
				},

					new GridContextItem
				{
				ColumnName = "Caption Text Color",
				DataType = GridDataType.Color,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Caption Background Color",
				DataType = GridDataType.Color,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Caption Font Name",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Caption Font Size",
				DataType = GridDataType.Double,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				}
					};

			// Elements 2 and 3 are Caption Text Color and Caption Background Color, so this caps
			// those two columns at 100 when their width is set automatically. Reordering the array
			// above would move the cap onto other columns.
			_messageCaptionDetails[2].MaximumAutoColumnWidth = 100;
			_messageCaptionDetails[3].MaximumAutoColumnWidth = 100;


			// In this group the width caps are set inside each initializer, and Message Text is
			// allowed up to 400.
			_messageBodyDetails = new GridContextItem[]
					{
					new GridContextItem
				{
				ColumnName = "Message Text",
				DataType = GridDataType.String,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				MaximumAutoColumnWidth = 400
				},

					new GridContextItem
				{
				ColumnName = "Message Justification",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = choiceColor,
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem { Text = "Left",   Value = TextJustification.Left },
					new ComboBoxGridItem { Text = "Center", Value = TextJustification.Center },
					new ComboBoxGridItem { Text = "Right",  Value = TextJustification.Right },
					new ComboBoxGridItem { Text = "Full",   Value = TextJustification.Full }
					},
				ValueType = typeof(TextJustification),
				MaximumAutoColumnWidth = 100
				},

					new GridContextItem
				{
				ColumnName = "Message Text Color",
				DataType = GridDataType.Color,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				MaximumAutoColumnWidth = 100
				},

					new GridContextItem
				{
				ColumnName = "Message Background Color",
				DataType = GridDataType.Color,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				MaximumAutoColumnWidth = 100
				},

					new GridContextItem
				{
				ColumnName = "Message Font Name",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Message Font Size",
				DataType = GridDataType.Double,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				}
					};


			// The icon choice lists 21 values, including Custom. The Icon File column holds a path
			// as a plain string and the size column a fixed set of IconSize values.
			_messageIcon = new GridContextItem[]
					{
					new GridContextItem
				{
				// Each choice maps to a MessageIcon enum value. The full namespace is used because
				// the static property named MessageIcon on this class hides the enum's short name.
				ColumnName = "Icon",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = choiceColor,
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem { Text = "None",               Value = EVRALIX.Workbench.PopupMessages.MessageIcon.None },
					new ComboBoxGridItem { Text = "Cancel",             Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Cancel },
					new ComboBoxGridItem { Text = "Caution",            Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Caution },
					new ComboBoxGridItem { Text = "Check",              Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Check },
					new ComboBoxGridItem { Text = "Error",              Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Error },
					new ComboBoxGridItem { Text = "Important",          Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Important },
					new ComboBoxGridItem { Text = "Information",        Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Information },
					new ComboBoxGridItem { Text = "Biohazard",          Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Biohazard },
					new ComboBoxGridItem { Text = "Corrosion Hazard",   Value = EVRALIX.Workbench.PopupMessages.MessageIcon.CorrosionHazard },
					new ComboBoxGridItem { Text = "Crushing Hazard",    Value = EVRALIX.Workbench.PopupMessages.MessageIcon.CrushingHazard },
					new ComboBoxGridItem { Text = "Custom",             Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Custom },
					new ComboBoxGridItem { Text = "Electrical Danger",  Value = EVRALIX.Workbench.PopupMessages.MessageIcon.ElectricalDanger },
					new ComboBoxGridItem { Text = "Electrical Shock",   Value = EVRALIX.Workbench.PopupMessages.MessageIcon.ElectricalShock },
					new ComboBoxGridItem { Text = "Flammable",          Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Flammable },
					new ComboBoxGridItem { Text = "Gear",               Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Gear },
					new ComboBoxGridItem { Text = "Hot Surface",        Value = EVRALIX.Workbench.PopupMessages.MessageIcon.HotSurface },
					new ComboBoxGridItem { Text = "Ionizing Radiation", Value = EVRALIX.Workbench.PopupMessages.MessageIcon.IonizingRadiation },
					new ComboBoxGridItem { Text = "Irritant",           Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Irritant },
					new ComboBoxGridItem { Text = "Laser",              Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Laser },
					new ComboBoxGridItem { Text = "Repair",             Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Repair },
					new ComboBoxGridItem { Text = "Toxic",              Value = EVRALIX.Workbench.PopupMessages.MessageIcon.Toxic }
					},
				ValueType = typeof(IconSize)
				},

					new GridContextItem
				{
				ColumnName = "Icon File",
				DataType = GridDataType.String,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false
				},

					new GridContextItem
				{
				ColumnName = "Icon Size",
				DataType = GridDataType.Enum,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = choiceColor,
				ComboBoxItems = new List<ComboBoxGridItem>()
					{
					new ComboBoxGridItem { Text = "16x16",      Value = IconSize.Size16X16 },
					new ComboBoxGridItem { Text = "20x20",      Value = IconSize.Size20X20 },
					new ComboBoxGridItem { Text = "24x24",      Value = IconSize.Size24X24 },
					new ComboBoxGridItem { Text = "32x32", 	    Value = IconSize.Size32X32 },
					new ComboBoxGridItem { Text = "48x48", 	    Value = IconSize.Size48X48 },
					new ComboBoxGridItem { Text = "64x64", 	    Value = IconSize.Size64X64 },
					new ComboBoxGridItem { Text = "92x92", 	    Value = IconSize.Size92X92 },
					new ComboBoxGridItem { Text = "Image Size",	Value = IconSize.ImageSize }
					},
				ValueType = typeof(IconSize)
				}
					};
			}



		/// <summary>
		/// Holds no per-instance setup of its own. All column definitions come from the static
		/// constructor.
		/// </summary>
		public MessageViewSettings() 
			{
			}



		/// <summary>
		/// Adds one tree node per column group to rootList, in a fixed order. The call returns
		/// without adding anything when there is no diagnostic or the diagnostic has no design.
		/// </summary>
		public override void FillViewControlTree(List<GridViewTreeNode> rootList, WorkbenchDiagnostic diagnostic, SelectedObjectGridContextTypeCollection contentTypes)
			{
			if (diagnostic == null)
				return;

			if (diagnostic.Design == null)
				return;

			GridViewTreeNode node;

			// Each group name must equal a case label in TreeControlAfterCheck, or checking the
			// group would be treated as checking a single column.
			node = new GridViewTreeNode { Name = "Message Details" };
			rootList.Add(node);

			// Hands the group's column definitions to UpdateNode, which attaches them to the node.
			UpdateNode(node, _messageDetails);


			node = new GridViewTreeNode { Name = "Message Caption Details" };
			rootList.Add(node);

			UpdateNode(node, _messageCaptionDetails);


			node = new GridViewTreeNode { Name = "Message Body Details" };
			rootList.Add(node);

			UpdateNode(node, _messageBodyDetails);


			node = new GridViewTreeNode { Name = "Message Icon" };
			rootList.Add(node);

			UpdateNode(node, _messageIcon);
			}




		/// <summary>
		/// Called after a tree node's check state changes. A group node passes its column array to
		/// AddRemoveChildren. Any other node is a single column, which is added to SelectedColumns
		/// when checked and removed when unchecked.
		/// </summary>
		public override void TreeControlAfterCheck(GridViewTreeNode node, WorkbenchDiagnostic diagnostic)
			{
			if (diagnostic == null)
				return;

			if (diagnostic.Design == null)
				return;

			if (node != null)
				{
				GridContextItem item;
				// Matches on the node's display name, so it relies on the same four literals used
				// in FillViewControlTree.
				switch(node.Name)
					{
					case "Message Details":
						AddRemoveChildren(node, _messageDetails);
						break;

					case "Message Caption Details":
						AddRemoveChildren(node, _messageCaptionDetails);
						break;

					case "Message Body Details":
						AddRemoveChildren(node, _messageBodyDetails);
						break;

					case "Message Icon":
						AddRemoveChildren(node, _messageIcon);
						break;

					default:
						// A leaf node with no Item attached changes nothing.
						item = node.Item;
						if (item != null)
							{
							if (node.IsChecked)
								SelectedColumns.Add(item);

							else
								SelectedColumns.Remove(item);
							}
						break;
					}
				}
			}



		// NOTE: The name column MUST be added before the update on the grid is called!
		public override void InitializeGrid(DataGrid gridView)
			{
			// Definition for the leading name column. It is not part of any group, so it can't be
			// unchecked in the tree.
			var nameItem = new GridContextItem
				{
				ColumnName = "Message Name",
				DataType = GridDataType.String,
				ItemType = ContextItemType.ItemDetails,
				ReadOnly = false,
				DefaultColor = Colors.CornflowerBlue.ToSKColor(),
				MinimumColumnWidth = 200
				};

			// The column is bound two-way to the first entry of the row's Values, so an edit in
			// this cell flows back into the row.
			var nameColumn = new DataGridTextColumn
				{
				Header = "Object Abbreviation",
				IsReadOnly = false,
				MinWidth = 200,
				Tag = nameItem,
				Binding = new Binding("Values[0]") { Mode = BindingMode.TwoWay },
				};

			// Adding the name column first places it at index 0. FillGrid depends on that when it
			// reads selected column i from grid column i + 1.
			gridView.Columns.Add(nameColumn);

			BuildGridColumns(gridView);
			}




		/// <summary>
		/// Rebuilds the grid rows from the selected messages, keeping only messages that pass the
		/// current filter. Each row holds the message, its name and one value per selected column.
		/// The finished rows go to PostFillAndSelect.
		/// </summary>
		public override void FillGrid(DataGrid gridView, SelectedObjectCollection2 selectedObjects, WorkbenchDiagnostic diagnostic, string filter)
			{
			if (diagnostic == null)
				return;

			if (diagnostic?.Design == null)
				return;
		
			// PreFill fills these two values: the current selection index, which is restored
			// later, and the column the filter applies to.
			int selectedIndex;
			GridContextItem filterColumn;

			PreFill(gridView, out selectedIndex, out filterColumn);


			// With no messages the method returns after PreFill and does not call
			// PostFillAndSelect.
			SelectedMessageCollection list = selectedObjects.Messages;
			int iMessagesCount = list.Count;
			if (iMessagesCount <= 0)
				return;


			// The count is read once and reused, both for the font loop and for the column loop
			// inside each row.
			int iSelectedColumnsCount = SelectedColumns.Count;


			// Both lists are sized to the message count, which is the largest possible result when
			// no message is filtered out.
			List<object[]> rows = new List<object[]>(iMessagesCount);
			List<object>   rowObjects = new List<object>(iMessagesCount);
			// Font choices come from the platform's installed system fonts at the moment of each
			// fill.
			IFontCollection systemFonts = FontManager.Current.SystemFonts;

			for (int ic = 0; ic < iSelectedColumnsCount; ic++)
				{
				GridContextItem item = SelectedColumns[ic];
				string columnName = item.ColumnName;

				// Only the two font name columns get their choices rebuilt here. Because the
				// column definitions are static, the rebuilt list is shared by every instance.
				if (columnName.Equals("Caption Font Name") || columnName.Equals("Message Font Name"))
					{ // Append font names to combo box
					// Clearing first stops the list from growing with duplicate fonts on each
					// refill. Setting Capacity avoids repeated growth while the names are added.
					item.ComboBoxItems.Clear();
					item.ComboBoxItems.Capacity = systemFonts.Count;
					// Marks the column as a selection, which lets the grid edit it from the list
					// it has just been given.
					item.IsSelection = true;

					// Each family name is stored both as the text and as the value, so choosing a
					// font puts its name string into the cell.
					foreach (FontFamily family in systemFonts)
						item.ComboBoxItems.Add(new ComboBoxGridItem() { Text = family.Name, Value = family.Name });
					}
				}



			for (int im = 0; im < iMessagesCount; im++)
				{
				Message message = list[im];


				// Only rows that pass the filter are added. rowObjects and rows grow together, so
				// the same index in each refers to the same message.
				if (RowIsNotFiltered(message, filter, filterColumn, diagnostic))
					{
					rowObjects.Add(message);

					// Row layout is [0] the message, [1] its name, then one slot per selected
					// column. With 3 selected columns the row has 5 slots, and the values go in
					// [2] to [4].
					object[] row = new object[SelectedColumns.Count + 2];
					row[0] = message;
					row[1] = message.Name;

					for (int i = 0; i < iSelectedColumnsCount; i++)
						{
						// Grid column 0 is the name column, so selected column i is at grid column
						// i + 1 and its value goes in row slot i + 2. For i = 0 the code reads
						// grid column 1 and fills row[2]. A header that matches no case leaves its
						// slot null.
						switch ((string)gridView.Columns[i + 1].Header)
							{
							case "Display Style":
								row[i + 2] = message.DisplayStyle;
								break;

							case "Fit Width":
								row[i + 2] = message.FitWidth;
								break;

							case "Overall Width":
								row[i + 2] = message.OverallWidth;
								break;

							case "Caption Text":
								row[i + 2] = message.CaptionText;
								break;

							case "Caption Justification":
								row[i + 2] = message.CaptionJustification;
								break;

							case "Caption Text Color":
								row[i + 2] = message.CaptionTextColor;
								break;

							case "Caption Background Color":
								row[i + 2] = message.CaptionBackgroundColor;
								break;

							case "Caption Font Name":
								row[i + 2] = message.CaptionFontName;
								break;

							case "Caption Font Size":
								row[i + 2] = message.CaptionFontSize;
								break;


							case "Message Text":
								row[i + 2] = message.MessageText;
								break;

							case "Message Justification":
								row[i + 2] = message.MessageJustification;
								break;

							case "Message Text Color":
								row[i + 2] = message.MessageTextColor;
								break;

							case "Message Background Color":
								row[i + 2] = message.MessageBackgroundColor;
								break;

							case "Message Font Name":
								row[i + 2] = message.MessageFontName;
								break;

							case "Message Font Size":
								row[i + 2] = message.MessageFontSize;
								break;


							case "Icon":
								row[i + 2] = message.Icon;
								break;

							case "Icon File":
								row[i + 2] = message.IconFile;
								break;

							case "Icon Size":
								row[i + 2] = message.IconSize;
								break;
							}
						}

					// Rows are only collected here. The grid sees them when PostFillAndSelect is
					// called.
					rows.Add(row);
					}
				}

			// Rows, their source objects, the filter column and the previous selection index from
			// PreFill are all passed on, so the selection can be restored after the rows
			// are replaced.
			PostFillAndSelect(gridView, rows, rowObjects, filterColumn, selectedIndex, null);
			}




		/// <summary>
		/// Returns true to keep a row. A missing diagnostic, a missing filter column, a blank or
		/// whitespace filter, or a row object that is not a Message all keep the row.
		/// </summary>
		public override bool RowIsNotFiltered(object rowobject, string filter, GridContextItem item, WorkbenchDiagnostic diagnostic)
			{
			// When any guard fails the row is kept, so the default is to show a row rather than
			// hide it.
			if (diagnostic == null)
				return true;

			if (item == null)
				return true;

			if (string.IsNullOrWhiteSpace(filter))
				return true;

			// Lowercased once, so every case below can reuse it.
			string filterDown = filter.ToLower();

			string columnName = item.ColumnName;

			// Row objects of any other type never reach the column tests.
			Message message = rowobject as Message;
			if (message == null)
				return true;


			string text = null;

			// The switch is keyed on the filter column's name, so only that column is
			// tested. Column names not listed here, such as the color columns, fall through and
			// keep every row.
			switch (columnName)
				{
				// Compares against the filter as given, ignoring case in the current culture. A
				// message named "Alarm" is kept for the filter "ALA".
				case "Message Name":
					return message.Name.Contains(filter, StringComparison.CurrentCultureIgnoreCase);


				// For the enum-like columns, the value is turned into text by the column's
				// ValueToString. If there is no converter, or it gives blank text, the row is
				// hidden (false), which differs from an unlisted column, where the row is kept. If
				// ValueToString gives "Caption Only", the filter "only" keeps the row.
				case "Display Style":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.DisplayStyle);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				// bool.ToString gives "True" or "False", so the filter "fa" keeps only messages
				// whose FitWidth is false.
				case "Fit Width":
					return message.FitWidth.ToString().ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);


				// Matches on the digits of the number. A width of 250 is kept for the filter "50"
				// and also for "2".
				case "Overall Width":
					return message.OverallWidth.ToString().ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);


				// A plain substring test. A caption of "Pump Stopped" is kept for the filter
				// "stop".
				case "Caption Text":
					return message.CaptionText.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);


				case "Caption Justification":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.CaptionJustification);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				// Font names also go through ValueToString, so they are hidden when the column has
				// no converter.
				case "Caption Font Name":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.CaptionFontName);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				// float.ToString uses the current culture, so a size of 12.5 may appear as "12,5"
				// and will then not match the filter "12.5".
				case "Caption Font Size":
					return message.CaptionFontSize.ToString().ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);



				case "Message Text":
					return message.MessageText.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);


				case "Message Justification":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.MessageJustification);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				case "Message Font Name":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.MessageFontName);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				case "Message Font Size":
					return message.MessageFontSize.ToString().ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);



				case "Icon":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.Icon);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;

				case "Icon File":
					return message.IconFile.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);


				case "Icon Size":
					if (item.ValueToString != null)
						{
						text = item.ValueToString(message.IconSize);
						if (!string.IsNullOrWhiteSpace(text))
							return text.ToLower().Contains(filterDown, StringComparison.CurrentCultureIgnoreCase);
						}
					return false;
				}

			// Reached only for columns no case names, such as the four colour columns. Those keep
			// every row.
			return true;
			}




		/// <summary>
		/// Writes one edited value from the grid into the Message behind the row. A value can
		/// arrive as the typed value or as a string. A string is parsed, and one that fails to
		/// parse leaves the message unchanged.
		/// </summary>
		public override void UpdateObject(DynamicRow row, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
			{
			if (diagnostic == null)
				return;

			if (diagnostic?.Design == null)
				return;

			if (contextItem == null)
				return;

			// Any object that is not a Message is ignored.
			Message message = selectedObject as Message;
			if (message == null)
				return;

			string columnName = contextItem.ColumnName;
			// Column names are tested in a chain with exact, case-sensitive Equals, so only the
			// first matching branch runs.
			if (columnName.Equals("Message Name"))
				{
				string text = value as string;
				if (text != null)
					message.CaptionText = text;
				}

			else
			if (columnName.Equals("Display Style"))
				{
				// A typed value from a combo box is used as it is. The else branch handles text
				// typed into the cell.
				if (value is MessageDisplayStyle)
					{
					MessageDisplayStyle style = (MessageDisplayStyle)value;
					message.DisplayStyle = style;
					}

				else
					{
					string text = value as string;
					// When the text can't be parsed, the DisplayStyle keeps its old value.
					if (text != null && MessageDisplayStyleClass.TryParseString(text, out var newStyle))
						message.DisplayStyle = newStyle;
					}
				}

			else
			if (columnName.Equals("Fit Width"))
				{
				if (value is bool)
					{
					bool flag = (bool)value;
					message.FitWidth = flag;
					}

				else
					{
					string text = value as string;
					// bool.TryParse ignores case and surrounding spaces, so "true" and " False "
					// are accepted, while "yes" is ignored.
					if (text != null && bool.TryParse(text, out var flag))
						message.FitWidth = flag;
					}
				}

			else
			if (columnName.Equals("Overall Width"))
				{
				if (value is int)
					{
					int iNumber = (int)value;
					message.OverallWidth = iNumber;
					}

				else
					{
					string text = value as string;
					// int.TryParse uses the current culture. "300" sets 300, and "300.5" fails and
					// leaves the width unchanged.
					if (text != null && int.TryParse(text, out var iNumber))
						message.OverallWidth = iNumber;
					}
				}


			else
			if (columnName.Equals("Caption Text"))
				{
				string text = value as string;
				if (text != null)
					message.CaptionText = text;
				}

			else
			if (columnName.Equals("Caption Justification"))
				{
				if (value is TextJustification)
					{
					TextJustification justification = (TextJustification)value;
					message.CaptionJustification = justification;
					}

				else
					{
					string text = value as string;
					// Set to default because this TryParseString takes the result by ref, which
					// requires a variable that is already assigned.
					TextJustification newJustification = default;
					if (text != null && TextJustificationClass.TryParseString(text, ref newJustification))
						message.CaptionJustification = newJustification;
					}
				}

			else
			if (columnName.Equals("Caption Text Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					// Converts the Avalonia colour to the SkiaSharp colour the message stores,
					// copying each channel. #FF0000 becomes red 255, green 0, blue 0, alpha 255.
					message.CaptionTextColor = new SKColor (color.R, color.G, color.B, color.A);
					}

				else
					{
					string text = value as string;
					// Text that is not a color leaves the color as it was.
					if (text != null && Color.TryParse(text, out Color color))
						{
						message.CaptionTextColor = new SKColor(color.R, color.G, color.B, color.A);
						}
					}
				}

			else
			if (columnName.Equals("Caption Background Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					message.CaptionBackgroundColor = new SKColor (color.R, color.G, color.B, color.A);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						{
						message.CaptionBackgroundColor = new SKColor(color.R, color.G, color.B, color.A);
						}
					}
				}

			else
			if (columnName.Equals("Caption Font Name"))
				{
				string text = value as string;
				if (text != null)
					message.CaptionFontName = text;
				}

			else
			if (columnName.Equals("Caption Font Size"))
				{
				// Only a boxed float or a string changes the size. A value of any other type, such
				// as a boxed double, matches neither branch and is ignored.
				if (value is float)
					{
					float fNumber = (float)value;
					message.CaptionFontSize = fNumber;
					}

				else
					{
					string text = value as string;
					// float.TryParse uses the current culture, so "14.5" sets 14.5 where the
					// decimal separator is a point.
					if (text != null && float.TryParse(text, out var fNumber))
						message.CaptionFontSize = fNumber;
					}
				}




			else
			if (columnName.Equals("Message Text"))
				{
				// Any string is accepted, including an empty one. A null value or a non-string
				// value is ignored.
				string text = value as string;
				if (text != null)
					message.MessageText = text;
				}

			else
			if (columnName.Equals("Message Justification"))
				{
				if (value is TextJustification)
					{
					TextJustification justification = (TextJustification)value;
					message.MessageJustification = justification;
					}

				else
					{
					string text = value as string;
					TextJustification newJustification = default;
					if (text != null && TextJustificationClass.TryParseString(text, ref newJustification))
						message.MessageJustification = newJustification;
					}
				}

			else
			if (columnName.Equals("Message Text Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					// Follows the same channel-by-channel conversion to SKColor as the caption
					// colours.
					message.MessageTextColor = new SKColor (color.R, color.G, color.B, color.A);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						{
						message.MessageTextColor = new SKColor(color.R, color.G, color.B, color.A);
						}
					}
				}

			else
			if (columnName.Equals("Message Background Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					message.MessageBackgroundColor = new SKColor (color.R, color.G, color.B, color.A);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						{
						message.MessageBackgroundColor = new SKColor(color.R, color.G, color.B, color.A);
						}
					}
				}

			else
			if (columnName.Equals("Message Font Name"))
				{
				string text = value as string;
				if (text != null)
					message.MessageFontName = text;
				}

			else
			if (columnName.Equals("Message Font Size"))
				{
				if (value is float)
					{
					float fNumber = (float)value;
					message.MessageFontSize = fNumber;
					}

				else
					{
					string text = value as string;
					if (text != null && float.TryParse(text, out var fNumber))
						message.MessageFontSize = fNumber;
					}
				}



			else
			if (columnName.Equals("Icon"))
				{
				// The enum is written with its full name because this class's MessageIcon property
				// hides the short name.
				if (value is EVRALIX.Workbench.PopupMessages.MessageIcon)
					{
					EVRALIX.Workbench.PopupMessages.MessageIcon icon = (EVRALIX.Workbench.PopupMessages.MessageIcon)value;
					message.Icon = icon;
					}

				else
					{
					string text = value as string;
					// An unknown icon name leaves the current icon in place.
					if (text != null && MessageIconClass.TryParseString(text, out var newIcon))
						message.Icon = newIcon;
					}
				}

			else
			if (columnName.Equals("Icon File"))
				{
				// The file name is stored as given, with no check that the file exists.
				string text = value as string;
				if (text != null)
					message.IconFile = text;
				}

			else
			if (columnName.Equals("Icon Size"))
				{
				if (value is IconSize)
					{
					IconSize size = (IconSize)value;
					message.IconSize = size;
					}

				else
					{
					string text = value as string;
					// Text that IconSizeClass can't parse leaves the size unchanged.
					if (text != null && IconSizeClass.TryParseString(text, out var newSize))
						message.IconSize = newSize;
					}
				}
			}



		/// <summary>
		/// Mirrors UpdateObject but writes the parsed value into the grid row through UpdateValue,
		/// keyed by column name. The Message object is not touched. Unlike UpdateObject, it keeps
		/// colours as Avalonia Color values and does not convert them to SKColor.
		/// </summary>
		public override void UpdateCell(DynamicRow dynamicRow, object selectedObject, GridContextItem contextItem, object value, WorkbenchDiagnostic diagnostic)
			{
			if (diagnostic == null)
				return;

			if (diagnostic?.Design == null)
				return;

			if (contextItem == null)
				return;

			string columnName = contextItem.ColumnName;
			// The name column is stored under its own column name, like every other column here.
			if (columnName.Equals("Message Name"))
				{
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Display Style"))
				{
				// Each branch accepts the same inputs as its UpdateObject counterpart, so the cell
				// and the message take in the same kinds of edits.
				if (value is MessageDisplayStyle)
					{
					MessageDisplayStyle style = (MessageDisplayStyle)value;
					dynamicRow.UpdateValue(columnName, style);
					}

				else
					{
					string text = value as string;
					if (text != null && MessageDisplayStyleClass.TryParseString(text, out var newStyle))
						dynamicRow.UpdateValue(columnName, newStyle);
					}
				}

			else
			if (columnName.Equals("Fit Width"))
				{
				if (value is bool)
					{
					bool flag = (bool)value;
					dynamicRow.UpdateValue(columnName, flag);
					}

				else
					{
					string text = value as string;
					// Same case-insensitive bool parsing as in UpdateObject. Text that fails to
					// parse leaves the cell as it was.
					if (text != null && bool.TryParse(text, out var flag))
						dynamicRow.UpdateValue(columnName, flag);
					}
				}

			else
			if (columnName.Equals("Overall Width"))
				{
				if (value is int)
					{
					int iNumber = (int)value;
					dynamicRow.UpdateValue(columnName, iNumber);
					}

				else
					{
					string text = value as string;
					// An integer the current culture can't parse leaves the cell unchanged.
					if (text != null && int.TryParse(text, out var iNumber))
						dynamicRow.UpdateValue(columnName, iNumber);
					}
				}


			else
			if (columnName.Equals("Caption Text"))
				{
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Caption Justification"))
				{
				if (value is TextJustification)
					{
					TextJustification justification = (TextJustification)value;
					dynamicRow.UpdateValue(columnName, justification);
					}

				else
					{
					string text = value as string;
					TextJustification newJustification = default;
					// The parse target starts as default because this TryParseString takes its
					// result by ref.
					if (text != null && TextJustificationClass.TryParseString(text, ref newJustification))
						dynamicRow.UpdateValue(columnName, newJustification);
					}
				}

			else
			if (columnName.Equals("Caption Text Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					dynamicRow.UpdateValue(columnName, color);
					}

				else
					{
					string text = value as string;
					// Text that is not a color leaves the cell as it was, as in UpdateObject.
					if (text != null && Color.TryParse(text, out Color color))
						dynamicRow.UpdateValue(columnName, color);
					}
				}

			else
			if (columnName.Equals("Caption Background Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					dynamicRow.UpdateValue(columnName, color);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						dynamicRow.UpdateValue(columnName, color);
					}
				}

			else
			if (columnName.Equals("Caption Font Name"))
				{
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Caption Font Size"))
				{
				// As in UpdateObject, only a boxed float or a parsable string updates the font
				// size cell.
				if (value is float)
					{
					float fNumber = (float)value;
					dynamicRow.UpdateValue(columnName, fNumber);
					}

				else
					{
					string text = value as string;
					if (text != null && float.TryParse(text, out var fNumber))
						dynamicRow.UpdateValue(columnName, fNumber);
					}
				}




			else
			if (columnName.Equals("Message Text"))
				{
				// Any string, including an empty one, replaces the cell's text.
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Message Justification"))
				{
				if (value is TextJustification)
					{
					TextJustification justification = (TextJustification)value;
					dynamicRow.UpdateValue(columnName, justification);
					}

				else
					{
					string text = value as string;
					TextJustification newJustification = default;
					if (text != null && TextJustificationClass.TryParseString(text, ref newJustification))
						dynamicRow.UpdateValue(columnName, newJustification);
					}
				}

			else
			if (columnName.Equals("Message Text Color"))
				{
				// Colours stay as Avalonia Color values in the row, because the cell shows what
				// the grid edited.
				if (value is Color)
					{
					Color color = (Color)value;
					dynamicRow.UpdateValue(columnName, color);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						dynamicRow.UpdateValue(columnName, color);
					}
				}

			else
			if (columnName.Equals("Message Background Color"))
				{
				if (value is Color)
					{
					Color color = (Color)value;
					dynamicRow.UpdateValue(columnName, color);
					}

				else
					{
					string text = value as string;
					if (text != null && Color.TryParse(text, out Color color))
						dynamicRow.UpdateValue(columnName, color);
					}
				}

			else
			if (columnName.Equals("Message Font Name"))
				{
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Message Font Size"))
				{
				if (value is float)
					{
					float fNumber = (float)value;
					dynamicRow.UpdateValue(columnName, fNumber);
					}

				else
					{
					string text = value as string;
					if (text != null && float.TryParse(text, out var fNumber))
						dynamicRow.UpdateValue(columnName, fNumber);
					}
				}

			else
			if (columnName.Equals("Icon"))
				{
				// The full enum name is needed here as well, because of the MessageIcon property
				// on this class.
				if (value is EVRALIX.Workbench.PopupMessages.MessageIcon)
					{
					EVRALIX.Workbench.PopupMessages.MessageIcon icon = (EVRALIX.Workbench.PopupMessages.MessageIcon)value;
					dynamicRow.UpdateValue(columnName, icon);
					}

				else
					{
					string text = value as string;
					if (text != null && MessageIconClass.TryParseString(text, out var newIcon))
						dynamicRow.UpdateValue(columnName, newIcon);
					}
				}

			else
			if (columnName.Equals("Icon File"))
				{
				// The path is stored in the cell as given.
				string text = value as string;
				if (text != null)
					dynamicRow.UpdateValue(columnName, text);
				}

			else
			if (columnName.Equals("Icon Size"))
				{
				if (value is IconSize)
					{
					IconSize size = (IconSize)value;
					dynamicRow.UpdateValue(columnName, size);
					}

				else
					{
					string text = value as string;
					// An unparsable size string leaves the cell as it was.
					if (text != null && IconSizeClass.TryParseString(text, out var newSize))
						dynamicRow.UpdateValue(columnName, newSize);
					}
				}
			}

		}

	}
