/*
 * Holds a font's name, size and effect settings. The constructor sets normal style and a black
 * underline colour, while the other effect properties keep their default values until set.
 */
using System;

using SkiaSharp;

namespace EVRALIX.Project.TRD.Script
{
 public class FontDescriptor
 {
  public FontDescriptor(String name, float size)
  { Name = name;
    Size = size;
    Style = SKFontStyle.Normal;
    UnderlineColor = SKColors.Black;
  }
  public String Name { get; set; }
  public float Size { get; set; }
  public SKFontStyle Style { get; set; }
  public FontStrikethrough StrikeThrough { get; set; }
  public FontScriptPosition ScriptPosition { get; set; }
  public FontCaps Caps { get; set; }
  public bool Hidden { get; set; }
  public bool Underline { get; set; }
  public SKColor UnderlineColor { get; set; }
 }
}
