using Avalonia;
using System.ComponentModel;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents a text field. 
 /// </summary>
 public class TextField
 {
 /// <summary>
 /// These are bit flags, so values combine with |. All is 131071, which is 2^17-1: every bit from 0
 /// to 16 set.
 /// </summary>
 private enum FontDecorations
 {
 Bold = 1 << 0,
 Italic = 1 << 1,
 Underline = 1 << 2,
 Overline = 1 << 3,
 Strikethrough = 1 << 4,
 DoubleStrikethrough = 1 << 5,
 Superscript = 1 << 6,
 Subscript = 1 << 7,
 SmallCaps = 1 << 8,
 Capitalize = 1 << 9,
 AllCaps = 1 << 10,
 Highlight = 1 << 11,
 InvertColor = 1 << 12,
 Blink = 1 << 13,
 TransparentText = 1 << 14,
 Shadow = 1 << 15,
 Outline = 1 << 16,
 All = 131071,
 /// <summary>
 /// This is a named combination of seven flags, not a bit of its own.
 /// </summary>
 ComputerDrawing = Bold | Italic | Underline | Overline | DoubleStrikethrough | Superscript | Outline
 }

 /// <summary>
 /// The bit values are not in declaration order. For example, LeftCtrl is bit 15 and RightCtrl is
 /// bit 14.
 /// </summary>
 private enum ShiftKey
 {
 Alt = 1 << 0,
 Shift = 1 << 1,
 Ctrl = 1 << 2,
 Menu = 1 << 3,
 LeftAlt = 1 << 4,
 RightAlt = 1 << 5,
 LeftShift = 1 << 6,
 RightShift = 1 << 7,
 LeftCtrl = 1 << 15,
 RightCtrl = 1 << 14,
 LeftMenu = 1 << 13,
 RightMenu = 1 << 12,
 LeftButton = 1 << 11,
 RightButton = 1 << 10,
 MiddleButton = 1 << 9
 }

 private enum ShiftKeys
 {
 Ctrl = 1 << 0,
 /// <summary>Either SHIFT key is down.</summary>
 Shift = 1 << 15
 }

 /// <summary>
 /// Specifies whether extra space should be inserted at the input position.
 /// </summary>
 [Browsable(false)]
 [DefaultValue(false)]
 public bool DoubledInputPosition { get; set; }

 // Gets or sets ID.
 [Browsable(false)]
 public int ID { get; set; }

 // Returns the length.
 [Browsable(false)]
 [DefaultValue(-1)]
 public int Length => Text.Length;

 // Gets or sets whether the text field is shown activated.
 [Browsable(false)]
 [DefaultValue(false)]
 public bool ShowActivated { get; set; }

 /// <summary>
 /// Returns the height and the width of the text field in twips.
 /// </summary>
 public Rect Bounds { get; private set; } = new Rect(0, 0, 0, 0);

 // Gets or sets deleteable.
 /// <summary>
 /// Gets or sets a value indicating whether the text field can be deleted by the TextControl.
 /// </summary>
 [DefaultValue(true)]
 [Browsable(false)]
 public bool Deleteable { get; set; } = true;

 // Gets or sets whether it is editable
 /// <summary>
 /// Gets or sets a value indicating whether the text field can be edited by the TextControl.
 /// </summary>
 [Browsable(false)]
 [DefaultValue(true)]
 public bool Editable { get; set; } = true;

 // Gets or sets whether the text field raises events if the user executes a double-click action.
 /// <summary>
 /// Gets or sets whether the text field raises events if the user executes a double-click action.
 /// </summary>
 [DefaultValue(true)]
 [Browsable(false)]
 public bool DoubleClickEvent { get; set; } = true;

 // Returns the height and the width of the formatting bounds of the text field in twips.
 public Rect FormattingBounds { get; private set; } = new Rect(0, 0, 0, 0);

 // Gets or sets enable spell checking
 /// <summary>
 /// Gets or sets spell checking of the text field.
 /// </summary>
 [Browsable(false)]
 [DefaultValue(true)]
 public bool IsSpellCheckingEnabled { get; set; } = true;

 /// <summary>
 /// Returns the name of the text field.
 /// </summary>
 [Browsable(false)]
 public string Name { get; set; } = string.Empty;

 /// <summary>
 /// Gets the character position of the text field.
 /// </summary>
 [DefaultValue(-1)]
 [Browsable(false)]
 public int Start { get; set; } = -1;

 /// <summary>
 /// Text property defines the text of the text field.
 /// </summary>
 [Browsable(false)]
 public string Text { get; set; } = string.Empty;

 public TextField()
 {

 }
 /// <summary>
 /// The text is stored as given, without any check.
 /// </summary>
 public TextField(string text)
 {
 Text = text;
 }
 }
}
