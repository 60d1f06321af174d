using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using EVRALIX.Serialization;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	/// <summary>
	/// One branch of a decision switch: a key, optional hex mask, operator and value, plus the
	/// Original copies used to tell whether the branch was edited since the last save.
	/// </summary>
	public class DecisionPath : PathNode
	{
		public override void SetOriginalValues()
		{
			base.SetOriginalValues();
			// Snapshot taken after a load or save so HasChanged compares against what is on disk.
			OriginalKey = Key;
			OriginalOperator = Operator;
			OriginalMask = Mask;
			OriginalOutcome = Outcome;
			OriginalValue = Value;
		}
		private string OriginalKey = string.Empty;
		private DecisionOperator OriginalOperator = DecisionOperator.DEFAULT;
		private string OriginalMask = string.Empty;
		private string OriginalValue = string.Empty;
		private string OriginalOutcome = string.Empty;

		/// <summary>
		/// Written first by WriteChildFields; ReadChildFields reads and skips it, so the field
		/// layout after it must not change without a reader that checks it.
		/// </summary>
		private static readonly short FILEVER = 100;
		
		#region Private Member Variables and Accessor Methods



		/// <summary>
		/// The optional key field: a field in the SRU output packet.
		/// </summary>
		public string Key { get; set; } = string.Empty;

		/// <summary>
		/// An operator code.
		/// </summary>
		public DecisionOperator Operator { get; set; } = DecisionOperator.DEFAULT;

		/// <summary>
		/// A string containing a bit mask, this is used in combination with the
		/// <see cref="Key"/> field. The mask is comprised of a string of hexadecimal
		/// digits.  There may be leading and trailing zeros.
		/// </summary>
		public string Mask { get; set; } = string.Empty;

		/// <summary>
		/// This is a alarm code defined in a requirements specification. This is a
		/// string of characters such as "BIT 12" or "TEST 17".
		/// </summary>
		public string Outcome { get; set; } = string.Empty;

		/// <summary>
		/// A value to be compared with the passed <see cref="Key"/>.
		/// The operator of the comparison is set with <see cref="Operator"/>.
		/// </summary>
		public string Value { get; set; } = string.Empty;

		public override PathType PathType
		{
			get { return PathType.Decision;}
		}

		/// <summary>
		/// True if the next node, key, operator, mask or value differ from
		/// their original values.
		/// </summary>
		public override bool HasChanged
		{
			get
			{
				// Outcome is left out of this comparison, so editing only the outcome does not
				// mark the node changed.
				return NextNodeID != OriginalNextNodeID
					|| Key != OriginalKey
					|| Operator != OriginalOperator
					|| Mask != OriginalMask
					|| Value != OriginalValue;
			}
		}

		#endregion
		/// <summary>
		/// Construct a <see cref="DecisionPath"/> with no parameters.
		/// </summary>
		public DecisionPath()
		{
		}


        /// <summary>
        /// Construct a <see cref="DecisionPath"/> with specified values
        /// for name, key, mask, operator and value.
        /// </summary>
        /// <param name="key">A decision key, conditional will be resolved from
        /// the value of the response of the interpreted CIU to the specified key.</param>
        /// <param name="mask">A mask may accompany the key, to include only a subset
        /// of the response packet in the evaluation.</param>
        /// <param name="eOperator">How to interpret the resolved key, for example
        /// does it exist or is it equal to the specified value.</param>
        /// <param name="value">A field for a value</param>
        public DecisionPath(string key, string mask, DecisionOperator eOperator, string value) : base(PathType.Decision)
		{
			Key = key;
			Mask = mask;
			Operator = eOperator;
			Value = value;
			// The Original fields are set to empty, so a node built here reports HasChanged as
			// soon as any field is set.
			OriginalKey = OriginalMask = OriginalValue = string.Empty;
			OriginalOperator = DecisionOperator.DEFAULT;
		}

        /// <summary>
        /// Construct a Path node with specified values
        /// for name, key, mask, operator, value, path name and next node name.
        /// </summary>
        /// <param name="key">A decision key, conditional will be resolved from
        /// the value of the response of the interpreted CIU to the specified key.</param>
        /// <param name="mask">A mask may accompany the key, to include only a subset
        /// of the response packet in the evaluation.</param>
        /// <param name="eOperator">How to interpret the resolved key, for example
        /// does it exist or is it equal to the specified value.</param>
        /// <param name="value">A field for a value</param>
        /// <param name="nextNodeName">The name of the next node to be evaluated if this
        /// decision results in the choosing of the receiver node. This should be placed
        /// in the <see cref="DASH_Shape.NextNodeID"/> field.</param>
        public DecisionPath(string key, string mask, DecisionOperator eOperator, string value, Guid nextNodeName) : base(PathType.Decision, nextNodeName)
		{
			Key = key;
			Mask = mask;
			Operator = eOperator;
			Value = value;
			OriginalKey = OriginalMask = OriginalValue = string.Empty;
			OriginalOperator = DecisionOperator.DEFAULT;
		}

		/// <summary>
		/// Copies current and original values so a clone reports the same change state as its
		/// source.
		/// </summary>
		DecisionPath(DecisionPath node) : base(node)
		{
			Key = node.Key;
			Mask = node.Mask;
			Operator = node.Operator;
			Value = node.Value;
			Outcome = node.Outcome;
			OriginalKey = node.OriginalKey;
			OriginalMask = node.OriginalMask;
			OriginalOperator = node.OriginalOperator;
			OriginalValue = node.OriginalValue;
			OriginalOutcome = node.OriginalOutcome;
		}
		public override PathNode Clone()
		{
			return new DecisionPath(this);
		}

		#region Xml Import and Export Functions

		/// <summary>
		/// Write the node to the passed buffer in a form that can be exported
		/// to an Excel 2003 XML spreadsheet.  The format for the string written
		/// is specified in the class notes for <see cref="DecisionPath"/>.
		/// </summary>
		/// <param name="Xml">The buffer to write to.</param>
		public override void WriteXml(XmlWriter writer)
		{
			writer.WriteStartElement("decision_path");
			// Attributes follow the operator: comparisons write value, field_path and a mask when
			// one is set, EXISTS writes only the key, EXPRESSION only the value, and DEFAULT
			// writes no attributes, only the type.
			switch (Operator)
            {
				case DecisionOperator.EQ:
				case DecisionOperator.LT:
				case DecisionOperator.GT:
				case DecisionOperator.LE:
				case DecisionOperator.GE:
				case DecisionOperator.NE:
					writer.WriteAttributeString("value", Value);
					writer.WriteAttributeString("field_path", Key);
					if (!string.IsNullOrWhiteSpace(Mask))
					{
						writer.WriteAttributeString("mask", Mask);
					}
					break;
				case DecisionOperator.EXISTS:
					writer.WriteAttributeString("field_path", Key);
					break;
				case DecisionOperator.EXPRESSION:
					writer.WriteAttributeString("value", Value);
					break;
            }
			writer.WriteAttributeString("type", DecisionOperatorClass.ToXmlString(Operator));

			// The element text is the next node's Guid, so the branch target is held in content,
			// not in an attribute.
			writer.WriteValue(NextNodeID.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Write the node to the passed buffer in a form that can be exported
		/// to an Excel 2003 XML spreadsheet.  The format for the string written
		/// is specified in the class notes for <see cref="DecisionPath"/>.
		/// </summary>
		/// <param name="Xml">The buffer to write to.</param>
		public override void WriteXml(StringBuilder Xml, int depth)
		{
			// Each element goes on a new line, indented two spaces per depth level; depth 0 gets
			// no indent.
			Xml.Append("\r\n");
			if (depth > 0)
				Xml.Append(new string(' ', depth * 2));

			Xml.Append("<decision_path");
			switch (Operator)
			{
				case DecisionOperator.EQ:
				case DecisionOperator.LT:
				case DecisionOperator.GT:
				case DecisionOperator.LE:
				case DecisionOperator.GE:
				case DecisionOperator.NE:
					// Values are escaped and inserted between single quotes.
					Xml.AppendFormat(" value='{0}'", SecurityElement.Escape(Value));
					Xml.AppendFormat(" field_path='{0}'", SecurityElement.Escape(Key));
					if ( !string.IsNullOrWhiteSpace( Mask ) )
						Xml.AppendFormat(" mask='{0}'", SecurityElement.Escape(Mask));
					break;
				case DecisionOperator.EXISTS:
					Xml.AppendFormat(" field_path='{0}'", SecurityElement.Escape(Key));
					break;
				case DecisionOperator.EXPRESSION:
					Xml.AppendFormat(" value='{0}'", SecurityElement.Escape(Value));
					break;
			}
			Xml.AppendFormat(" type='{0}'", DecisionOperatorClass.ToXmlString(Operator));
			// Inner format string has no placeholders left, so the outer AppendFormat only copies
			// it through.
			Xml.AppendFormat(string.Format(">{0}</decision_path>", NextNodeID.ToString()));
		}

		/// <summary>
		/// Specialized initialization for an XmlReader.
		/// </summary>
		/// <param name="reader">The reader to use to initialize this instance.</param>
		public override void InitializeReader(MlReader reader)
		{
			// Set before base processing so the base reader sees this node as a decision path.
			PathType = PathType.Decision;
			base.InitializeReader(reader);
		}

		/// <summary>
		/// Import a named element from an XML document.
		/// </summary>
		/// <param name="name">The name of the XML element</param>
		/// <param name="value">The string value of the element.</param>
		public override void ScanAttributes(string name, string value)
		{
			// Attribute names are matched case-insensitively; "field_path" and "key", and
			// "bit_mask" and "mask", are treated as the same.
			string s = name.ToLower();
			switch(s)
			{
				case "operator":
					DecisionOperator eOperator = DecisionOperator.DEFAULT;
					// An unknown operator text leaves the current Operator unchanged.
					if (DecisionOperatorClass.TryParse(value, ref eOperator))
						Operator = eOperator;
					break;
				case "field_path":
				case "key":
					Key = value;
					break;
				case "bit_mask":
				case "mask":
					Mask = value;
					break;
				case "value":
					Value = value;
					break;
				case "outcome":
					Outcome = value;
					break;
			}
		}
		#endregion

		#region Fex Import and Export Methods

		/// <summary>
		/// Write the node to the passed buffer in a form that can be exported
		/// to or imported from an Excel 2003 XML spreadsheet.
		/// The format is as follows.
		/// <code>
		/// 	EXISTS 'key'
		/// 	key eOperator 'mask'
		/// 	key eOperator value
		/// </code>
		/// </summary>
		/// <param name="Xml">The buffer to write to.</param>
		public void WriteToExcel(StringBuilder Xml)
		{
			// Produces one of three forms: " DEFAULT ", an EXISTS or EXPRESSION attribute pair, or
			// "'key' & 'mask' op 'value'" with empty parts left out.
			if(Operator  == DecisionOperator.DEFAULT)
				Xml.Append(" DEFAULT ");
			else
			if(Operator == DecisionOperator.EXISTS)
				Xml.AppendFormat("field_path='{0}' type='EXISTS'",Key);
			else
			if(Operator == DecisionOperator.EXPRESSION)
				Xml.AppendFormat("value='{0}' type='EXPRESSION'", Value);
			else
			{
				if(!string.IsNullOrWhiteSpace( Key ))
					Xml.AppendFormat("'{0}'", Key);

				if(!string.IsNullOrWhiteSpace( Mask ))
				{
					// The length test is on the whole buffer, so text already in Xml before this
					// call also causes the separator.
					if(Xml.Length > 0)
						Xml.Append(" & ");
					Xml.AppendFormat("'{0}'", Mask);
				}

				switch(Operator)
				{
					case DecisionOperator.EQ:
						Xml.Append(" = ");
						break;
					case DecisionOperator.LT:
						Xml.Append(" < ");
						break;
					case DecisionOperator.GT:
						Xml.Append(" > ");
						break;
					case DecisionOperator.LE:
						Xml.Append(" <= ");
						break;
					case DecisionOperator.GE:
						Xml.Append(" >= ");
						break;
					case DecisionOperator.NE:
						// NE writes its mnemonic, which the parser reads back as NE.
						Xml.Append(" NE ");
						break;
				}

				if(!string.IsNullOrWhiteSpace( Value))
				{
					if(Xml.Length > 0)
						Xml.Append(' ');
					Xml.AppendFormat("'{0}'",Value);
				}
			}
		}


		/// <summary>
		/// Import a decision statement.  Set this instance's decision fields from
		/// the fields of the passed strings. The assumptions are:
		/// <list type="bullet">
		/// <item>
		/// This method is being called from
		/// <see cref="PathListNode.ImportFromExcelSpreadsheet(Excel.Application,string)"/>
		/// however this class is not aware of Excel.
		/// </item>
		/// <item>
		/// The reason for passing the name of the decision node is to trap the string
		/// 'Default'. In this case the default operator is set.
		/// </item>
		/// <item>
		/// The data passed in the description parameter is a lsit of items that
		/// of the form:
		/// <code>
		/// EXISTS 'field_path'
		/// 'field_path' eOperator 'bit_mask'
		/// 'field_path' eOperator value
		/// </code>
		/// where
		/// <list type="bullet">
		///	<item><code>EXISTS</code>	    Set to <see cref="DecisionOperator.EXISTS"/></item>
		///	<item><code>field_path</code>	Interpreted as the decision's <see cref="Key"/>.</item>
		///	<item><code>bit_mask</code>	    Interpreted as the decision's <see cref="Mask" />.
		///	<see cref="Mask"/> is always set, it is set to an empty string if there is no bit mask.</item>
		///	<item><code>eOperator</code>	Interpreted as the decision's <see cref="Operator"/>, it can
		///	consist of.
		///	<list type="bullet">
		///		<item><code>==	0x0c		DecisionOperator.EQ</code></item>
		///		<item><code><	0x06		DecisionOperator.Lt</code></item>
		///		<item><code>>	0x07		DecisionOperator.GT</code></item>
		///		<item><code><=	0x0e		DecisionOperator.LE</code></item>
		///		<item><code>>=	0x0f		DecisionOperator.GE</code></item>
		///		<item><code>!=	0x0d		DecisionOperator.NE</code></item>
		///	</list>
		/// </item>
		///	<item><code>value</code>		Interpreted as the decision's <see cref="Value"/>.</item>
		///	</list>
		///	</item>
		///	</list>
		/// </summary>
		/// <param name="name">The name of the decision node.
		/// This is expected to be a string of the form:
		/// <code>node_number.path_number.decision_name.</code>
		/// </param>
		/// <param name="description">The description containing the decision instructions
		/// to be imported.</param>
		public static DecisionPath ParseDecision(string name, string description)
		{
			// Returns null for blank input and whenever the text ends before an operator is found.
			if(string.IsNullOrWhiteSpace(name))
				return null;


			StringBuilder sb = new StringBuilder(name.Length);;
			string key = string.Empty;
			string mask = string.Empty;
			string valueText = string.Empty;
			DecisionOperator eOperator = DecisionOperator.DEFAULT;

			int start = 0;
			// end is one past the last index; GetNextField stops before end.
			int end = name.Length;

			GetNextField(sb, name, ref start, end);
			if(start >= end)
				return null;
			string value = sb.ToString();
			string upper = value.ToUpper();

			// An EXPRESSION statement keeps the whole description as its value, with no key or
			// operator parsing.
			if(upper.Equals("EXPRESSION"))
			{
				eOperator = DecisionOperator.EXPRESSION;
				valueText= description;
			}
			else
			{
				key = value;

				GetNextField(sb, name, ref start, end);
				if(start >= end)
					return null;
				value = sb.ToString();
				upper = value.ToUpper();

                // Check for the optional bit mask string.
                if (value == "AND" || value == "&" || value == "&&")
                {
                    // start already points past the separator, so the mask is read next.
                    end = name.Length;

                    // Grab the mask.
                    GetNextField(sb, name, ref start, end);
                    if (start >= end)
                        return null;
                    mask = sb.ToString();

                    GetNextField(sb, name, ref start, end);
                    if (start >= end)
                        return null;
                    value = sb.ToString();
                    upper = value.ToUpper();
                }

				// A token that matches no case keeps the operator at DEFAULT, yet the parse still
				// returns a node.
				switch( upper)
				{
					// This is here for convenience, 'EXISTS' is always
					// proceeded with output of a test response for a given key.
					case "EXISTS":
						eOperator = DecisionOperator.EXISTS;
						// EXISTS returns at once; no value field is read after it.
						return new DecisionPath(key, mask, eOperator, valueText);

					case "!=":
					case "NE":
						eOperator = DecisionOperator.NE;
						break;

					case "<=":
					case "LE":
						eOperator = DecisionOperator.LE;
						break;

					case "GE":
					case ">=":
						eOperator = DecisionOperator.GE;
						break;

					case "LT":
					case "<":
						eOperator = DecisionOperator.LT;
						break;

					case "GT":
					case ">":
                        eOperator = DecisionOperator.GT;
                        break;

					case "EQ":
					case "==":
					case "=":
						eOperator = DecisionOperator.EQ;
						break;
				}
				GetNextField(sb, name, ref start, end);
				valueText = sb.ToString();
			}

			return new DecisionPath(key, mask, eOperator, valueText);
		}

		/// <summary>
		/// A static method for parsing imput strings.
		/// Get either the next word, a bracketed string or quoted string from the
		/// passed string. Which item is selected depends upon the context.
		/// <list type="bullet">
		/// <item>If no operator is being input the words input up until a break 
		/// character will be returned.</item>
		/// <item>If an operator is being input, only the operator symbols:
		///	<code>
		/// =  Equals
		/// <  Less Than
		/// >  Greater Than
		/// !  Not
		/// </code>
		/// will be returned.</item>
		/// </list>
		/// this function allows for decision statements like the following to be
		/// interpreted correctly:
		/// 
		/// <code>key==value</code>
		/// 
		/// and all of their equally valid variations.
		/// </summary>
		/// <param name="buffer">A StringBuilder used to contain the results
		/// of this parsing.</param>
		/// <param name="name">A string containing the input string to parse.
		/// This is expected to be the name or description of a Path
		/// decision shape.</param>
		/// <param name="start">The starting index into the name string
		/// to parse. After this function is called this reference will be
		/// updated to point to the subsequent character to be processed.</param>
		/// <param name="end">The position to stop testing at, this is
		/// usually the index of the last character in the string.</param>
		private static void GetNextField(StringBuilder buffer, string name, ref int start, int end)
		{
			// Tokenizer that reads one field starting at start and moves start past it: a word, a
			// quoted run, an ampersand run or an operator symbol. It reads from start to end - 1.
			buffer.Clear();
			bool QuotationsExist = false;
			char quote = ' ';
			bool isReading = false;
			bool inOperator = false;
			for (int index = start; index < end; index++)
			{
				// If we have not seen an operator yet we should only get the key
				// or value string.
				if (inOperator && name[index] != '=' && name[index] != '<' && name[index] != '>')
				{
					start = index;
					return;
				}

				if (name[index] == '=' || name[index] == '<' || name[index] == '>')
				{
					// An operator character after key text ends the key without consuming the
					// operator, so "key==value" splits at the '='.
					if (isReading && !inOperator)
					{
						start = index;
						return;
					}
					else
					{
						isReading = true;
						inOperator = true;
					}
				}
				else if (name[index] == '&')
				{
					if (!isReading)
					{
						// A run of ampersands is returned as one field, stopping at end.
						for (; index < end && name[index] == '&'; index++)
							buffer.Append('&');
					}
					start = index;
					return;
				}
				else if (name[index] == ' ')
				{
					// Spaces before the first character of a field are skipped.
					if (!isReading)
						continue;
					if (quote == ' ')
					{
						// Skip the run of spaces, stopping at end.
						for (; index < end && name[index] == ' '; index++) ;
						start = index;
						return;
					}
				}
				else if (name[index] == '\'')
				{
					if (isReading)
					{
						if (quote == '\'')
						{
							// A closing single quote is consumed and dropped; the opening quote is
							// never added to the buffer, so 'abc' yields abc.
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
						quote = '\'';
						isReading = true;
						continue;
					}
				}

				else if (name[index] == '"')
				{
					if (isReading)
					{
						if (quote == '"')
						{
							// Double quotes stay in the field, so "abc" is returned with its
							// quotes.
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
						quote = '"';
						isReading = true;
						continue;
					}
				}

				buffer.Append(name[index]);

				if (!isReading)
					isReading = true;
			}

			// Puts back a missing closing quote when the input ran out inside a quoted field whose
			// opening quote was kept in the buffer.
			if (quote.Equals('"') && buffer[buffer.Length - 1] != quote)
				buffer.Append(quote);
			else if (quote.Equals('\'') && buffer.Length > 0 && buffer[0] == quote)
				buffer.Append(quote);
		}
		#endregion Fex Import and Export Methods

		#region toString Methods

		/// <summary>
		/// Output a string in the form of a fex decision as bast_fex.exe expects
		/// '(keyfield & 'mask') operator value' or 'DEFAULT'
		/// </summary>
		/// <returns>A string buffer contianing the fex style output specified above.</returns>
		/// <remarks>
		/// Used for Excel output</remarks>
		public override string ToString()
		{
			string s;
			// Display text: "key op value", "key & mask op value", "key EXISTS", the raw
			// expression, or DEFAULT for any other operator.
			if(Operator == DecisionOperator.DEFAULT)
				return "DEFAULT";

			switch (Operator)
			{
				case DecisionOperator.EQ:
					s = "=";
					break;
				case DecisionOperator.LT:
					s = "<";
					break;
				case DecisionOperator.GT:
					s = ">";
					break;
				case DecisionOperator.LE:
					s = "<=";
					break;
				case DecisionOperator.GE:
					s = ">=";
					break;
				case DecisionOperator.NE:
					s = "!=";
					break;
				case DecisionOperator.EXISTS:
					return Key + " EXISTS";
				case DecisionOperator.EXPRESSION:
					return Value;
				default :
					return "DEFAULT";
			}
			if(string.IsNullOrWhiteSpace(Mask))
				return $"{Key} {s} {Value}";
			else
				return $"{Key} & {Mask} {s} {Value}";
		}

		#endregion
		#region File I/O

		/// <summary>
		/// Read all of the decision child specific node values from the reader.
		/// The values read here must be the exact opposite process from
		/// the <see cref="WriteChildFields(ProjectWriter)"/>.
		/// </summary>
		/// <param name="reader">The reader to extract the values from.</param>
		/// <remarks><para>
		/// The accessors to the field values encapsulated by this class should
		/// be used to set their values.
		/// </para><para>
		/// These accessors do not contain any side-effects, so any data are
		/// suitable.
		/// </para></remarks>
		protected override void ReadChildFields(ProjectReader reader)
		{
			// Skips the FILEVER written first by WriteChildFields; the version is not checked.
			reader.ReadInt16();
			Key = reader.ReadString();
			// The operator is stored as one byte, so DecisionOperator values must fit in a byte
			// and keep their numbers for saved files to load.
			Operator = (DecisionOperator)reader.ReadByte();
			Mask = reader.ReadString();
			Outcome = reader.ReadString();
			Value = reader.ReadString();
			OriginalKey = reader.ReadString();
			OriginalOperator = (DecisionOperator)reader.ReadByte();
			OriginalMask = reader.ReadString();
			OriginalOutcome = reader.ReadString();
			OriginalValue = reader.ReadString();
		}

		/// <summary>
		/// Write all of the DecisionPath specific node values from the writer.
		/// The values read here must be the exact opposite process from the
		/// <see cref="ReadChildFields(ProjectReader)"/>.  The file size
		/// of the written objects must be returned or follow on fields will not work.
		/// </summary>
		/// <param name="writer">The writer to extract the values from.</param>
		/// <remarks><para>
		/// The accessors to the field values encapsulated by this class should
		/// be used to set their values.
		/// </para><para>
		/// These accessors do not contain any side-effects, so any data are
		/// suitable.
		/// </para></remarks>
		protected override int WriteChildFields(ProjectWriter writer)
		{
			// Field order here must match ReadChildFields exactly: version, then current values,
			// then originals.
			writer.Write(FILEVER);
			int n = writer.WriteString(Key);
			writer.Write((byte)Operator);
			n += writer.WriteString(Mask)
				+ writer.WriteString(Outcome)
				+ writer.WriteString(Value)
				+ writer.WriteString(OriginalKey);
			writer.Write((byte)OriginalOperator);
			n += writer.WriteString(OriginalMask)
				 + writer.WriteString(OriginalOutcome)
				 + writer.WriteString(OriginalValue)
				 + 4;
			return n;
		}

        #endregion
	}

}
