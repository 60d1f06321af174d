/*
 * Walks an HTML string one character at a time and splits it into TextField pieces that it appends
 * to the caller's list. GetNextCharacter moves Position forward, and InsertAfter emits the text
 * from StartInsert up to Position, then moves StartInsert there.
 */
using EVRALIX.TXTextControl;
using System;
using System.Collections.Generic;

namespace EVRALIX.Project.TRD.Script
{
 public class CharacterWalker
 {
  public CharacterWalker(List<TextField> range, String html)
  { Range = range;  Html = html;  Length = html.Length;  }
  public List<TextField> Range { get; private set; }
  public String Html { get; private set; }
  public int StartInsert { get; set; }
  public int Position { get; set; }
  public int Length { get; private set; }
  /// <summary>
  /// Reads the character after Position, not at it. At the end it returns false with '\0' and
  /// leaves Position unchanged.
  /// </summary>
  public bool GetNextCharacter(out char character)
  {  int next = Position + 1;
     if(next >= Length)
     { character = '\0';  return false; }
    else
    { character = Html[next];  Position = next;  return true; }
  }
  public void InsertAfter()
  { int length = Position - StartInsert;
    if(length > 0) // if there is no pending text, don't insert anything
      Range.Add(new TextField(Html.Substring(StartInsert, length)));
    StartInsert = Position;
  }
 }
}
