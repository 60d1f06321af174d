using Avalonia.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using DocumentFormat.OpenXml;
using EVRALIX.Controls;
using EVRALIX.Controls.GridView;
using EVRALIX.Draw;
using System;
using System.Collections.ObjectModel;
using Avalonia;
using SkiaSharp;

namespace EVRALIX.AvaloniaTreeNodes
{
	/// <summary>
	/// Class for combobox grid context item, use for describe item of <code>EVRALIX.AvaloniaTreeNodes.ComboBoxItemCollection</code>.
	/// </summary>
	public class ComboBoxGridContextItem
	{
		/// <summary>
		/// Intialize new instance of ComboBoxGridContextItem.
		/// </summary>
		/// <param name="text">Inner text of item.</param>
		/// <param name="svgImage">SVG image object of item.</param>
		/// <param name="contentsType">GridContentsType property of item.</param>
		public ComboBoxGridContextItem(string text, object svgImage, GridContentsType contentsType)
		{
			Text = text;
			SvgImage = svgImage;
			ContentsType = contentsType;
			// Context items start with a transparent background, unlike ComboBoxGridItem, which
			// starts white. The colour can still be changed through the property afterwards.
			BackgroundColor = SkiaSharp.SKColors.Transparent;
		}
		/// <summary>
		/// Inner text of item.
		/// </summary>
		public string Text { set; get; }
		/// <summary>
		/// SVG image object of item.
		/// </summary>
		public object SvgImage { set; get; }
		/// <summary>
		/// GridContentsType property of item.
		/// </summary>
		public GridContentsType ContentsType { set; get; }

		/// <summary>Background color of item.</summary>
		public SKColor BackgroundColor { set; get; }
	}
/// <summary>
/// Class for simple combobox grid context item, use for describe item of <code>EVRALIX.AvaloniaTreeNodes.ComboBoxItemCollection</code>.
/// </summary>

	public class ComboBoxGridItem
	{
		/// <summary>Text of item.</summary>
		public string Text { get; set; } = string.Empty;
		/// <summary>Object value of item.</summary>
		public object? Value { get; set; } = null;
		/// <summary>DataType of item.</summary>
		public Type DataType { get { return Value?.GetType() ?? typeof(object); } }
		/// <summary>SVG image object of item.</summary>
		public object? SvgImage { get; set; } = null;
		/// <summary>Background color of item.</summary>
		public SKColor BackgroundColor { set; get; } = Colors.White.ToSKColor();

		/// <summary>
		/// Intialize new instance of ComboBoxGridItem.
		/// </summary>
		public ComboBoxGridItem() { }
		/// <summary>
		/// Intialize new instance of ComboBoxGridItem.
		/// </summary>
		/// <param name="text">Text of item.</param>
		/// <param name="value">Object value of item.</param>
		/// <param name="backgroundColor">Background color of item.</param>
		public ComboBoxGridItem(string  text, object? value, SKColor backgroundColor = default(SKColor))
		{
			// The value may be null. DataType then reports object instead of failing.
			Text = text;
			Value = value;
			// A default SKColor, which is all-zero transparent black, means no colour was given,
			// so the white default is kept. Transparent black therefore cannot be set through this
			// constructor, only through the property.
			if(backgroundColor != default(SKColor)) { BackgroundColor = backgroundColor; }
		}
	}

	/// <summary>
	/// Collection of <code>EVRALIX.AvaloniaTreeNodes.ComboBoxGridContextItem</code>.
	/// </summary>
	public class ComboBoxItemCollection : ObservableCollection<ComboBoxGridContextItem>
	{
		/// <summary>
		/// Intialize new instance of ComboBoxItemCollection.
		/// </summary>
		public ComboBoxItemCollection() { }
	}
}
