using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace EVRALIX.TXTextControl
{
 /// <summary>
 /// Represents a collection of text fields.
 /// </summary>
 public class TextFieldCollection : IEnumerable<TextField>
 {
 private readonly List<TextField> fields;

 /// <summary>
 /// Gets the number of text fields in the collection.
 /// </summary>
 public int Count => fields.Count;

 // Internal constructor.
 internal TextFieldCollection()
 {
 fields = new List<TextField>();
 }

 public IEnumerator<TextField> GetEnumerator()
 {
 return fields.GetEnumerator();
 }

 // Also provide the non-generic IEnumerable implementation (required by IEnumerable<T>)
 IEnumerator IEnumerable.GetEnumerator()
 {
 return ((IEnumerable)fields).GetEnumerator();
 }

 /// <summary>
 /// Null and duplicate fields are both accepted.
 /// </summary>
 public void Add(TextField textField)
 {
 fields.Add(textField);
 }

 public TextField this[int index] => fields[index];

 public TextField GetItem(int index)
 {
 return fields[index];
 }

 public void AddRange(IEnumerable<TextField> textFields)
 {
 foreach (TextField textField in textFields)
 {
 Add(textField);
 }
 }
 /// <summary>
 /// Adds a new text field to the collection.
 /// </summary>
 /// <param name="text">Displayed text of the text field.</param>
 public void Add(string text)
 {
 Add(new TextField(text));
 }

 public void Clear()
 {
 fields.Clear();
 }

 public bool Contains(TextField textField)
 {
 return fields.Contains(textField);
 }

    /// <summary>
    /// This removes only the first matching occurrence and does nothing when the field is absent.
    /// </summary>
    public void Remove(TextField textField)
    {
        fields.Remove(textField);
    }
}
}
