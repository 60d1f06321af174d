using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVRALIX.DataConverters.MSWordReports.Enums;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
    /// <summary>
    /// A field built from a format string whose bracketed names, such as "[A] of [B]", map in order
    /// to the sub-fields in Fields.
    /// </summary>
    public class FormattedTextField : DataField
    {
        string _format;

        public string Format
        {
            get { return _format; }
            set
            {
                // Identical formats leave Fields and UpdateRequired untouched.
                if (_format == value)
                    return;
                _format = value;

                string fieldName;
                int start = 0, end;
                int fieldIndex = 0;
                // Walks each "[name]" pair. An opening bracket with no closing bracket stops the
                // scan. Nested brackets are not handled: for "[a[b]" the name is "a[b".
                while ((start = _format.IndexOf('[',start)) != -1)
                {
                    if ((end = _format.IndexOf(']',start)) != -1)
                    {
                        // add a Data Field Entity Field for each field
                        fieldName = _format.Substring(start + 1, end - start - 1);
                        //Fields: existing fields
                        if (Fields.Count > fieldIndex)
                        {
                            DataField existingField = Fields[fieldIndex];
                            // When the name at this position differs, the old field is parked in
                            // SavedFields and the wanted one is restored from there or created
                            // with "<Unknown>". Fields is kept in name order, so the replacement
                            // takes its name's place, not this position.
                            if (existingField.Name != fieldName)
                            {
                                // the new field format is different...need to remove the field from Fields
                                Fields.Remove(existingField);

                                //see if the field we are looking for was at any point removed...
                                DataField removedField = this.SavedFields.FindAndRemove(fieldName);
                                if (removedField != null)
                                {
                                    Fields.Add(removedField);
                                }
                                else
                                {
                                    removedField = new ExplicitDataField(fieldValue: "<Unknown>", name: fieldName, description: string.Empty);
                                    Fields.Add(removedField);
                                }

                                //save removed fields for possibly being used soon...
                                this.SavedFields.Add(existingField);
                            }
                        }
                        else
                        {
                            DataField removedField = this.SavedFields.FindAndRemove(fieldName);
                            if (removedField != null)
                            {
                                Fields.Add(removedField);
                            }
                            else
                            {
                                removedField = new ExplicitDataField(fieldValue: "<Unknown>", name: fieldName, description: string.Empty);
                                Fields.Add(removedField);
                            }
                        }

                        fieldIndex++;

                        // The next search starts at the closing bracket, which cannot itself start
                        // a new name.
                        start = end;
                    }
                    else
                        break;
                }
                // Fields beyond the last bracket pair are left in place. They are not trimmed when
                // the format gets shorter.
                UpdateRequired = true;
            }
        }

        /// <summary>
        /// Holds sub-fields dropped by format changes so a later format using the same name gets
        /// the same field back.
        /// </summary>
        public DataFieldCollection SavedFields { get; private set; } = new DataFieldCollection();

        public FormattedTextField() 
        {
            _format = string.Empty;
        }
        
        public FormattedTextField(string name, string description, string format) 
            : base( name, description)
        {
            // Fields are not built from this format here. They are built by the Format setter or
            // by FillValue.
            _format = format;
        }

        public FormattedTextField(FormattedTextField field)   : base(field)
        {
            _format = field._format;
            // Sub-fields are deep-cloned. SavedFields is not copied, and the clone starts with an
            // empty set.
            foreach (var subField in field.Fields)
                Fields.Add(subField.Clone());
        }

        public override DataField Clone()
        {
            return new FormattedTextField(this);
        }

        public override DataFieldSource Source { get { return DataFieldSource.FormattedTextField; } }

        /// <summary>
        /// Re-syncs Fields with the format, as the Format setter does, and writes the format to
        /// the bookmark with each "[name]" replaced by that sub-field's value. From an unmatched
        /// '[' on, the format is copied as it stands.
        /// </summary>
        public override bool FillValue(DataFieldRange bookmark)
        {
            int start = 0, end;
            int currentIndex = 0;
            int fieldIndex = 0;
            string fieldName;
            System.Text.StringBuilder builder = new StringBuilder();
            while ((start = _format.IndexOf('[', start)) != -1) 
            {
                if ((end = _format.IndexOf(']', start)) != -1)
                {
                    // the literal text before this bracket
                    builder.Append(_format, currentIndex, start - currentIndex);
                    fieldName = _format.Substring(start + 1, end - start - 1);
                    //Fields: existing fields
                    if (Fields.Count > fieldIndex)
                    {
                        DataField existingField = Fields[fieldIndex];
                        if (existingField.Name != fieldName)
                        {
                            // the new field format is different...need to remove the field from Fields
                            Fields.Remove(existingField);

                            //see if the field we are looking for was at any point removed...
                            DataField removedField = this.SavedFields.FindAndRemove(fieldName);
                            if (removedField != null)
                            {
                                Fields.Add(removedField);
                            }
                            else
                            {
                                removedField = new ExplicitDataField(fieldValue: "<Unknown>", name: fieldName, description: string.Empty);
                                Fields.Add(removedField);
                            }

                            //save removed fields for possibly being used soon...
                            this.SavedFields.Add(existingField);
                        }
                    }
                    else
                    {
                        DataField removedField = this.SavedFields.FindAndRemove(fieldName);
                        if (removedField != null)
                        {
                            Fields.Add(removedField);
                        }
                        else
                        {
                            removedField = new ExplicitDataField(fieldValue: "<Unknown>", name: fieldName, description: string.Empty);
                            Fields.Add(removedField);
                        }
                    }
                    fieldIndex++;

                    // the sub-field's value takes the place of "[name]"
                    DataFieldRange fieldRange = new DataFieldRange();
                    Fields.Find(fieldName).FillValue(fieldRange);
                    builder.Append(fieldRange.Text);

                    start = end;
                    currentIndex = end + 1;
                }
                else
                {
                    // just append this string from here to _format.Length
                    if (currentIndex <= _format.Length)
                        builder.Append(_format.Substring(currentIndex));
                    break;
                }
            }
            // the literal text after the last bracket pair
            if (start == -1)
                builder.Append(_format, currentIndex, _format.Length - currentIndex);

            bookmark.Text = builder.ToString();
            return true;
        }


    }
}
