using EVRALIX.Events;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Tests;
using EVRALIX.Serialization;
using EVRALIX.Utility;
using EVRALIX.Xml;
using System;
using System.Xml;

namespace EVRALIX.Project.Tests.Results
{
	/// <summary>
	/// The class TestResult represents the results from a single test
	/// that was performed during a procedure execution or detection.
	/// </summary>
	public partial class TestResult : IDSISerializer, IXmlReader, IDisposable
	{
		/// <summary>
		/// Detaches every PropertyChanged listener so this result no longer keeps them alive; there
		/// is no finalizer work, so suppressing finalization only skips the queue.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only disposing == true does anything; false leaves the subscribers attached.
		/// </summary>
		public void Dispose(bool disposing)
		{
			if (disposing && this.PropertyChanged != null)
			{
				// Handlers are removed one at a time from a snapshot of the invocation list, so
				// the event can be changed while the loop runs.
				Delegate[] invocationList = this.PropertyChanged.GetInvocationList();
				foreach (Delegate handler in invocationList)
				{
					this.PropertyChanged -= (PropertyChangedHandler)handler;
				}
			}
		}
		public TestResult(string test_ID)
		{
			// Initialize sets Test_ID to empty, so the ID must be assigned after this call.
			this.Initialize();
			this.Test_ID = test_ID;
		}
		public void Initialize()
		{
			this.Test = null;
			this.Procedure = null;
			this.Test_ID = string.Empty;
			this.Result = Project.Tests.Results.Result.Unknown;
			this.LimitType = TestLimitType.None;
			this.TestParameter1 = string.Empty;
			this.TestParameter2 = string.Empty;
			this.ResultValue = string.Empty;
			this.Classification = string.Empty;
			this.Comment = string.Empty;
			this.ErrorMessage = string.Empty;
			this.ResultBy = ResultBy.Unknown;
			this.StartDateTime = this.EndDateTime = DateTimeEx.Empty;
			this.InitialDetection = true;
			this.Validated = false;
			this.OutcomeType = Project.Tests.Results.OutcomeType.Sequence;
		}
		public TestResult(Test test, string matchID, ResultBy resultBy, Result result, string resultValue, DateTime timeStamp, TestLimitType limitType, string testParameter1, string testParameter2, string outcomeID)
		{
			// Writing the backing field skips the Test setter, so Test_Int_ID has to be set by
			// hand on the next line; test must not be null.
			this._test = test;
			this.Procedure = null;
			this.Test_Int_ID = test.ID;
			this.Test_ID = test.ID.ToString();
			this.Test_ID = matchID;
			this.ResultBy = resultBy;
			this.Result = result;
			this.LimitType = limitType;
			this.TestParameter1 = testParameter1 ?? string.Empty;
			this.TestParameter2 = testParameter2 ?? string.Empty;
			this.ResultValue = resultValue ?? string.Empty;
			this.Classification = string.Empty;
			this.Comment = string.Empty;
			this.ErrorMessage = string.Empty;
			this.StartDateTime = this.EndDateTime = timeStamp;
			this.FailOutcomeID = outcomeID;
			// Unlike the other constructors, a result built from a match does not count as an
			// initial detection.
			this.InitialDetection = false;
			this.Validated = false;
			this.OutcomeType = Project.Tests.Results.OutcomeType.Sequence;
		}

		public TestResult(Test test, ResultBy resultBy, Result result, DateTime startDateTime, DateTime endDateTime, string resultValue, string outcomeID, OutcomeType outcomeType)
		{
			// Going through the Test setter also sets Test_Int_ID; test must not be null.
			this.Test = test;
			this.Procedure = null;
			this.Test_ID = test.ID.ToString();
			this.Result = result;
			this.LimitType = TestLimitType.None;
			this.TestParameter1 = this.TestParameter2 = string.Empty;
			this.ResultValue = resultValue;
			this.Classification = string.Empty;
			this.Comment = string.Empty;
			this.ErrorMessage = string.Empty;
			this.ResultBy = resultBy;
			this.StartDateTime = startDateTime;
			this.EndDateTime = endDateTime;
			this.InitialDetection = true;
			this.Validated = false;
			this.FailOutcomeID = outcomeID;
			this.OutcomeType = outcomeType;
		}
		public TestResult(DiagnosticProcedure procedure, ResultBy resultBy, Result result, DateTime startDateTime, DateTime endDateTime, string resultValue, string outcomeID)
		{
			// With no Test, the setter leaves Test_Int_ID at -1, and TestName falls back to the
			// procedure ID; procedure must not be null.
			this.Test = null;
			this.Procedure = procedure;
			this.Test_ID = procedure.ID.ToString();
			this.Result = result;
			this.LimitType = TestLimitType.None;
			this.TestParameter1 = this.TestParameter2 = string.Empty;
			this.ResultValue = resultValue ?? string.Empty;
			this.Classification = string.Empty;
			this.Comment = string.Empty;
			this.ErrorMessage = string.Empty;
			this.ResultBy = resultBy;
			this.StartDateTime = startDateTime;
			this.EndDateTime = endDateTime;
			this.InitialDetection = true;
			this.Validated = false;
			this.FailOutcomeID = outcomeID;
			this.OutcomeType = OutcomeType.Sequence;
		}
		public TestResult()
		{
			this.Initialize();
		}

		/// <summary>
		/// Check if result is Pass or unknown
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool IsPassOrUnknown(TestResult result)
		{
			// A missing result counts as Unknown, so it passes this check.
			if (result == null || result.Result == Result.Unknown)
			{
				return true;
			}
			return (result.Result == Result.Pass);
		}
		/// <summary>
		/// Check if results are fail or unknown
		/// </summary>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool IsFailOrUnknown(TestResult result)
		{
			// A missing result counts as Unknown, so it passes this check as well.
			if (result == null || result.Result == Result.Unknown)
			{
				return true;
			}
			return (result.Result == Result.Fail);
		}
		public static bool IsUnknown(TestResult result)
		{
			if (result == null || result.Result == Result.Unknown)
			{
				return true;
			}
			return (result.Result == Result.Unknown);
		}

		#region Domain / Persister logic

		public int Test_Int_ID { get; set; }


		/// <summary>
		/// Gets the test result object.
		/// </summary>
		/// <value>The result.</value>
		public Result Result { get; protected set; }

		/// <summary>
		/// Gets the Failure OUtcome ID.
		/// </summary>
		/// <value>The failure outcome ID.</value>
		public string FailOutcomeID { get; set; }

		/// <summary>
		/// Gets the type of the outcome.
		/// </summary>
		/// <value>The type of the outcome.</value>
		public OutcomeType OutcomeType { get; set; }

		/// <summary>
		/// Sets the result.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <param name="notify">if set to <c>true</c> [notify].</param>
		public void SetResult(Result result, OutcomeType outcomeType, bool notify = true)
		{
			// FailOutcomeID is cleared whenever the result or the outcome type changes, and no
			// event is raised for that. Both events fire even if only one of the two values
			// changed.
			if (this.Result != result || this.OutcomeType != outcomeType)
			{
				FailOutcomeID = null;
				Result oldValue = this.Result;
				OutcomeType oldType = this.OutcomeType;
				this.Result = result;
				this.OutcomeType = outcomeType;
				if (notify)
				{
					OnPropertyChanged(new PropertyChangedArgs("Result", oldValue, result));
					OnPropertyChanged(new PropertyChangedArgs("OutcomeType", oldType, outcomeType));
				}
			}
		}

		public void SetResult(Result result, OutcomeType outcomeType, string failureOutcomeID, bool notify = true)
		{
			// All three events fire together even if only one value differs.
			if (this.Result != result || this.OutcomeType != outcomeType || FailOutcomeID != failureOutcomeID)
			{
				Result oldValue = this.Result;
				OutcomeType oldType = this.OutcomeType;
				string oldOutcomeID = FailOutcomeID;
				this.Result = result;
				this.OutcomeType = outcomeType;
				FailOutcomeID = failureOutcomeID;
				if (notify)
				{
					OnPropertyChanged(new PropertyChangedArgs("Result", oldValue, result));
					OnPropertyChanged(new PropertyChangedArgs("OutcomeType", oldType, outcomeType));
					OnPropertyChanged(new PropertyChangedArgs("FailOutcomeID", oldOutcomeID, failureOutcomeID));
				}
			}
		}


		public string TestName
		{
			get
			{
				// Without a Test, the raw Test_ID is shown instead of a name.
				if (this.Test != null)
				{
					return this.Test.Name;
				}

				return this.Test_ID;
			}
		}


		/// <summary>
		/// The type of limit contained in TestParameter1 and/or TestParameter2
		/// </summary>
		public TestLimitType LimitType { get; set; }
		/// <summary>
		/// Did the result caused a new test to be added to the matched project test set
		/// </summary>
		public bool InitialDetection { get; set; }

		/// <summary>
		/// Gets the start date time.
		/// </summary>
		/// <value>The start date time.</value>
		public DateTime StartDateTime { get; protected set; }
		/// <summary>
		/// Sets the start date time.
		/// </summary>
		/// <param name="startDateTime">The start date time.</param>
		/// <param name="notify">if set to <c>true</c> [notify].</param>
		public void SetStartDateTime(DateTime startDateTime, bool notify = true)
		{
			if (this.StartDateTime != startDateTime)
			{
				var oldValue = this.StartDateTime;
				this.StartDateTime = startDateTime;
				if (notify)
				{
					OnPropertyChanged(new PropertyChangedArgs("StartDateTime", oldValue, startDateTime));
				}
			}
		}

		/// <summary>
		/// Gets the end date time.
		/// </summary>
		/// <value>The end date time.</value>
		public DateTime EndDateTime { get; protected set; }
		/// <summary>
		/// Sets the end date time.
		/// </summary>
		/// <param name="endDateTime">The end date time.</param>
		/// <param name="notify">if set to <c>true</c> [notify].</param>
		public void SetEndDateTime(DateTime endDateTime, bool notify = true)
		{
			if (this.EndDateTime != endDateTime)
			{
				var oldValue = this.EndDateTime;
				this.EndDateTime = endDateTime;
				if (notify)
				{
					OnPropertyChanged(new PropertyChangedArgs("EndDateTime", oldValue, endDateTime));
				}
			}
		}

		public TestMatches FindTestByReference(TestResultsReference reference, string matchName)
		{
			// The lookup key is the string hash of Test_ID. In .NET that hash changes between
			// process runs, so keys only match within one run.
			return reference.FindLimitTestsByMatchType(this.Test_ID.GetHashCode());
		}
		/// <summary>
		/// Gets the by.
		/// </summary>
		/// <value>The by.</value>
		public virtual ResultBy ResultBy { get; private set; }
		/// <summary>
		/// Sets the by.
		/// </summary>
		/// <param name="resultBy">The by.</param>
		/// <param name="notify">if set to <c>true</c> [notify].</param>
		public void SetResultBy(ResultBy resultBy, bool notify = true)
		{
			if (this.ResultBy != resultBy)
			{
				var oldValue = this.ResultBy;
				this.ResultBy = resultBy;
				if (notify)
				{
					OnPropertyChanged(new PropertyChangedArgs("ResultBy", oldValue, resultBy));
				}
			}
		}

		public void SetOutcomeID(string outcomeID, bool notify = true)
		{
			if (FailOutcomeID != outcomeID)
			{
				string oldValue = FailOutcomeID;
				FailOutcomeID = outcomeID;
				if (notify)
				{
					// The event is raised under the name "OutcomeID", while SetResult reports the
					// same field as "FailOutcomeID", so listeners must handle both names.
					OnPropertyChanged(new PropertyChangedArgs("OutcomeID", oldValue, outcomeID));
				}
			}
		}
		/// <summary>
		/// Gets or sets the test.
		/// </summary>
		/// <value>The test.</value>
		public Test Test
		{
			get { return _test; }
			set
			{
				_test = value;
				// Test_Int_ID always follows this property, with -1 meaning no test.
				this.Test_Int_ID = _test != null ? _test.ID : -1;
			}
		}

		/// <summary>
		/// Gets the test.
		/// </summary>
		/// <value>The test result.</value>
		public string Test_ID { get; set; } = string.Empty;

		/// <summary>
		/// Gets the test parameter1.
		/// </summary>
		/// <value>The test parameter1.</value>
		public string TestParameter1 { get; set; } = string.Empty;

		/// <summary>
		/// Gets the test parameter2.
		/// </summary>
		/// <value>The test parameter2.</value>
		public string TestParameter2 { get; set; } = string.Empty;

		/// <summary>
		/// Gets the result value.
		/// </summary>
		/// <value>The result value.</value>
		public string ResultValue { get; set; } = string.Empty;

		/// <summary>
		/// Gets the classification.
		/// </summary>
		/// <value>The classification.</value>
		public string Classification { get; set; } = string.Empty;

		/// <summary>
		/// Gets the comment.
		/// </summary>
		/// <value>The comment.</value>
		public string Comment { get; set; } = string.Empty;
		/// <summary>
		/// Gets the error message.
		/// </summary>
		/// <value>The error message.</value>
		public string ErrorMessage { get; set; } = string.Empty;


		/// <summary>
		/// Did the Test already exist in the matched project test set
		/// </summary>
		public bool Validated { get; set; }

		/// <summary>
		/// Gets the procedure.
		/// </summary>
		/// <value>The procedure.</value>
		public DiagnosticProcedure Procedure { get; set; }

		public bool CheckResultPath { get; set; }
		#endregion

		#region Diagnostic results file reads and writes

		/// <summary>
		/// Test result objects are written to results file sets as xml.
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public bool Import(MlReader reader, string NodeName)
		{
			try
			{
				// Names are case-sensitive. An unknown name returns false so the caller can hand
				// the node to someone else.
				if (NodeName.Equals("Test_Int_ID"))
				{
					this.Test_Int_ID = reader.ReadIntNodeValue(NodeName);
				}
				else if (NodeName.Equals("Test_ID"))
				{
					this.Test_ID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("Result"))
				{
					this.Result = ResultClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				}
				else if (NodeName.Equals("OutcomeType"))
				{
					this.OutcomeType = OutcomeTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				}
				else if (NodeName.Equals("OutcomeID"))
				{
					FailOutcomeID = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("ResultBy"))
				{
					this.ResultBy = ResultByClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				}
				else if (NodeName.Equals("LimitType"))
				{
					this.LimitType = TestLimitTypeClass.ParseString(reader.ReadTextNodeValue(NodeName) ?? string.Empty);
				}
				else if (NodeName.Equals("TestParameter1"))
				{
					this.TestParameter1 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("TestParameter2"))
				{
					this.TestParameter2 = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("ResultValue"))
				{
					this.ResultValue = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("Classification"))
				{
					this.Classification = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("Comment"))
				{
					this.Comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("ErrorMessage"))
				{
					this.ErrorMessage = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
				}
				else if (NodeName.Equals("StartDateTime"))
				{
					// WriteXml leaves out EndDateTime when it equals StartDateTime, so the end is
					// copied from the start here. A later EndDateTime element overwrites it.
					this.StartDateTime = reader.ReadDateNodeValue(NodeName);
					if (this.EndDateTime.Equals(DateTimeEx.Empty))
					{
						this.EndDateTime = this.StartDateTime;
					}
				}
				else if (NodeName.Equals("EndDateTime"))
				{
					this.EndDateTime = reader.ReadDateNodeValue(NodeName);
				}
				else
				{
					return false;
				}

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		/// <summary>
		/// Write Test result object to results file in XML.
		/// </summary>
		/// <param name="writer"></param>
		/// <param name="options"></param>
		public void WriteXml(XmlWriter writer, ResultsPubOptions options)
		{
			writer.WriteStartElement("TestResult");

			// Test_Int_ID is written only when a Test is attached. On import it is read back as
			// given.
			if (this.Test != null)
				writer.WriteElementString("Test_Int_ID", this.Test.ID.ToString());

			writer.WriteElementString("Test_ID", this.Test_ID);

			writer.WriteElementString("Result", this.Result.ToXmlString());
			writer.WriteElementString("OutcomeType", this.OutcomeType.ToXmlString());
			if (!string.IsNullOrEmpty(this.FailOutcomeID))
				writer.WriteElementString("OutcomeID", this.FailOutcomeID);
			writer.WriteElementString("ResultBy", this.ResultBy.ToXmlString());
			// The limit fields and ResultValue are written only on request. When they are absent
			// on import, the values from Initialize stay.
			if (options.IncludeTestLimits)
			{
				writer.WriteElementString("LimitType", this.LimitType.ToXmlString());
				writer.WriteElementString("TestParameter1", this.TestParameter1);
				writer.WriteElementString("TestParameter2", this.TestParameter2);
				writer.WriteElementString("ResultValue", this.ResultValue);
				writer.WriteElementString("Classification", this.Classification);
			}
			if (!string.IsNullOrEmpty(this.Comment))
				writer.WriteElementString("Comment", this.Comment);
			if (!string.IsNullOrEmpty(this.ErrorMessage))
				writer.WriteElementString("ErrorMessage", this.ErrorMessage);

			// The "s" format keeps whole seconds and drops the time zone, so sub-second precision
			// and Kind are lost on a round trip.
			writer.WriteElementString("StartDateTime", string.Format("{0:s}", this.StartDateTime));
			// Leaving this element out relies on Import copying StartDateTime into EndDateTime.
			if (this.EndDateTime != this.StartDateTime)
				writer.WriteElementString("EndDateTime", string.Format("{0:s}", this.EndDateTime));

			writer.WriteEndElement(); // TestResult
		}

		#endregion

		public override string ToString()
		{
			return $"Test Result:  ID {Test_ID} - {Result}";
		}

		#region IDSISerializer Members


		/// <summary>
		/// Writes the specified writer.
		/// </summary>
		/// <param name="writer"></param>
		public int Write(ProjectWriter writer)
		{
			// The field order must match Read exactly, including the second OutcomeType byte at
			// the end. Enum values must fit in a byte.
			writer.Write(FILEVER);					// Since none of the XML tags are used this indicates the format version
			var byteCount = writer.WriteString(Test_ID);
			writer.Write((byte)Result);
			writer.Write((byte)this.OutcomeType);
			writer.Write((byte) LimitType);
			byteCount += writer.WriteString(TestParameter1);
			byteCount += writer.WriteString(TestParameter2);
			byteCount += writer.WriteString(ResultValue);
			byteCount += writer.WriteString(Classification);
			byteCount += writer.WriteString(Comment);
			byteCount += writer.WriteString(ErrorMessage);
			writer.Write((byte)this.ResultBy);
			// ToFileTime converts to UTC and throws for times before the Windows file-time epoch.
			// FromFileTime in Read gives back local time.
			writer.Write(StartDateTime.ToFileTime());
			writer.Write(EndDateTime.ToFileTime());
			writer.Write((byte)this.OutcomeType);
			return byteCount + 21;
		}


		public void Read(ProjectReader reader)
		{
			// Test, Procedure, FailOutcomeID, InitialDetection and Validated are not part of the
			// binary record and keep their current values.
			short fileVer = reader.ReadInt16();					// Since none of the XML tags are used this indicates the format version
			Test_ID = reader.ReadString();
			this.Result = (Result)reader.ReadByte();
			this.OutcomeType = (OutcomeType)reader.ReadByte();
			LimitType = (TestLimitType)reader.ReadByte();
			TestParameter1 = reader.ReadString();
			TestParameter2 = reader.ReadString();
			ResultValue = reader.ReadString();
			Classification = reader.ReadString();
			Comment = reader.ReadString();
			ErrorMessage = reader.ReadString();
			ResultBy = (ResultBy)reader.ReadByte();
			StartDateTime = DateTime.FromFileTime(reader.ReadInt64());
			EndDateTime = DateTime.FromFileTime(reader.ReadInt64());
			// This second byte overwrites the OutcomeType read above.
			this.OutcomeType = (OutcomeType)reader.ReadByte();
		}


		/// <summary>
		/// Applies the new result to this result, using results test start times to only update when they are newer
		/// than existing finishes and the test results match for the same id.
		/// </summary>
		/// <param name="result"></param>
		public void ApplyResult(TestResult result)
		{
			// InitialDetection is taken even when the rest of the incoming result is rejected
			// below.
			InitialDetection  = result.InitialDetection;

			// Results are merged only when both have a Test with the same ID.
			if (this.Test == null || result.Test == null)
				return;

			if (this.Test.ID != result.Test.ID)
				return;

			// An Unknown or Aborted result never replaces anything.
			if (result.Result == Result.Unknown || result.Result == Result.Aborted)
				return;

			if (this.Result == Result.Unknown || this.Result == Result.Aborted)
			{
				// No real result yet. Just take this one even if time is older
				this.SetResultValues(result);
			}
			else if (result.EndDateTime >= this.EndDateTime || result.StartDateTime >= this.StartDateTime)
			{
				this.SetResultValues(result);
			}
		}

		/// <summary>
		/// Copies everything except Validated, Procedure and CheckResultPath. Properties are set
		/// directly, so no change events are raised.
		/// </summary>
		private void SetResultValues(TestResult result)
		{
			this.Test_ID = result.Test_ID;
			this.Result = result.Result;
			this.OutcomeType = result.OutcomeType;
			this.ResultBy = result.ResultBy;
			this.LimitType = result.LimitType;
			this.TestParameter1 = result.TestParameter1;
			this.TestParameter2 = result.TestParameter2;
			this.ResultValue = result.ResultValue;
			this.FailOutcomeID = result.FailOutcomeID;
			this.Classification = result.Classification;
			// Assigning through the setter keeps Test_Int_ID in step with the copied Test.
			this.Test = result.Test;
			this.StartDateTime = result.StartDateTime;
			this.EndDateTime = result.EndDateTime;
			// When only one time is set, it fills the other one, so a result never has a single
			// empty end.
			if (this.EndDateTime.Equals(DateTimeEx.Empty))
			{
				if (!this.StartDateTime.Equals(DateTimeEx.Empty))
					this.EndDateTime = this.StartDateTime;
			}
			else if (this.StartDateTime.Equals(DateTimeEx.Empty))
			{
				if (!this.EndDateTime.Equals(DateTimeEx.Empty))
					this.StartDateTime = this.EndDateTime;
			}
			this.ErrorMessage = result.ErrorMessage;
			this.Comment = result.Comment;
			this.InitialDetection = result.InitialDetection;
		}
		/// <summary>
		/// Clears all updatable values of the record
		/// </summary>
		public void ClearValues()
		{
			 // Test, Test_ID, FailOutcomeID and Validated are kept, and no events are raised.
			 // LimitType resets to UpperAndLower, not None as in Initialize.
			 this.Result = Result.Unknown;
			 this.OutcomeType = OutcomeType.Sequence;
			 LimitType = TestLimitType.UpperAndLower;
			 TestParameter1 = string.Empty;
			 TestParameter2 = string.Empty;
			 ResultValue = string.Empty;
			 Classification = string.Empty;
			 Comment = string.Empty;
			 ErrorMessage = string.Empty;
			 ResultBy = ResultBy.Unknown;
			 StartDateTime = EndDateTime = DateTimeEx.Empty;
			 InitialDetection = true;
		}

		/// <summary>
		/// Clone the test result
		/// </summary>
		/// <returns></returns>
		public TestResult Clone()
		{
			// This is a shallow copy: the clone shares the same Test. Validated and Procedure are
			// not copied.
			var result = new TestResult();
			result.SetResultValues(this);
			result.Test = this.Test;
			return result;
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// The sorted compare.
		/// </summary>
		/// <param name="tr1">
		/// The tr 1.
		/// </param>
		/// <param name="tr2">
		/// The tr 2.
		/// </param>
		/// <returns></returns>
		public static int TestSortedCompare(TestResult tr1, TestResult tr2)
		{
			// if we are passed null then compare does not work
			if (tr1 == null)
			{
				return tr2 != null ? 1 : 0; // null = null, otherwise ( a < null)
			}

			// Null results sort after non-null ones.
			if (tr2 == null)
			{
				return -1;
			}

			// Results with a Test sort before those without one. Those without are ordered by
			// Test_ID.
			if (tr1.Test == null)
			{
				if (tr2.Test != null)
				{
					return 1;
				}

				return tr1.Test_ID.CompareTo(tr2.Test_ID);
			}

			if (tr2.Test != null)
			{
				// Test names are compared with the culture-sensitive string.CompareTo.
				return tr1.Test.Name.CompareTo(tr2.Test.Name);
			}

			// tr1 has a Test and tr2 does not, so tr1 comes first.
			return -1;
		}
		#endregion
		/// <summary>
		/// Raises no events and leaves OutcomeType and FailOutcomeID unchanged.
		/// </summary>
		public void SetResult(ResultBy resultBy, Result result, DateTime atDateTime)
		{
			this.ResultBy = resultBy;
			this.Result = result;
			this.StartDateTime = this.EndDateTime = atDateTime;
		}
	}
}
