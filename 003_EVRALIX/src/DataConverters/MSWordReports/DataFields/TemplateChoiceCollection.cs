/*
 * Picks the TemplateChoice that applies to a given object. For item templates it compares an
 * attribute value with each choice's Value; for isolation steps it goes by the step's execution
 * type. The first matching choice in list order wins, and null means none applies.
 */
using System.Collections.Generic;
using EVRALIX.DataConverters.MSWordReports.Enums;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Design;

namespace EVRALIX.DataConverters.MSWordReports.DataFields
{
	/// <summary>
	/// Implements a collection of TemplateChoice objects.
	/// </summary>
	public class TemplateChoiceCollection
	{
		private string _value;

		/// <summary>
		/// Name of the item attribute whose value ItemTemplate lookups compare against.
		/// </summary>
		public string ValueSelector
		{
			get { return _value; }
			set {  _value = value; }
		}

		public TemplateChoiceCollection()
        { }

		private readonly List<TemplateChoice> _list = new List<TemplateChoice>();

		/// <summary>
		/// Returns null when the object is not of the type the template kind expects, when the
		/// attribute is missing, for End steps and for any other template type.
		/// </summary>
		public TemplateChoice? GetTemplateForChoice(TemplateType type, object templateObject)
		{
			switch(type)
			{
				case TemplateType.ItemTemplate:
					if(templateObject is Item item)
                    {
						var attribute = item.Attributes.FindAttibuteByName(this._value);
						if (attribute == null)
							return null;
						// Compared as text: a choice's Value must equal the attribute's ToString
						// output exactly.
						var strValue = attribute.ToString();

						foreach(var tem in this._list)
                        {
							if (tem.ChoiceType == ChoiceTemplateType.AttributeValue && tem.Value == strValue)
								return tem;
                        }
                    }
					break;

				case TemplateType.IsolationStepsTemplate:
					if(templateObject is AbstractStep step)
                    {
						switch(step.Execution.ExecutionType)
						{
							case ExecutionType.End:
								break;
							case ExecutionType.Test:
								foreach (var tem in this._list)
								{
									if (tem.ChoiceType == ChoiceTemplateType.TestStep)
										return tem;
								}
								break;
							case ExecutionType.DiagnosticProcedure:
								foreach (var tem in this._list)
								{
									if (tem.ChoiceType == ChoiceTemplateType.DiagnosticProcedureStep)
										return tem;
								}
								break;
							case ExecutionType.MaintenanceProcedure:
								foreach (var tem in this._list)
								{
									if (tem.ChoiceType == ChoiceTemplateType.FaultGroupStep)
										return tem;
								}
								break;
						}
                    }
					break;
			}
			return null;
		}
	}
}
