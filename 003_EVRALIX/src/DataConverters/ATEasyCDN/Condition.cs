/*
 * Builds and stores one diagnostic condition: a name, a PASS/FAIL expression over tests, a
 * description and repair instructions, which can be written as key=value text or as XML.
 * BuildConditionFromDiagnosticStep does most of the work. It walks back from a
 * maintenance-procedure step through its prior steps to form the expression. It then turns root
 * functions, root failure modes and the procedure's repair items into instruction text, reading
 * its settings from the owning ConditionSet. The nested FTreeItem classes model the chain from a
 * failure up through its parent objects, so each failure can be indented under the repair item it
 * belongs to. Public setters mark the condition as needing an update, while Import and the
 * constructors set fields directly.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml;

using EVRALIX.Xml;
using EVRALIX.Collections;
using EVRALIX.Project.Design;

using EVRALIX.Project;
using EVRALIX.Project.Types;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Maintenance;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Tests.Results;

namespace EVRALIX.DataConverters.ATEasyCDN
{
	/// <summary>
	/// This class represents a CDN condition.
	/// </summary>
	public class Condition : IXmlReader
	{
        #region Variables

	    private string name = string.Empty;
        private string description = string.Empty;
        private string conditionString = string.Empty;
        private string repairInstructions = string.Empty;

	    /// <summary>
	    /// Dirty flag; each property setter sets it on a real change, and it is cleared only
	    /// through the UpdateRequired setter or ResetUpdateRequired.
	    /// </summary>
	    private bool updateRequired;

        #endregion

        #region Events

        /// <summary>
        /// Raised only when UpdateRequired actually flips, not on every property edit.
        /// </summary>
        public event EventHandler UpdateStateChanged;

        private void OnUpdateStateChanged(EventArgs e)
        {
            UpdateStateChanged?.Invoke(this, e);
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return name;}
            set 
            {
                // Assigning the same value is a no-op, so it neither marks the condition dirty nor
                // raises an event; the other three setters follow the same rule.
                if (name != value)
                {
                    name = value;
                    UpdateRequired = true;
                }
            }
        }

        public string Description 
        {
            get { return description;}
            set
            {
                if (description != value)
                {
                    description = value;
                    UpdateRequired = true;
                }
            }
        }
        
        public string ConditionString 
        {
            get { return conditionString; }
            set
            {
                if (conditionString != value)
                {
                    conditionString = value;
                    UpdateRequired = true;
                }
            }
        }
        
        public string RepairInstructions 
        {
            get { return this.repairInstructions; }
            set
            {
                if (repairInstructions != value)
                {
                    repairInstructions = value;
                    UpdateRequired = true;
                }
            }
        }

        /// <summary>
        /// A change raises UpdateStateChanged, so listeners hear the first edit after a clean state
        /// but not later edits while the flag stays true.
        /// </summary>
        public bool UpdateRequired
        {
            get
            {
                return this.updateRequired;
            }
            set
            {
                if (this.updateRequired != value)
                {
                    this.updateRequired = value;
                    this.OnUpdateStateChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Clears the flag without raising UpdateStateChanged, unlike assigning false to
        /// UpdateRequired.
        /// </summary>
        public void ResetUpdateRequired()
        {
            this.updateRequired = false;
        }

        #endregion

        #region Constructors and destructors

        public Condition()
		{
		}

        /// <summary>
        /// Fields are assigned directly rather than through the setters, so a new condition starts
        /// with UpdateRequired false and raises no event.
        /// </summary>
        public Condition(string name, 
						 string description,
						 string conditionString,
						 string repairInstructions)
        {
            this.name = name;
			this.description = description;
			this.conditionString = conditionString;
			this.repairInstructions = repairInstructions;
        }

        #endregion

        public override string ToString()
		{
			// Uses the same keys and order as GetCondition, Name, Condition, Description,
			// RepairInstructions, but without the bracketed section header.
			return  string.Format("Name={0}\r\nCondition={1}\r\nDescription={2}\r\nRepairInstructions={3}\r\n",
                                  this.Name,
                                  this.ConditionString,
                                  this.Description,
                                  this.RepairInstructions);
		}

		/// <summary>
		/// Imports settings from an XmlTextReader.
		/// </summary>
		/// <param name="reader">The MlReader object to use.</param>
		/// <param name="NodeName">The XML tag to use for the settings.</param>
		/// <returns>True if the data was imported; else false.</returns>
		public bool Import(MlReader reader, string NodeName)
		{
			// Dispatches on the tag name and writes fields directly, so imported data does not
			// mark the condition dirty; a null text value becomes the empty string. Unknown tags
			// return false so the caller can handle them.
			if (NodeName.Equals("Name"))
            {
                this.name = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Description"))
            {
                this.description = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("ConditionString"))
            {
                this.conditionString = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("RepairInstructions"))
            {
                this.repairInstructions = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
			else
				return false;

			return true;
		}

		public void WriteXml(XmlWriter writer)
		{
			// Child element names match the tags Import recognises, so the written data can be
			// read back by it.
			writer.WriteStartElement("Condition");
				writer.WriteElementString("Name", this.name);
				writer.WriteElementString("Description", this.description);
				writer.WriteElementString("ConditionString", this.conditionString);
				writer.WriteElementString("RepairInstructions", this.repairInstructions);
			writer.WriteEndElement();
		}

		/// <summary>
		/// Produces one bracketed section: GetCondition("Set", 3) starts with "[Set.3]", then Name,
		/// Condition, Description and RepairInstructions lines, each ended by CR LF.
		/// </summary>
		public string GetCondition(string conditionSet, int conditionNumber)
		{
			StringBuilder str = new StringBuilder();
			str.Append(string.Format("[{0}.{1}]", conditionSet, conditionNumber));
			str.Append("\r\n");

			str.Append(string.Format("Name={0}", name));
			str.Append("\r\n");

			str.Append(string.Format("Condition={0}", conditionString));
			str.Append("\r\n");
		
			str.Append(string.Format("Description={0}", description));
			str.Append("\r\n");

			str.Append(string.Format("RepairInstructions={0}", repairInstructions));
			str.Append("\r\n");

			return str.ToString();
		}

        public static Condition? BuildConditionFromDiagnosticStep(ConditionSet set,
                                                                 DiagnosticStep step,
                                                                 ProjectData design,
                                                                 DiagnosticProcedure dproc)
		{
			// Name and Description are set through the properties, which marks the new condition
			// dirty; ConditionString and RepairInstructions are later written to the fields
			// directly.
			Condition condition = new();

			// Only steps that run a maintenance procedure produce a condition; any other step
			// yields null.
			if (step.Execution.ExecutionType != ExecutionType.MaintenanceProcedure)
				return null;

			MaintenanceProcedureExecution execution = (MaintenanceProcedureExecution)step.Execution;
			
			MaintenanceProcedure? mproc = design.FindMaintenanceProcedureByID(execution.ID);
			
			// The maintenance procedure's name is used when its ID is found in the design,
			// otherwise the step's own name.
			string name = (mproc != null) ? mproc.Name : step.Name;
			condition.Name = name;
			condition.Description = string.Format("Isolated to {0}", name);

			List<AbstractStep> steps = new();
			List<string> ids = new();
			List<bool> passes = new();

			// Walks backwards from this step through PriorStep, filling steps, ids and passes in
			// parallel, nearest prior step first. A prior step counts as PASS when its
			// NextPassStep is the step that followed it on this path, otherwise FAIL.
			AbstractStep nextStep = step;
			AbstractStep priorStep = step.PriorStep;
			// Estimated length of the expression, used only as the builder's initial capacity: the
			// sum of ID lengths plus 10 per join, the size of " AND " plus "=PASS".
			int iTotalLen = 0;
			while (priorStep != null)
			{
				steps.Add(priorStep);

				if (iTotalLen > 0)
					iTotalLen += 10;
				// IDs come from the owning set, so they follow its MatchType and AttributeName.
				ids.Add(set.GetTestID(design, priorStep.Execution.TestID));
				iTotalLen += ids[ids.Count - 1].Length;

				if (priorStep.NextPassStep == nextStep)
					passes.Add(true);
				else
					passes.Add(false);

				nextStep = priorStep;
				// With independent procedures the walk stops at the first detection test, which is
				// still included, so steps before it stay out of the expression.
				if (dproc.IsIndependentProcedures && priorStep.IsDetectionTest)
					break;

				priorStep = priorStep.PriorStep;
			}

			StringBuilder conString = new StringBuilder(iTotalLen);
			// Runs in reverse so the earliest step comes first. For a path A, B, this step, where
			// A passed to B and B failed to this step, the result is "A=PASS AND B=FAIL".
			for (int i = ids.Count-1; i >= 0; i--)
			{
				if (conString.Length > 0)
					conString.Append(" AND ");

				conString.Append(string.Format("{0}={1}", ids[i], (passes[i]) ? "PASS" : "FAIL"));
			}
			condition.conditionString = conString.ToString();

			StringBuilder repairInstructions = new StringBuilder();

			// fRoots collects failure chains to list under repair items; excludedIDs holds items
			// whose root failures are all fault-group messages, so they get no Replace line.
			List<FTreeItem> fRoots = new List<FTreeItem>();
			SortedIntList excludedIDs = new SortedIntList();

			// In Always and MultipleOnly modes, root functions and failure modes become failure
			// chains; in Never mode only fault-group failure modes are used, as plain message
			// lines.
			if (set.RootFailuresCondition == RootFailuresCondition.Always ||
				set.RootFailuresCondition == RootFailuresCondition.MultipleOnly)
			{
				SortedIntList functions = execution.RootFunction_IDs;
				SortedIntList failureModes = execution.RootFailureMode_IDs;

				foreach (int fid in functions)
				{
					Function root = design.Functions.Find(fid);
					if (root != null)
					{
						// MultipleOnly keeps a root function only when its parent Item or
						// ItemObject has two or more functions; a parent of another type, or with
						// one function, is skipped.
						if (set.RootFailuresCondition == RootFailuresCondition.MultipleOnly)
						{
							IItemObject? parent = root.ParentItemObject;

							Item? parentItem = parent as Item;
							if (parentItem == null || parentItem.Functions.Count <= 1)
							{
								ItemObject? parentItemObject = parent as ItemObject;
								if (parentItemObject == null || parentItemObject.FunctionIDs.Count <= 1)
									continue;
							}

							fRoots.Add(new FRoot(root, dproc.RepairItems));
						}
						else
							fRoots.Add(new FRoot(root, dproc.RepairItems));
					}
				}

				foreach (int fid in failureModes)
				{
					FailureMode? root = design.FailureModes.Find(fid);
					if (root != null)
					{
						// A fault-group failure mode is written by name as a message line instead
						// of a chain, whichever of the two modes applies.
						if (root.FaultGroupMessage)
						{
							// The separator is the four characters backslash, r, backslash, n, not
							// a real line break, unlike the CR LF used by GetCondition.
							if (repairInstructions.Length > 0)
								repairInstructions.Append("\\r\\n");

							repairInstructions.Append(root.Name);

							Item? exItem = GetExcludedItem(failureModes, root, design);
							if (exItem != null)
								excludedIDs.Add(exItem.ID);
						}
						else if (set.RootFailuresCondition == RootFailuresCondition.MultipleOnly)
						{
							// The same two-or-more rule as for functions, counting failure modes
							// of the parent.
							IItemObject? parent = root.ParentItemObject;

							Item? parentItem = parent as Item;
							if (parentItem == null || parentItem.FailureModes.Count <= 1)
							{
								ItemObject? parentItemObject = parent as ItemObject;
								if (parentItemObject == null || parentItemObject.FailureModeIDs.Count <= 1)
									continue;
							}

							fRoots.Add(new FRoot(root, dproc.RepairItems));
						}
						else
							fRoots.Add(new FRoot(root, dproc.RepairItems));
					}
				}
			}
			else
			{
				SortedIntList failureModes = execution.RootFailureMode_IDs;

				foreach (int fid in failureModes)
				{
					FailureMode? root = design.FailureModes.Find(fid);
					if (root != null && root.FaultGroupMessage)
					{
						if (repairInstructions.Length > 0)
							repairInstructions.Append("\\r\\n");

						repairInstructions.Append(root.Name);

						Item? exItem = GetExcludedItem(execution.RootFailureMode_IDs, root, design);
						if (exItem != null)
							excludedIDs.Add(exItem.ID);
					}
				}
			}

			List<FTreeItem> fItems = new List<FTreeItem>();
			// Any exception while gathering repair items is caught and discarded; the condition is
			// still returned with whatever text was built up to that point.
			try
			{
				List<Item> items;
				// Repair items come from the maintenance procedure when it was found, otherwise
				// from the step's execution.
				if (mproc != null)
					items = mproc.GetRepairItems(design);
				else
					items = execution.GetRepairItems(design);

				foreach (Item item in items)
				{
					// Null items and items excluded by GetExcludedItem get no line.
					if (item != null && !excludedIDs.Contains(item.ID))
					{
						if (repairInstructions.Length > 0)
							repairInstructions.Append("\\r\\n");

						// With details on and a non-blank value for the details attribute the line
						// is "Item X: details"; otherwise it is "Replace Item X".
						if (set.UseDetailsInstructions)
						{
							string details = DetailedInstructions(item, set.DetailsAttribute);
							if (details.Trim().Length > 0)
								repairInstructions.Append(string.Format("Item {0}: {1}", item.Name, details));
							else
								repairInstructions.Append(string.Format("Replace Item {0}", item.Name));
						}
						else
							repairInstructions.Append(string.Format("Replace Item {0}", item.Name));

						fItems.Clear();
						if (set.RootFailuresCondition == RootFailuresCondition.Always ||
							set.RootFailuresCondition == RootFailuresCondition.MultipleOnly)
						{
							List<FailureString> fs = new List<FailureString>();

							// Only chains that pass through the current item, as decided by
							// IsItem, are listed under it.
							foreach (FTreeItem fRoot in fRoots)
							{
								if (fRoot.IsItem(item))
								{
									fs.Clear();
							
									FTreeItem? treeItem = fRoot;
									// Climbs from the failure toward its ancestors, collecting one
									// or two strings per node; after each step every collected
									// string gets two more spaces of indent, so the deepest
									// entries end up indented most.
									while (treeItem != null)
									{
										// The climb stops, without adding it, at the node for the
										// current item when that node has no parent.
										if (!(treeItem is FRoot) && !(treeItem is FItem && ((FItem)treeItem).ItemObject != item))
										{
											if (treeItem.ParentfTreeItem == null)
												break;
										}

										FRoot? froot = treeItem as FRoot;
										if (froot != null)
										{
											// For a failure root the details value, when
											// non-blank, is added before the name whatever
											// UseDetailsInstructions says; after reversal the name
											// prints first.
											string fdetails = DetailedInstructions(froot.FailureItem, set.DetailsAttribute);
											if (fdetails.Trim().Length > 0)
												fs.Add(new FailureString(fdetails));
											fs.Add(new FailureString(froot.FailureItem.Name));
										}
										else
										{
											IItemObject obj = ((FItem)treeItem).ItemObject;

											if (set.UseDetailsInstructions)
											{
												string fdetails = DetailedInstructions(obj as IAttr, set.DetailsAttribute);
												if (fdetails.Trim().Length > 0)
													fs.Add(new FailureString(string.Format("{0}:{1}", obj.Name, fdetails)));
												else
													fs.Add(new FailureString(obj.Name));
											}
											else
												fs.Add(new FailureString(obj.Name));
										}

										treeItem = treeItem.ParentfTreeItem;

										foreach (FailureString ss in fs)
											ss.Offset += 2;
									}

									for (int i = fs.Count-1; i >= 0; --i)
									{
										repairInstructions.Append("\\r\\n");
										repairInstructions.Append(fs[i].ToString());
									}
								}
							}
						}
					}
				}
			}
			catch
			{
			}

			condition.repairInstructions = repairInstructions.ToString();

			return condition;
		}

		/// <summary>
		/// Returns the item owning a fault-group failure mode when every listed root failure mode
		/// on that item and on its objects is also a fault-group message, so the caller omits that
		/// item's Replace line. Returns null when any such root failure mode is not one, or when
		/// the parent is neither an Item nor an ItemObject with a parent item.
		/// </summary>
		private static Item? GetExcludedItem(SortedIntList rootFailureModeIDs,
											 FailureMode currentFailureMode,
											 ProjectData design)
		{
			if (!currentFailureMode.FaultGroupMessage)
				return null;

			IItemObject parent = currentFailureMode.ParentItemObject;

			Item? item = parent as Item;
			if (item != null)
			{
				foreach (FailureMode root in item.FailureModes)
				{
					if (rootFailureModeIDs.Contains(root.ID) && !root.FaultGroupMessage)
					{
						item = null;
						break;
					}
				}

				if (item != null)
				{
					foreach (ItemObject obj in item.Objects)
					{
						foreach (int id in obj.FailureModeIDs)
						{
							if (rootFailureModeIDs.Contains(id))
							{
								FailureMode? fm = design.FailureModes.Find(id);
								if (fm != null && !fm.FaultGroupMessage)
								{
									item = null;
									break;
								}
							}
						}

						if (item == null)
							break;
					}
				}

				return item;
			}

			// When the failure mode sits on an ItemObject, the same check runs against that
			// object's parent item.
			ItemObject? itemObject = parent as ItemObject;
			if (itemObject != null)
			{
				Item? parentItem = itemObject.ParentItem;
				if (parentItem == null)
					return null;

				foreach (FailureMode root in parentItem.FailureModes)
				{
					if (rootFailureModeIDs.Contains(root.ID) && !root.FaultGroupMessage)
					{
						parentItem = null;
						break;
					}
				}

				if (parentItem != null)
				{
					foreach (ItemObject obj in parentItem.Objects)
					{
						foreach (int id in obj.FailureModeIDs)
						{
							if (rootFailureModeIDs.Contains(id))
							{
								// The item has a root failure mode but it's not marked as a fault group message
								FailureMode? fm = design.FailureModes.Find(id);
								if (fm != null && !fm.FaultGroupMessage)
								{
									parentItem = null;
									break;
								}
							}
						}

						if (parentItem == null)
							break;
					}

					if (parentItem != null)
						return parentItem;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the value text of the first attribute whose template name equals
		/// detailsAttribute by ordinal, case-sensitive comparison; a null item, no match or a null
		/// value give the empty string.
		/// </summary>
		public static string DetailedInstructions(IAttr attrItem, string detailsAttribute)
		{
			if (attrItem == null)
				return string.Empty;

			foreach (Attr attr in attrItem.Attributes)
			{
				if (attr.Template != null &&
					attr.Template.Name.Equals(detailsAttribute))

				{
					return (attr.Value != null) ? attr.Value.ToString() : string.Empty;
				}
			}

			return string.Empty;
		}

		#region Nested Types

		internal class FailureString
		{
			public string Failure{get;set;}
			public int Offset{get;set;}

			public FailureString(string failure)
			{
				this.Failure = failure;
			}

			public override string ToString()
			{
				// Padding to Length + Offset prepends exactly Offset spaces: "Pump" with Offset 4
				// becomes "    Pump".
				return this.Failure.PadLeft(this.Failure.Length + this.Offset);
			}
		}

		/// <summary>
		/// Node of an upward chain from a failure through its parent objects; ParentfTreeItem is
		/// null at the top.
		/// </summary>
		internal abstract class FTreeItem
		{
			public FTreeItem? ParentfTreeItem{get;set;}
			
			public abstract bool IsItem(Item item);
		}

		internal class FRoot : FTreeItem
		{
			public FailureItem FailureItem {get;set;}

			/// <summary>
			/// Builds the whole ancestor chain at construction, starting from the failure item's
			/// parent object.
			/// </summary>
			public FRoot(FailureItem failureItem, SortedIntList repairItems)
			{
				FailureItem = failureItem;

				if (failureItem.ParentItemObject != null)
					ParentfTreeItem = new FItem(failureItem.ParentItemObject, repairItems);
				else
					ParentfTreeItem = null;
			}

            public override bool IsItem(Item item)
            {
                // A root with no parent chain matches any item; otherwise it matches when some
                // ancestor node is that item.
                return ParentfTreeItem?.IsItem(item) ?? true;
            }
        }

		internal class FItem : FTreeItem
		{
			public IItemObject ItemObject {get;set;}

			public FItem(IItemObject itemObject, SortedIntList repairItems)
			{
				ItemObject = itemObject;

				// The chain ends at the first object whose ID is in repairItems or that has no
				// parent, which ties a failure to its nearest repair item.
				if (itemObject.ParentItemObject != null && !repairItems.Contains(itemObject.ID))
					ParentfTreeItem = new FItem(itemObject.ParentItemObject, repairItems);
				else
					ParentfTreeItem = null;
			}

			public override bool IsItem(Item item)
			{
				// Compares by reference with the item, then asks the parent chain recursively.
				if (ItemObject == item)
					return true;

				if (ParentfTreeItem != null)
				{
					if (ParentfTreeItem.IsItem(item))
						return true;
				}

				return false;
			}
		}

		#endregion
    }
}
