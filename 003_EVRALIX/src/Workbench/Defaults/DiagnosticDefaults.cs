/*
 * Holds project-wide diagnostic defaults and the text-formatting helpers that use them. The
 * constructor creates three child default objects. Their UpdateStateChanged events and every
 * value-changing setter here all set UpdateRequired, which raises this object's own event, so one
 * flag covers the whole tree. Import loads by writing fields directly, so it raises no change
 * event. WriteXml saves, letting each child write its own section. The static helpers expand
 * {name} placeholders, first from supplied parameters and then from attributes, into either one
 * string or a mixed list of text and RTF hyperlinks.
 */
using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Collections.Generic;
using EVRALIX.Xml;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Types;
using EVRALIX.Rtf;

namespace EVRALIX.Workbench.Defaults {
	public class DiagnosticDefaults : IXmlReader, IDisposable {
		public event EventHandler UpdateStateChanged;
		private void OnUpdateStateChanged(EventArgs e) {
			UpdateStateChanged?.Invoke(this, e);
		}
		#region IDisposable Methods
		//Implement IDisposable.
		public void Dispose() {
			Dispose(true);
			// Suppress finalization.
			GC.SuppressFinalize(this);
		}
		/// <summary>
		/// When disposing is true, removes every UpdateStateChanged subscriber, then unhooks this
		/// object's handler from each child before disposing it. Passing false does nothing.
		/// </summary>
		public void Dispose(bool disposing) {
			if(disposing) {
				// Clean up any Event Handlers
				if(UpdateStateChanged != null)
					foreach(EventHandler handler in UpdateStateChanged.GetInvocationList().Cast<EventHandler>())
						UpdateStateChanged -= handler;
				if(DefaultStepNames != null) {
					DefaultStepNames.UpdateStateChanged -= Child_UpdateStateChanged;
					DefaultStepNames.Dispose();
				}
				if(TestDefaults != null) {
					TestDefaults.UpdateStateChanged -= Child_UpdateStateChanged;
					TestDefaults.Dispose();
				}
				if(FaultGroupDefaults != null) {
					FaultGroupDefaults.UpdateStateChanged -= Child_UpdateStateChanged;
					FaultGroupDefaults.Dispose();
				}
			}
		}
		#endregion

		/// <summary>
		/// A name/value pair for one {name} placeholder. GetFormattedValues acts only on string and
		/// List&lt;object&gt; values, while GetFormatedValue hands any value to String.Format.
		/// </summary>
		internal struct ParamValues {
			public ParamValues(string parameter, object value) {
				_name = parameter;
				_value = value;
			}
			public string Parameter {
				get { return _name; }
				set { _name = value; }
			}
			public object Value {
				get { return _value; }
				set { _value = value; }
			}
			string _name;
			object _value;
		}

		private string _defaultLayout = String.Empty;
		private string _faultCodeAttribute = String.Empty;
		private bool _displaySuspectProbabilities = true;
		private int _defaultResultsID = -1;
		private bool _updateRequired = false;

		public DiagnosticDefaults() {
			DefaultStepNames = new DefaultStepNames(this);
			DefaultStepNames.UpdateStateChanged += Child_UpdateStateChanged;
			TestDefaults = new DefaultTestDescriptions(this);
			TestDefaults.UpdateStateChanged += Child_UpdateStateChanged;
			FaultGroupDefaults = new DefaultFaultGroupDescriptions(this);
			FaultGroupDefaults.UpdateStateChanged += Child_UpdateStateChanged;
		}

		private void Child_UpdateStateChanged(Object sender, EventArgs e) {
			UpdateRequired = true;
		}

		public string DefaultLayout {
			get { return _defaultLayout; }
			set {
				if(_defaultLayout == value)
					return;
				_defaultLayout = value;
				UpdateRequired = true;
			}
		}

		public string FaultCodeAttribute {
			get { return _faultCodeAttribute; }
			set {
				if(_faultCodeAttribute == value)
					return;
				_faultCodeAttribute = value;
				UpdateRequired = true;
			}
		}

		public bool DisplaySuspectProbabilities {
			get { return _displaySuspectProbabilities; }
			set {
				if(_displaySuspectProbabilities == value)
					return;
				_displaySuspectProbabilities = value;
				UpdateRequired = true;
			}
		}

		public int DefaultResultsID {
			get { return _defaultResultsID; }
			set {
				if(_defaultResultsID == value)
					return;
				_defaultResultsID = value;
				UpdateRequired = true;
			}
		}

		public DefaultStepNames DefaultStepNames { get; private set; }

		public DefaultTestDescriptions TestDefaults { get; private set; }

		public DefaultFaultGroupDescriptions FaultGroupDefaults { get; private set; }

		/// <summary>
		/// Raises UpdateStateChanged on every assignment, even when the value is false or
		/// unchanged.
		/// </summary>
		public bool UpdateRequired {
			get { return _updateRequired; }
			set {
				_updateRequired = value;
				OnUpdateStateChanged(EventArgs.Empty);
			}
		}


		/// <summary>
		/// Clears the flag without raising UpdateStateChanged.
		/// </summary>
		public void ResetUpdateRequired() {
			_updateRequired = false;
		}


		/// <summary>
		/// Returns true for a handled node name and false for any other. The flat step-name nodes
		/// go straight into DefaultStepNames' fields, bypassing its setters. Missing text values
		/// become empty strings.
		/// </summary>
		public bool Import(MlReader reader, string NodeName) {
			if(NodeName.Equals("DefaultLayout")) { _defaultLayout = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("FaultCodeAttribute")) { _faultCodeAttribute = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("DisplaySuspectProbabilities")) { _displaySuspectProbabilities = reader.ReadBooleanNodeValue(NodeName); return true; }
			if(NodeName.Equals("TestStepName")) { DefaultStepNames._testStepName = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("FaultGroupStepName")) { DefaultStepNames._faultGroupStepName = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("SingleOutcomeTestTitle")) { DefaultStepNames._singleOutcomeTestTitle = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("MultipleOutcomeTestTitle")) { DefaultStepNames._multipleOutcomeTestTitle = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("ProcedureOutcomeTestTitle")) { DefaultStepNames._diagnosticProcedureTitle = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("FaultGroupTitle")) { DefaultStepNames._faultGroupTitle = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("NoFaultsFoundTitle")) { DefaultStepNames._noFaultsFoundTitle = reader.ReadTextNodeValue(NodeName) ?? String.Empty; return true; }
			if(NodeName.Equals("DefaultStepNames")) { reader.ReadObjectData(DefaultStepNames, NodeName); return true; }
			if(NodeName.Equals("TestDefaults")) { reader.ReadObjectData(TestDefaults, NodeName); return true; }
			if(NodeName.Equals("FaultGroupDefaults")) { reader.ReadObjectData(FaultGroupDefaults, NodeName); return true; }
			if(NodeName.Equals("DefaultResultsID")) { _defaultResultsID = reader.ReadIntNodeValue(NodeName); return true; }
			return false;
		}

		/// <summary>
		/// The three children write their own sections between DisplaySuspectProbabilities and
		/// DefaultResultsID. The flat step-name nodes accepted by Import are not written here.
		/// </summary>
		public void WriteXml(XmlWriter writer) {
			writer.WriteStartElement("Defaults");
			writer.WriteElementString("DefaultLayout", _defaultLayout);
			writer.WriteElementString("FaultCodeAttribute", _faultCodeAttribute);
			writer.WriteElementString("DisplaySuspectProbabilities", _displaySuspectProbabilities.ToString());
			DefaultStepNames.WriteXml(writer);
			TestDefaults.WriteXml(writer);
			FaultGroupDefaults.WriteXml(writer);
			writer.WriteElementString("DefaultResultsID", _defaultResultsID.ToString());
			writer.WriteEndElement();
		}

		/// <summary>
		/// Returns an empty string for a null procedure or when no attribute has the name held in
		/// FaultCodeAttribute.
		/// </summary>
		public string GetFaultCodeValue(MaintenanceProcedure procedure) {
			if(procedure == null)
				return String.Empty;
			var attr = procedure.Attributes.FindAttibuteByName(_faultCodeAttribute);
			if(attr != null)
				return attr.ToString();
			return String.Empty;
		}


		/// <summary>
		/// Literal text collects in a buffer and is added as one string whenever an object piece
		/// must follow. A parameter match wins over an attribute of the same name. Unmatched names
		/// and empty {} pairs produce nothing. For example, "See {link} now", where attribute link
		/// holds an anchor, yields "See ", the hyperlink, then " now".
		/// </summary>
		internal static List<Object> GetFormattedValues(string formatString, ParamValues[] pvalues, AttributeCollection attrs) {
			var ret = new List<Object>();
			var len = formatString.Length;
			var stringBuf = new StringBuilder(250);
			for(int x = 0; x < len; ++x) {
				// If no '{' remains, or a '{' has no later '}', the rest is kept as literal text,
				// braces included, and the scan ends.
				int start = formatString.IndexOf('{', x);
				if(start >= 0) {
					int end = formatString.IndexOf('}', start);
					if(end >= 0) {
						if(x < start)
							stringBuf.Append(formatString.Substring(x, start - x));
						int nameLen = end - start;
						if(nameLen > 1) {
							var name = formatString.Substring(start + 1, end - start - 1);
							bool processed = false;
							foreach(var v in pvalues) {
								if(name.Equals(v.Parameter)) {
									// A string value is merged into the buffer. A List<object>
									// value flushes the buffer and then adds each element
									// separately. Any other value type is consumed with no output.
									var str = v.Value as string;
									if(str != null)
										stringBuf.Append(str);
									else if(v.Value is List<object>) {
										ret.Add(stringBuf.ToString());
										stringBuf.Clear();
										foreach(var o in (List<object>)v.Value)
											ret.Add(o);
									}
									processed = true;
									break;
								}
							}
							if(processed == false) {
								if(attrs != null) {
									var attr = attrs.FindAttibuteByName(name);
									if(attr != null) {
										if(stringBuf.Length > 0) {
											ret.Add(stringBuf.ToString());
											stringBuf.Clear();
										}
										foreach(var o in GetObjectListForAttribute(attr))
											ret.Add(o);
									}
								}
							}
						}
						x = end;
					}
					else {
						stringBuf.Append(formatString.Substring(x));
						break;
					}
				}
				else {
					stringBuf.Append(formatString.Substring(x));
					break;
				}
			}
			// With no placeholders the result is a one-element list, and an empty input gives an
			// empty list.
			if(stringBuf.Length > 0)
				ret.Add(stringBuf.ToString());
			return ret;
		}


		/// <summary>
		/// Each resolved placeholder becomes {0}, {1}, and so on, in order, with its value
		/// collected, and literal braces are doubled. For example, "Test {name} {missing}" with
		/// parameter name = "A" builds "Test {0} " and returns "Test A ". An attribute match
		/// contributes its value's AttrValue.
		/// </summary>
		internal static string GetFormatedValue(string formatString, ParamValues[] pvalues, AttributeCollection attrs) {
			var result = new StringBuilder(100);
			int formatEnd = formatString.Length;
			var foundPlaces = new List<object>();
			for(int x = 0; x < formatEnd; ++x) {
				int start = formatString.IndexOf('{', x);
				if(start >= 0) {
					int end = formatString.IndexOf('}', start);
					if(end >= 0) {
						if(x < start)
							result.Append(formatString.Substring(x, start - x).Replace("{", "{{").Replace("}", "}}"));
						int nameLen = end - start;
						if(nameLen > 1) {
							var name = formatString.Substring(start + 1, end - start - 1);
							bool processed = false;
							foreach(var p in pvalues) {
								if(name.Equals(p.Parameter)) {
									result.Append("{" + foundPlaces.Count.ToString() + "}");
									foundPlaces.Add(p.Value);
									processed = true;
									break;
								}
							}
							if(processed == false) {
								if(attrs != null) {
									var attr = attrs.FindAttibuteByName(name);
									if(attr != null && attr.Value != null) {
										result.Append("{" + foundPlaces.Count.ToString() + "}");
										foundPlaces.Add(attr.Value?.AttrValue ?? String.Empty);
									}
								}
							}
						}
						x = end;
					}
					else {
						result.Append(formatString.Substring(x).Replace("{", "{{").Replace("}", "}}"));
						break;
					}
				}
				else {
					result.Append(formatString.Substring(x).Replace("{", "{{").Replace("}", "}}"));
					break;
				}
			}
			return String.Format(result.ToString(), foundPlaces.ToArray());
		}

		/// <summary>
		/// Turns the two-character text \n into a real line break. It first becomes \r\n, and the
		/// \r\r this creates from an existing \r\n collapses, so \n and \r\n both end up as one CR
		/// LF. Any remaining \r becomes CR.
		/// </summary>
		internal static string FormatForWindowsControls(string text) {
			return text.Replace("\\n", "\\r\\n").Replace("\\r\\r", "\\r").Replace("\\r", "\r").Replace("\\n", "\n");
		}

		/// <summary>
		/// Other HTML entities are left as they are.
		/// </summary>
		internal static string ProcessHtmlString(string value) {
			return value.Replace("&#160;", " ").Replace("&nbsp;", " ");
		}

		/// <summary>
		/// Tags are matched case-insensitively through a lowercased copy, while the pieces are cut
		/// from the original string. Text before each anchor has its non-breaking-space entities
		/// replaced. If an anchor lacks "&lt;/a" or its closing '&gt;', the rest is added as one
		/// text piece. Text after the last anchor is added unchanged. A null attribute yields an
		/// empty list.
		/// </summary>
		internal static List<Object> GetObjectListForAttribute(EVRALIX.Project.Types.Attr attr) {
			var values = new List<object>();
			if(attr == null)
				return values;
			var value = attr.ToString();
			var lower = value.ToLower();
			const string openTag = "<a";
			const string closeTag = "</a";
			int pos = 0;
			while(pos < value.Length) {
				int abeg = lower.IndexOf(openTag, pos);
				if(abeg >= 0) {
					int aend = lower.IndexOf(closeTag, abeg);
					if(aend < 0) {
						var hold = ProcessHtmlString(value.Substring(pos));
						if(hold.Length > 0)
							values.Add(hold);
						return values;
					}
					aend = lower.IndexOf('>', aend);
					if(aend < 0) {
						var hold = ProcessHtmlString(value.Substring(pos));
						if(hold.Length > 0)
							values.Add(hold);
						return values;
					}
					var s = ProcessHtmlString(value.Substring(pos, abeg - pos));
					if(s.Length > 0)
						values.Add(s);
					HtmlHyperlinkToRtfHyperlink(values, value.Substring(abeg, aend - abeg + 1));
					pos = aend + 1;
					continue;
				}
				break;
			}
			if(pos < value.Length)
				values.Add(value.Substring(pos));
			return values;
		}

		/// <summary>
		/// For &lt;a href="x.htm"&gt;Open&lt;/a&gt;, the href is x.htm (up to the next quote). The
		/// display text, Open, lies between the first '&gt;' after that quote and "&lt;/a".
		/// Whenever any part is missing, the raw markup is added as text instead.
		/// </summary>
		internal static void HtmlHyperlinkToRtfHyperlink(List<object> values, string value) {
			var lower = value.ToLower();
			const string hrefTest = "href=\"";
			int anchor = lower.IndexOf(hrefTest);
			if(anchor < 0) {
				values.Add(value);
				return;
			}
			anchor += hrefTest.Length;
			if(anchor >= value.Length) {
				values.Add(value);
				return;
			}
			int end = lower.IndexOf('"', anchor);
			if(end < 0) {
				values.Add(value);
				return;
			}
			var href = value.Substring(anchor, end - anchor);
			int displayStringStart = lower.IndexOf('>', end);
			if(displayStringStart < 0) {
				values.Add(value);
				return;
			}
			++displayStringStart;
			if(displayStringStart >= value.Length) {
				values.Add(value);
				return;
			}
			const string aend = "</a";
			// Found from the start of the anchor, so the display text must begin before it or the
			// raw markup is kept.
			int displayStringEnd = lower.IndexOf(aend);
			if(displayStringEnd < displayStringStart) {
				values.Add(value);
				return;
			}
			var disp = new RtfFormattedText(value.Substring(displayStringStart, displayStringEnd - displayStringStart), RtfCharacterFormatting.Hypertext, RtfParagraphFormatting.Normal);
			var ap = new RtfHyperlink(href, disp);
			values.Add(ap);
			return;
		}

	}
}
