/*
 * Holds a single test condition and a collection of them, and converts them between shorthand
 * text, XML, display text and a pass or fail result. TestCondition.ParseCondition reads one
 * shorthand line using GetNextField, which splits it into a field path, an optional mask, an
 * operator and a value. EvaluateIsTrue compares a value taken from a message against the
 * condition. TestConditionCollection holds the current conditions and a cloned snapshot, and
 * HasChanged compares the two. The snapshot is written to XmlWriter output as orig_cond elements
 * and read back by Import. ParseConditionsAttribute chooses the XML path or the line-by-line
 * shorthand path based on the first non-blank character.
 */
using EVRALIX.Xml;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;

namespace EVRALIX.DataConverters.DASH
{
    /// <summary>
    /// One condition, made of a field path, an operator, an optional mask and a value. It is filled
    /// by a constructor, by ParseCondition, or by ScanAttributes while XML is read.
    /// </summary>
    public class TestCondition : IXmlReader, IXmlReaderScanAttributes
    {
        public ConditionOperator Operator { get; set; }
        /// <summary>
        /// EvaluateIsTrue uses FieldPath as a selector: "Number" means a numeric comparison and
        /// "String" means a text comparison. Any other path always evaluates to false.
        /// </summary>
        public string FieldPath { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// When Mask is non-blank, EvaluateIsTrue returns false, but the mask is still written to
        /// XML and to display text.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// All strings start empty rather than null, so the write methods and Equals work before
        /// ScanAttributes has set any of them.
        /// </summary>
        public TestCondition()
        {
            Operator = ConditionOperator.NotSpecified;
            FieldPath = string.Empty;
            Value = string.Empty;
            Mask = string.Empty;
        }

        public TestCondition(ConditionOperator _operator, string fieldPath, string value, string mask)
        {
            Operator = _operator;
            FieldPath = fieldPath;
            Value = value;
            Mask = mask;
        }

        /// <summary>
        /// Evaluate the value selected in the message according to the test condiition.  The assumption is that the value from the message will be known to 
        /// be a valid string representation of the field value.  We still check for ability to convert it to a number first before use.
        /// </summary>
        /// <param name="fieldPathValue">peekString containing the string from the message for the field specified for this test.</param>
        /// <returns>True if the value passes the test condition.  False if not.</returns>
        public bool EvaluateIsTrue(string fieldPathValue)
        {
            // Conditions with a mask are not evaluated.
            if (!string.IsNullOrWhiteSpace(Mask)) return false;

            if (FieldPath == "Number")
            {
                // parse the condition value
                double dCondValue;
                // dCondValue holds the message value and dValue holds this condition's Value. For
                // example, with GE, a message value of "12.5" and a Value of "10" gives 12.5 >=
                // 10, which is true. double.TryParse uses the current culture, so a decimal
                // separator the culture does not accept makes the result false.
                if (!double.TryParse(fieldPathValue, out dCondValue)) return false;

                // parse the test value.
                double dValue;
                if (!double.TryParse(this.Value, out dValue)) return false;

                // Only the six comparison operators are handled. EXISTS, EXPRESSION and
                // NotSpecified fall through to false.
                switch (this.Operator)
                {
                    case ConditionOperator.EQ:
                        return dCondValue == dValue;

                    case ConditionOperator.LT:
                        return dCondValue < dValue;

                    case ConditionOperator.GT:
                        return dCondValue > dValue;

                    case ConditionOperator.LE:
                        return dCondValue <= dValue;

                    case ConditionOperator.GE:
                        return dCondValue >= dValue;

                    case ConditionOperator.NE:
                        return dCondValue != dValue;
                }

                return false;
            }
            else if (FieldPath == "String")
            {
                switch (this.Operator)
                {
                    case ConditionOperator.EQ:
                        // String == compares ordinally, so "abc" and "ABC" are not equal.
                        return this.Value == fieldPathValue;

                    case ConditionOperator.NE:
                        return this.Value != fieldPathValue;

                    case ConditionOperator.EXISTS:
                        // EXISTS ignores Value and only checks that the message value is not null,
                        // empty or whitespace.
                        return !string.IsNullOrWhiteSpace(fieldPathValue);
                }

                return false;
            }

            return false;    // don't handle any other condition types.
        }

        /// <summary>
        /// Write to the XmlWriter
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="nodeName"></param>
        public void WriteXml(XmlWriter writer, string nodeName)
        {
            // The attribute names match the cases in ScanAttributes, so an element written here
            // can be read back into an equal condition.
            writer.WriteStartElement(nodeName);

            writer.WriteAttributeString("type", ConditionOperatorClass.ToXmlString(Operator));
            writer.WriteAttributeString("field_path", FieldPath);
            // When Mask is blank it is not written, so a condition read back from this element
            // keeps the empty Mask set by the default constructor.
            if (!string.IsNullOrWhiteSpace(Mask)) writer.WriteAttributeString("mask", Mask);
            writer.WriteAttributeString("value", Value);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Write to the XML stringBuilder
        /// </summary>
        /// <param name="Xml"></param>
        /// <param name="depth"></param>
        public void WriteXml(System.Text.StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            // Each depth level adds two spaces. The operator text is inserted unescaped, while the
            // strings are escaped with SecurityElement.Escape.
            if (depth > 0) Xml.Append(new string(' ', depth * 2));
            // Values are escaped, and the attributes are single quoted.
            Xml.AppendFormat("<condition type='{0}' field_path='{1}'", ConditionOperatorClass.ToXmlString(Operator), System.Security.SecurityElement.Escape(FieldPath));
            if (!string.IsNullOrWhiteSpace(Mask))
                Xml.AppendFormat(" mask='{0}'", System.Security.SecurityElement.Escape(Mask));
            Xml.AppendFormat(" value='{0}'/>", System.Security.SecurityElement.Escape(Value));
        }


        /// <summary>
        /// Write human readable format to be parsed by the eXpress front-end for display to user.
        /// </summary>
        /// <param name="Xml"></param>
        public void WriteToeXpress(StringBuilder Xml)
        {
            // The Length checks look at the whole builder, including text from earlier conditions,
            // so the separators depend on what the caller has already appended.
            if (!string.IsNullOrWhiteSpace(FieldPath)) Xml.AppendFormat("'{0}'", FieldPath);
            if (!string.IsNullOrWhiteSpace(Mask))
            {
                if (Xml.Length > 0) Xml.Append(" & ");
                Xml.AppendFormat("'{0}'", Mask);
            }
            switch (Operator)
            {
                default: break;
                case ConditionOperator.EQ: Xml.Append(" = "); break;
                case ConditionOperator.LT: Xml.Append(" < "); break;
                case ConditionOperator.GT: Xml.Append(" > "); break;
                case ConditionOperator.LE: Xml.Append(" <= "); break;
                case ConditionOperator.GE: Xml.Append(" >= "); break;
                case ConditionOperator.NE: Xml.Append(" != "); break;
                case ConditionOperator.EXISTS: Xml.Append(" EXISTS "); return;    // ignore value
                case ConditionOperator.EXPRESSION: Xml.Append(" EXPRESSION "); break;    
            }

            // A blank value adds nothing after the operator.
            if (!string.IsNullOrWhiteSpace(Value))
            {
                if (Xml.Length > 0) Xml.Append(' ');
                Xml.AppendFormat("'{0}'", Value);
            }

        }

        /// <summary>
        /// Reads one shorthand line in the form "field [&amp; mask] op value", for example "Speed
        /// &gt;= 10" or "A &amp; M = 1". It returns null for blank input, for a single token, and
        /// when the text ends before a value, except when the operator is EXISTS.
        /// </summary>
        public static TestCondition ParseCondition(string scondition)
        {
            if (string.IsNullOrWhiteSpace(scondition)) return null;

            string sfieldPath = string.Empty;
            string sMask = string.Empty;
            string sValue = string.Empty;
            ConditionOperator conditionOperator = ConditionOperator.NotSpecified;

            // is this an expression type?
            if (scondition.StartsWith("EXPRESSION") && scondition.Length > "EXPRESSION ".Length)
            {
                // Everything after "EXPRESSION " becomes Value, with surrounding quotes trimmed;
                // for example, "EXPRESSION 'x>1'" gives x>1. The prefix match is case-sensitive.
                return new TestCondition(ConditionOperator.EXPRESSION, string.Empty, scondition.Substring("EXPRESSION ".Length).Trim('\'', '"'), string.Empty);
            }

            StringBuilder buffer = new StringBuilder(scondition.Length);
            int index = 0;
            // The scan runs to the end of the string, so a field that ends the string is read
            // whole. For example, "Speed >= 10" yields the value "10".
            int length = scondition.Length;


            GetNextField(buffer, scondition, ref index, length);
            string token = buffer.ToString();
            // If the whole string was used up as the field path, no operator can follow, so the
            // line is rejected.
            if (index >= length) return null;

            sfieldPath = token;
            GetNextField(buffer, scondition, ref index, length);
            token = buffer.ToString();
            string sToken = token.ToUpper();
            // Only EXISTS may end the string, because every other operator needs a value after it.
            if (index >= length && sToken != "EXISTS") return null;
            // "and" is accepted in any case because sToken is upper-cased. The ampersand forms are
            // checked against the original token.
            if (sToken == "AND" || token == "&" || token == "&&")
            {
                GetNextField(buffer, scondition, ref index, length);
                sMask = buffer.ToString();
                if (index >= length) return null;

                GetNextField(buffer, scondition, ref index, length);
                token = buffer.ToString();
                sToken = token.ToUpper();
                if (index >= length && sToken != "EXISTS") return null;
            }


            // An operator token that is not recognised leaves conditionOperator as NotSpecified,
            // but the value is still read and the condition is returned.
            switch (sToken)
            {
                default: break;

                // EXISTS returns at once with an empty value and ignores any text after it.
                case "EXISTS":
                    conditionOperator = ConditionOperator.EXISTS;
                    return new TestCondition(conditionOperator, sfieldPath, sValue, sMask);

                case "!=":
                case "NE": conditionOperator = ConditionOperator.NE; break;

                case "<=":
                case "LE": conditionOperator = ConditionOperator.LE; break;

                case ">=":
                case "GE": conditionOperator = ConditionOperator.GE; break;


                case "LT":
                case "<": conditionOperator = ConditionOperator.LT; break;

                case "GT":
                case ">": conditionOperator = ConditionOperator.GT; break;

                case "EQ":
                case "==":
                case "=": conditionOperator = ConditionOperator.EQ; break;
            }

            // Quoted text is read whole, including spaces. For "Name = 'a b'" this yields a b,
            // with the single quotes dropped. Double quotes stay in the value.
            GetNextField(buffer, scondition, ref index, length);
            sValue = buffer.ToString();


            return new TestCondition(conditionOperator, sfieldPath, sValue, sMask);

        }

        /// <summary>
        /// Field can be string before a space, or between single or double quotes.  Extracts the field but not the ending space or quote.
        /// If the field starts with double quote, the double quote is include at the front.  If ends with double quote, that is included.
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="name"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        private static void GetNextField(StringBuilder buffer, string name, ref int start, int end)
        {
            // Reads one token from start, and on return start points at the next unread character.
            // end is exclusive and is the string's length.
            buffer.Clear();
            int index = start;
            // A quote value of ' ' means the token is unquoted. Otherwise it holds the opening
            // quote character that will end the token.
            char quote = ' ';
            bool bReading = false;
            // bInEqual marks that the token being read is made of operator characters (=, < or >).
            bool bInEqual = false;

            for (; index < end; ++index)
            {
                // If we're reading an operator...
                if (bInEqual)
                {
                    // The first character that is not an operator character ends an operator
                    // token, so ">=" followed by a space or a digit returns ">=".
                    if ((name[index] != '=') && (name[index] != '<') && name[index] != '>')
                    {
                        start = index;
                        return;
                    }
                }

                if ((name[index] == '=') || (name[index] == '<') || name[index] == '>')
                {
                    // An operator character ends a word already being read, so "Speed>=10" still
                    // splits into Speed, >= and 10.
                    if (bReading && !bInEqual)
                    {
                        start = index;
                        return;
                    }

                    buffer.Append(name[index]);
                    bReading = true;
                    bInEqual = true;
                    continue;
                }
                else if (name[index] == '&')
                {
                    // Ampersands form their own token only when nothing has been read yet, and the
                    // whole run is consumed, so "&&" gives one token. An ampersand in the middle
                    // of a word ends the word and is left for the next call.
                    if (!bReading) while (index < end && name[index] == '&')
                        {
                            buffer.Append('&');
                            ++index;
                        }
                    start = index;
                    return;
                }
                else if (name[index] == ' ')
                {
                    // Spaces before a token are skipped.
                    if (!bReading) continue;
                    // An unquoted token ends at a space, and the following spaces are consumed so
                    // the next call starts on the next token. Inside quotes, spaces fall through
                    // and are kept.
                    if (quote == ' ')
                    {
                        while (index < end && name[index] == ' ') ++index;
                        start = index;
                        return;
                    }
                }
                else if (name[index] == '\'')
                {
                    if (bReading)
                    {
                        if (quote == '\'')
                        {
                            // The closing single quote is consumed but not stored in the buffer.
                            start = index + 1;
                            return;
                        }
                        else if (quote == ' ')
                        {
                            // A quote character found inside an unquoted word ends that word and
                            // is left for the next call.
                            start = index;
                            return;
                        }
                    }
                    else
                    {
                        quote = '\'';
                        bReading = true;
                        continue;
                    }
                }
                else if (name[index] == '\"')
                {
                    if (bReading)
                    {
                        if (quote == '\"')
                        {
                            // The closing double quote is both stored and consumed, so
                            // double-quoted tokens keep both quotes.
                            buffer.Append(name[index]);
                            start = index + 1;
                            return;
                        }
                        else if (quote == ' ')
                        {
                            start = index;
                            return;
                        }
                    }
                    else
                    {
                        buffer.Append(name[index]);
                        quote = '\"';
                        bReading = true;
                        continue;
                    }
                }
                // Any other character, and a space inside quotes, is part of the token.
                buffer.Append(name[index]);
                if (!bReading) bReading = true;
            }

            // If the string's last character is not the open quote, it is appended. This adds a
            // closing quote to a token that was never closed.
            if (quote.Equals('\"') && name[name.Length - 1] != quote)
            {
                buffer.Append(quote);
            }
            else if (quote.Equals('\'') && name[name.Length - 1] != quote)
            {
                buffer.Append(quote);
            }
        }

        /// <summary>
        /// The node's text content becomes Value, so a value can come from the element text as well
        /// as from the value attribute.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            this.Value = reader.Reader.Value;
            return false;
        }

        /// <summary>
        /// Attribute names are matched without regard to case, and unknown names are ignored.
        /// </summary>
        public void ScanAttributes(string name, string value)
        {
            switch (name.ToLower())
            {
                case "operator":
                case "type":
                    // parse attributes.
                    ConditionOperator eOperator = ConditionOperator.NotSpecified;
                    // An operator string that cannot be parsed leaves the current Operator
                    // unchanged.
                    if (ConditionOperatorClass.TryParse(value, ref eOperator))
                        Operator = eOperator;
                    break;

                case "field_path":
                case "field":
                    FieldPath = value;
                    break;

                case "bit_mask":
                case "mask":
                    Mask = value;
                    break;

                case "value":
                    Value = value;
                    break;
            }
        }

        /// <summary>
        /// Used by TestConditionCollection.SetOriginalValues, so that the snapshot does not change
        /// when a live condition is later edited.
        /// </summary>
        public TestCondition Clone()
        {
            return new TestCondition(this.Operator, this.FieldPath, this.Value, this.Mask);
        }

        /// <summary>
        /// Produces shorthand text such as "Speed &amp; M &gt;= 10". EXPRESSION returns only Value,
        /// and operators that are not handled show as "??".
        /// </summary>
        public override string ToString()
        {
            string soperator;
            switch (Operator)
            {
                default: soperator = "??"; break;
                case ConditionOperator.EQ: soperator = "="; break;
                case ConditionOperator.LT: soperator = "<"; break;
                case ConditionOperator.GT: soperator = ">"; break;
                case ConditionOperator.LE: soperator = "<="; break;
                case ConditionOperator.GE: soperator = ">="; break;
                case ConditionOperator.NE: soperator = "!="; break;
                case ConditionOperator.EXISTS: return FieldPath + " EXISTS";
                case ConditionOperator.EXPRESSION: return Value;
            }
            if (string.IsNullOrWhiteSpace(Mask))
                return string.Format("{0} {1} {2}", FieldPath, soperator, Value);
            return string.Format("{0} & {1} {2} {3}", FieldPath, Mask, soperator, Value);
        }

        /// <summary>
        /// All four fields must match exactly. Strings are compared ordinally, so a null string and
        /// an empty string count as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            TestCondition c2 = obj as TestCondition;
            if (c2 == null) return false;
            if (FieldPath != c2.FieldPath) return false;
            if (Operator != c2.Operator) return false;
            if (Mask != c2.Mask) return false;
            if (Value != c2.Value) return false;
            return true;
        }

        /// <summary>
        /// Adds the hashes of the fields, with null and empty strings adding 0. Equal conditions
        /// give equal sums, which keeps this consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int ret = 0;
            if (!(string.IsNullOrEmpty(FieldPath))) ret += FieldPath.GetHashCode();
            ret += Operator.GetHashCode();
            if (!(string.IsNullOrEmpty(Mask))) ret += Mask.GetHashCode();
            if (!(string.IsNullOrEmpty(Value))) ret += Value.GetHashCode();
            return ret;
        }
    }

    /// <summary>
    /// TestConditionCollection write XML is used to inject the pass condition collection into the output 
    /// XML configuration file.
    /// </summary>
    public class TestConditionCollection : IXmlReader, IEnumerable<TestCondition>
    {
        /// <summary>
        /// The current conditions, in order.
        /// </summary>
        private readonly List<TestCondition> _list = new List<TestCondition>();
        /// <summary>
        /// The snapshot that HasChanged compares against. It is filled by SetOriginalValues or from
        /// orig_cond elements.
        /// </summary>
        private readonly List<TestCondition> originalConditions = new List<TestCondition>();

        /// <summary>
        /// Compares the two lists position by position using TestCondition.Equals, so reordering
        /// the same conditions also counts as a change.
        /// </summary>
        public bool HasChanged
        {
            get
            {
                if (_list.Count != originalConditions.Count) return true;
                for (int i = _list.Count; --i >=0;)
                {
                    if (!_list[i].Equals(originalConditions[i])) return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Replaces the snapshot with clones of the current conditions.
        /// </summary>
        public void SetOriginalValues()
        {
            originalConditions.Clear();
            foreach (var condition in _list)
            {
                originalConditions.Add(condition.Clone());
            }
        }

        public TestConditionCollection()
        {
        }

        /// <summary>
        /// AddRange copies the references, so both collections share the same TestCondition
        /// objects. The snapshot is not copied and starts empty.
        /// </summary>
        public TestConditionCollection(TestConditionCollection conditions)
        {
            _list.AddRange(conditions);
        }

        internal void Add(TestCondition condition)
        {
            _list.Add(condition);
        }

        /// <summary>
        /// Element text is routed by name: "condition" goes to the current list and "orig_cond"
        /// goes to the snapshot. A null result from ReadClassData is skipped.
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("condition"))
            {
                TestCondition condition = reader.ReadClassData<TestCondition>(NodeName);
                if (condition != null) _list.Add(condition);
            }
            else if (NodeName.Equals("orig_cond"))
            {
                TestCondition condition = reader.ReadClassData<TestCondition>(NodeName);
                if (condition != null) originalConditions.Add(condition);
            }
            else return false;
            return true;
        }

        /// <summary>
        /// Write conditions to the XML stream.
        /// </summary>
        /// <param name="writer"></param>
        public void WriteXml(XmlWriter writer, string localName)
        {
            writer.WriteStartElement(localName);
            foreach (var condition in _list)
            {
                condition.WriteXml(writer, "condition");
            }
            // orig_cond elements carry the original snapshot, so HasChanged reads the same after a reload.
            foreach (var condition in originalConditions)
            {
                condition.WriteXml(writer, "orig_cond");
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Write to the XML stringBuilder
        /// </summary>
        /// <param name="Xml"></param>
        /// <param name="depth"></param>
        public void WriteXml(System.Text.StringBuilder Xml, int depth)
        {
            Xml.Append("\r\n");
            // The wrapper is indented by depth spaces, while each child is indented by (depth + 1)
            // * 2 spaces. Only the current conditions are written here, not the snapshot.
            if (depth > 0) Xml.Append(new string(' ', depth));
            Xml.Append(string.Format("<pass_condition>"));
            foreach (var condition in _list)
            {
                condition.WriteXml(Xml, depth + 1);
            }
            Xml.Append("\r\n");
            if (depth > 0) Xml.Append(new string(' ', depth));
            Xml.Append(string.Format("</pass_condition>"));
        }


        /// <summary>
        /// Write to the XML stringBuilder
        /// </summary>
        /// <param name="Xml"></param>
        public void WriteToeXpress(System.Text.StringBuilder Xml)
        {
            // Puts each condition on its own line, adding a CRLF only when the builder already has
            // text.
            foreach (var condition in _list)
            {
                if (Xml.Length > 0) Xml.Append("\r\n");
                condition.WriteToeXpress(Xml);
            }
        }



        public IEnumerator<TestCondition> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }


        /// <summary>
        /// Parse conditions passed in as a string.  If strating with "<" it is interpretted as an XML string.  
        /// Otherwise it is shorthand format with each condition on a separate line.
        /// </summary>
        /// <param name="sconditions"></param>
        /// <returns></returns>
        public static TestConditionCollection ParseConditionsAttribute(string sconditions)
        {
            // Trim out white space
            string trim = sconditions.Trim();
            // An input that starts with '<' after trimming is treated as XML.
            if(trim.StartsWith('<'))
                // This is an XML string 
                return ParseXmlConditions(trim);
            // Shorthand format with a condition on each line
            return ParseShorthandConditions(trim);
        }

        private static TestConditionCollection ParseShorthandConditions(string sconditions)
        {
            // Each '\r' becomes '\n', and RemoveEmptyEntries drops the blank entries this leaves,
            // so "a = 1\r\nb = 2" splits into two lines. Lines that ParseCondition rejects are
            // dropped without error.
            string[] lines = sconditions.Replace('\r', '\n').Replace("\n\n", "\n").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            TestConditionCollection conditons = new TestConditionCollection();
            foreach (string line in lines)
            {
                TestCondition condition = TestCondition.ParseCondition(line);
                if (condition != null)
                {
                    conditons.Add(condition);
                }
            }
            return conditons;
        }

        private static TestConditionCollection ParseXmlConditions(string xml)
        {
            // Wrapping the fragment in a pass_condition root lets several sibling condition
            // elements load as one document.
            string template = "<pass_condition>" + xml + "</pass_condition>";
            return MlReader.LoadDetailType<TestConditionCollection>("pass_condition", template, null);
        }


    }

}
