using System;
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
	/// <summary>
	/// Switch shape whose outgoing branches are DecisionPath entries read from DecisionPath
	/// elements.
	/// </summary>
	public class DecisionSwitchNode : DASH_Shape
	{
		public override string TypeName
		{
			get { return "decision_switch";}
		}

		public override string HeaderText
		{
			get { return "{" + NodeID.ToString() + "}"; }
		}

		public override string DescriptionText
		{
			get { return string.Empty;}
		}

		public override DASHShapeType ShapeType
		{
			get { return DASHShapeType.DecisionSwitchShape;}
		}

		public override bool Import(MlReader reader, string NodeName)
		{
			// Path Node required
			if (NodeName.Equals("DecisionPath"))
			{
				// The "type" attribute decides the branch form: any operator other than DEFAULT
				// reads key and mask attributes and the value from the element text; DEFAULT reads
				// only the target Guid.
				DecisionOperator eOperator = DecisionOperatorClass.Parse( reader.ReadAttributeTextValue( "type"));
				string key;
				string mask;
				string valueExpression;
                key = mask = valueExpression = string.Empty;

				// See the writer for the interpretation behavior of these values.
				if (eOperator != DecisionOperator.DEFAULT)
				{
					// Standard decision node for keyfield <operator> value or
					// keyfield == 0x12341111
					if (reader.Reader.HasAttributes)
					{
						int count = reader.Reader.AttributeCount;
						string name;
						string value;
						for (int i = 0; i < count; ++i)
						{
							// Only "operator", "key" and "bit_mask" are taken; "field_path" and
							// "mask" are ignored in this import.
							reader.Reader.MoveToAttribute(i);
							name = reader.Reader.Name;
							value = reader.Reader.Value;
							if (name.Equals("operator"))
								eOperator = DecisionOperatorClass.Parse(value);
							else if (name.Equals("key"))
								key = value;
							else if (name.Equals("bit_mask"))
								mask = value;
							else if (name.Equals("outcome"))
							{
								// The outcome is not used here.
							}
						}
					}
					reader.Reader.MoveToContent();
					valueExpression = reader.ReadTextNodeValueWithWhiteSpace(NodeName);
					// This constructor sets no next node, so a non-default branch imported here is
					// created without a target.
					AddDecisionPath(new DecisionPath(key, mask, eOperator, valueExpression));
				}
				else
				{
					Guid nextID = reader.ReadGuidNodeValue(NodeName);
					AddDecisionPath(new DecisionPath(string.Empty, string.Empty, DecisionOperator.DEFAULT, string.Empty, nextID));
				}
			}
			else
				return false;
			return true;
		}

		public DecisionSwitchNode() : base()
		{
		}

        private DecisionSwitchNode(DecisionSwitchNode node) : base(node)
		{
        }

        public override DASH_Shape Clone()
		{
            return new DecisionSwitchNode(this);
		}
	}
}
