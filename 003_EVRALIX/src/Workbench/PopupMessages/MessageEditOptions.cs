using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Controls;
using EVRALIX.Collections;
using EVRALIX.Project.Design;
using EVRALIX.Project.IDs;
using EVRALIX.Project.Overlays;
using EVRALIX.Project.Tests;
using EVRALIX.Project.Types;
using EVRALIX.Project;
using EVRALIX.Project.Views;
using EVRALIX.Utility;
using SkiaSharp;

namespace EVRALIX.Workbench.PopupMessages
{
    /// <summary>
    /// This is an object that is used to set options for adding and editing messages in the diagnostics.
    /// </summary>
    public class MessageEditOptions
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="optionType"></param>
        public MessageEditOptions(MessageOptionType optionType)
        {
            // Each new options object starts with these styling defaults; CaptionSourceType,
            // DisplayStyle, Icon and ViewOption keep their enum default values.
            OptionType = optionType;
            MessageSourceType = MessageTextSource.Description;
            MessageSetSelection = MessageSetSelection.AddToSameNameMessageSet;
			// Kept above the 101 pixel minimum noted on OverallWidth.
			OverallWidth = 250;
			CaptionTextColor = SKColors.Black;
			CaptionBackgroundColor = SKColors.CornflowerBlue;
			CaptionJustification = TextJustification.Center;
			CaptionFontName = "Arial";
			CaptionFontSize = 10;
			MessageTextColor = SKColors.Black;
			MessageBackgroundColor = SKColors.OldLace;
			MessageJustification = TextJustification.Left;
			MessageFontName = "Arial";
			MessageFontSize = 10;
			IconFile = string.Empty;
			IconSize = IconSize.Size24X24;
			// With both flags true, tests that already have messages only get those messages moved
			// to the group's set, and no new message is made.
			AddOnlyToEmptyTests = true;
			AutoSortExistingMessages = true;
		}

        #region Properties
        /// <summary>
        /// Gets the option type. This is an indicator of the source of the options.
        /// </summary>
        public MessageOptionType OptionType { get; private set; }

		/// <summary>
		/// Gets or sets the caption source type, this determines how to find the text value associated with the caption.
		/// </summary>
		public MessageTextSource CaptionSourceType { get; set; }

		/// <summary>
		/// Gets or sets the caption attribute.  This is the value that was used to pull the name from a test.
		/// </summary>
		public ValueTemplate CaptionAttribute { get; set; }

		/// <summary>
		/// Gets or sets the message text source type, this determines how to find the text value associated with the message.
		/// </summary>
		public MessageTextSource MessageSourceType { get; set; }

		/// <summary>
		/// Gets or sets the message attribute.  This is the value that was used to pull the message text from a test.
		/// </summary>
		public ValueTemplate MessageAttribute { get; set; }

		/// <summary>
		/// Gets or sets the message set selection type.
		/// </summary>
		/// <remarks>
		/// This value indictates how the message set association should be set.
		/// </remarks>
		public MessageSetSelection MessageSetSelection { get; set; }

		/// <summary>
		/// Gets or sets the selected message set.
		/// </summary>
		/// <remarks>
		/// This is used when messages are added to the selected message set.
		/// </remarks>
		public MessageSet SelectedMessageSet { get; set; }

		/// <summary>
		/// Gets or sets a value indicating how the message will be displayed.
		/// </summary>
		/// <remarks>
		/// The caption will default to the name of the parameter used to generate the message.
		/// </remarks>
		public MessageDisplayStyle DisplayStyle { get; set; }

		/// <summary>
		/// Gets or sets the width of the message graphic.
		/// Note that this must be 101 pixels wide or wider.
		/// </summary>
		public int OverallWidth { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to autofit the width of the message graphic.
		/// </summary>
		public bool FitWidth { get; set; }

		/// <summary>
		/// Gets or sets the text color of the caption text.
		/// </summary>
		public SKColor CaptionTextColor { get; set; }

		/// <summary>
		/// Gets or sets the background color of the caption.
		/// </summary>
		public SKColor CaptionBackgroundColor { get; set; }

		/// <summary>
		/// Gets or sets the text justification of the caption.
		/// </summary>
		public TextJustification CaptionJustification { get; set; }

		/// <summary>
		/// Gets or sets the font name for the caption.
		/// </summary>
		public string CaptionFontName { get; set; }

		/// <summary>
		/// Gets or sets the font size for the caption.
		/// </summary>
		public float CaptionFontSize { get; set; }

		/// <summary>
		/// Gets or sets the color of the message text.
		/// </summary>
		public SKColor MessageTextColor { get; set; }

		/// <summary>
		/// Gets or sets the background color of the message.
		/// </summary>
		public SKColor MessageBackgroundColor { get; set; }

		/// <summary>
		/// Gets or sets the message text justification.
		/// </summary>
		public TextJustification MessageJustification { get; set; }

		/// <summary>
		/// Gets or sets the message text font name.
		/// </summary>
		public string MessageFontName { get; set; }

		/// <summary>
		/// Gets or sets the message text font size.
		/// </summary>
		public float MessageFontSize { get; set; }

		/// <summary>
		/// Gets or sets the message icon ID.
		/// </summary>
		public MessageIcon Icon { get; set; }

		/// <summary>
		/// Gets or sets the icon file name.  This is the name of the local file when an
		/// icon is loaded from a file.
		/// </summary>
		public string IconFile { get; set; }

		/// <summary>
		/// Gets or sets the size of the icon.
		/// </summary>
		public IconSize IconSize { get; set; }

		/// <summary>
		/// Gets or sets the view option to use when creating messages.
		/// </summary>
		public MessageViewOption ViewOption { get; set; }

		/// <summary>
		/// Gets or sets the selected view.
		/// </summary>
		public ViewDetails SelectedView { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether leaders are added automatically for the message.
		/// </summary>
		public bool AutoAddLeaders { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether new messages should only be added to empty tests.
		/// </summary>
		public bool AddOnlyToEmptyTests { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to reorganize existing messages.
		/// </summary>
		public bool AutoSortExistingMessages { get; set; }
		#endregion

		#region Methods
		/// <summary>
		/// This method sets the message to the options.
		/// </summary>
		/// <param name="message">Message to set.</param>
		public void SetMessageToOptions(Message message)
		{
			// Copies styling only; caption, text, ID and message set are left as they are on the
			// message.
			message.DisplayStyle = DisplayStyle;
			message.OverallWidth = OverallWidth;
			message.FitWidth = FitWidth;
			message.CaptionTextColor = CaptionTextColor;
			message.CaptionBackgroundColor = CaptionBackgroundColor;
			message.CaptionJustification = CaptionJustification;
			message.CaptionFontName = CaptionFontName;
			message.CaptionFontSize = CaptionFontSize;
			message.MessageTextColor = MessageTextColor;
			message.MessageBackgroundColor = MessageBackgroundColor;
			message.MessageJustification = MessageJustification;
			message.MessageFontName = MessageFontName;
			message.MessageFontSize = MessageFontSize;
			message.Icon = Icon;
			message.IconFile = IconFile;
			message.IconSize = IconSize;
		}

		/// <summary>
		/// Method intended to create a new message from a test.
		/// </summary>
		/// <param name="ID">Message ID</param>
		/// <param name="messageSetID">Message set ID.</param>
		/// <param name="test">Test to base name and message text from.</param>
		/// <returns>New message.</returns>
		public Message CreateTestMessage(int ID, int messageSetID, Test test)
		{
			string caption;
			// Unknown source values fall through to Name via the shared default label.
			switch (CaptionSourceType)
			{
				default:
				case MessageTextSource.Name:
					caption = test.Name;
					break;
				case MessageTextSource.Description:
					caption = test.Description;
					break;
				case MessageTextSource.Attribute:
					// An attribute source with no template, or a test lacking that attribute,
					// falls back to the test name instead of an empty caption.
					if (CaptionAttribute == null)
					{
						caption = test.Name;
					}
					else
					{
						EVRALIX.Project.Types.Attr? attr = test.Attributes.FindAttibuteByID(CaptionAttribute.ID);
						if(attr == null)
						{
							caption = test.Name;
						}
						else
						{
							caption = attr.ToString();
                        }
                    }
					break;
			}

			string text;
			switch(MessageSourceType)
			{
				default:
				case MessageTextSource.Name:
					text = test.Name;
					break;
				case MessageTextSource.Description:
					text = test.Description;
					break;
				case MessageTextSource.Attribute:
					// Same fallback rules as the caption: a missing template or attribute gives
					// the test name.
					if (MessageAttribute == null)
					{
						text = test.Name;
					}
					else
					{
                        EVRALIX.Project.Types.Attr? attr = test.Attributes.FindAttibuteByID(MessageAttribute.ID);
                        if (attr == null)
                        {
                            text = test.Name;
                        }
                        else
                        {
                            text = attr.ToString();
                        }
                    }
					break;
			}

			return new Message(ID, messageSetID, caption, text, this);
		}

		/// <summary>
		/// This method is intended to create the messages based on a collection of tests.
		/// </summary>
		/// <param name="diagnostic">Diagnostic to add messages to.</param>
		/// <param name="tests">Tests to create messages for.</param>
        /// <param name="owner">Owner window, this is the owner of any message boxes that may be displayed.</param>
		public void CreateTestMessages(WorkbenchDiagnostic diagnostic, List<Test>? tests, Window owner)
		{
			// Without a diagnostic or its design there is nowhere to put messages or sets, so
			// nothing is changed.
			if (diagnostic == null)
			{
				return;
			}

			EVRALIX.Project.ProjectData design = diagnostic.Design;
			if (design == null)
			{
				return;
			}

            #region create messages for each test in the list given
            
            // create lists to speed up searching
            SortedIIDHashNameList<EVRALIX.Project.Tests.TestGroup> groupLookup = new SortedIIDHashNameList<EVRALIX.Project.Tests.TestGroup>();
            // Lookups are built once so each test does not rescan the groups and sets; sets
            // created below must also be added here to keep it current.
            foreach (EVRALIX.Project.Tests.TestGroup group in design.TestGroups)
            {
                groupLookup.Add(group);
            }
            SortedIIDHashNameList<MessageSet> setLookup = new SortedIIDHashNameList<MessageSet>();
            foreach (MessageSet set in diagnostic.MessageSets)
            {
                setLookup.Add(set);
            }

            // A null tests list is not guarded and will throw here.
            foreach (EVRALIX.Project.Tests.Test test in tests)
            {
                EVRALIX.Project.Tests.TestDetails? testDetails = test.TestDetails;
                if (testDetails != null)
                {
                    MessageSet? set = null;
                    Message? message = null;

                    #region Remove any bad references to a message
                    // Walks backwards so RemoveAt does not shift the indexes still to be visited.
                    // Drops message IDs that no longer exist in the diagnostic, so the Count check
                    // below sees only live messages.
                    int i = testDetails.Messages.Count;
                    while ((i -= 1) >= 0)
                    {
                        message = diagnostic.PopupMessages.Find(testDetails.Messages[i]);
                        if (message == null)
                        {
                            testDetails.Messages.RemoveAt(i);
                        }
                    }
                    EVRALIX.Project.Tests.TestGroup? testGroup = null;
                    #endregion


                    #region Auto sort test messages
                    // Tests that already have messages only get new ones when AddOnlyToEmptyTests
                    // is false; otherwise they go to the else branch only if empty.
                    if (testDetails.Messages.Count > 0 &&
                        AddOnlyToEmptyTests)
                    {
                        //Auto sort
                        if (AutoSortExistingMessages)
                        {
                            // Sorting moves existing messages into the set named after the test's
                            // group, creating that set if none exists; tests with no group are
                            // left alone.
                            testGroup = design.TestGroups.FindByID(test.TestGroup_ID);
                            if (testGroup != null)
                            {
                                set = setLookup.FindByName(testGroup.Name);

                                if (set == null)
                                {
                                    // Passing -1 appears to let the collection pick the ID; the
                                    // new set is added to the lookup so later tests in the same
                                    // group reuse it.
                                    set = diagnostic.MessageSets.AddNewMessageSet(-1, testGroup.Name);
                                    setLookup.Add(set);
                                }

                                // change the message set for all messages
                                i = testDetails.Messages.Count;
                                // Repeats the stale-reference sweep, since the list is walked
                                // again here to reassign sets.
                                while ((i -= 1) >= 0)
                                {
                                    message = diagnostic.PopupMessages.Find(testDetails.Messages[i]);
                                    if (message == null)
                                    {
                                        testDetails.Messages.RemoveAt(i);
                                    }
                                    else
                                    {
                                        // Only writes when the set differs, leaving already sorted
                                        // messages untouched.
                                        if (message.MessageSetID != set.ID)
                                        {
                                            message.MessageSetID = set.ID;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    #endregion

                    #region Add new test messages
                    else
                    {
                        #region Find the message set that will be used
                        // A null SelectedMessageSet means no message is created for the test.
                        if (MessageSetSelection == MessageSetSelection.AddToSelectedMessageSet)
                        {
                            set = SelectedMessageSet;
                        }
                        else
                        {
                            testGroup = design.TestGroups.FindByID(test.TestGroup_ID);
                            if (testGroup == null)
                            {
                                // With group-based placement, a test without a group gets no
                                // message.
                                continue;
                            }

                            set = setLookup.FindByName(testGroup.Name);
                            if (set == null)
                            {
                                set = diagnostic.MessageSets.AddNewMessageSet(-1, testGroup.Name);
                                setLookup.Add(set);
                            }
                        }
                        #endregion

                        if (set != null)
                        {
                            // The ID is taken before Add, so the message must be added to
                            // PopupMessages before the next GetNextID call to avoid reuse.
                            message = CreateTestMessage(diagnostic.PopupMessages.GetNextID(), set.ID, test);
                            testDetails.Messages.Add(message.ID);
                            diagnostic.PopupMessages.Add(message);

                            if (ViewOption == MessageViewOption.AddToRelatedViews)
                            {
                                SortedIntList itemIDs = GetItemIDsForTest(design, test);

                                #region add message to related views for each item in the test
                                // look through the views to see if they contain one of the items the message is linked to
                                foreach (ViewDetails viewDetails in diagnostic.AllViews)
                                {
                                    // Object views are skipped, as are views without an overlay.
                                    if (viewDetails.ViewType != ViewDetailsType.Object && // exclude object views
                                        viewDetails.Overlay != null)
                                    {
                                        Overlay overlay = viewDetails.Overlay;

                                        #region check if this view has any of the items linked to the message addded to the view
                                        // AddMessageToView may run once per matching item in a
                                        // view; it finds the existing reference on later calls, so
                                        // only leaders are added again.
                                        foreach (int itemID in itemIDs)
                                        {
                                            Item? item = design.Items.Find(itemID);
                                            if (item != null &&
                                                overlay.Associations.Find(item).Count > 0)
                                            {
                                                AddMessageToView(viewDetails, itemIDs, message, diagnostic, test, owner);
                                            }
                                        }
                                        #endregion
                                    }
                                }
                                #endregion
                            }
                            else if (ViewOption == MessageViewOption.AddToSelectedView)
                            {
                                #region add the message to the selected view
                                if (SelectedView != null)
                                {
                                    // Passing null item IDs makes the leader step work them out
                                    // from the test.
                                    AddMessageToView(SelectedView, null, message, diagnostic, test, owner);
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// This method adds a message to a view, it does this by creating a new message reference in the overlay
        /// and adding leader lines and references to the resulting instances in the overlay.
        /// </summary>
        /// <param name="view">The view to add the message to.</param>
        /// <param name="itemIDs">The list of item IDs this message is linked to.</param>
        /// <param name="message">The message to add to the view.</param>
        /// <param name="diagnostic">The workbench diagnostic that owns the message, this is needed so we can
        /// find the associated test for the message.</param>
        /// <param name="test">The test that the message is associated with.</param>
        /// <param name="owner">The message box owner, this is needed if a message box ends up being displayed.</param>
        private void AddMessageToView(ViewDetails view, SortedIntList? itemIDs, Message message, WorkbenchDiagnostic diagnostic, EVRALIX.Project.Tests.Test test, Window owner)
        {
            Overlay? overlay = view.Overlay;
            if (overlay == null)
            {
                return;
            }

            #region create references in the overlay
            // One reference per message per overlay; an existing one is reused, so repeat calls do
            // not duplicate it.
            OverlayMessageReference? reference = overlay.PopupMessages.Find(message.ID);
            if (reference == null)
            {
                #region create new reference in the view overlay
                reference = new OverlayMessageReference(message);
                overlay.PopupMessages.Add(reference);
                // Saves right away, but only when a reference was added; leaders added below are
                // not saved here.
                overlay.SaveXML(false, true, owner);
                #endregion


            }
            #endregion

            #region Add leaders for the message instances
            // Leaders are added even when the reference already existed, covering items found
            // after it was created.
            if (AutoAddLeaders && reference != null)
            {
                AddLeadersForMessageInView(diagnostic, test, reference, message, view, itemIDs);
            }
            #endregion
        }


        /// <summary>
        /// This method adds leader lines for the instance of a message to all the items the message is linked to.
        /// </summary>
        private static void AddLeadersForMessageInView(WorkbenchDiagnostic? diagnostic, EVRALIX.Project.Tests.Test? test, OverlayMessageReference? reference, Message? message, ViewDetails? view, SortedIntList? itemIDs)
        {
            // Any missing input silently adds no leaders.
            if (diagnostic == null || test == null || message == null || view == null)
            {
                return;
            }

            EVRALIX.Project.ProjectData? design = diagnostic.Design;
            if (design == null)
            {
                return;
            }

            Overlay? overlay = view.Overlay;
            if (overlay == null)
            {
                return;
            }

            if (itemIDs == null)
            {
                itemIDs = GetItemIDsForTest(design, test);
            }

            if (itemIDs != null)
            {
                foreach (int itemID in itemIDs)
                {
                    Item? item = design.Items.Find(itemID);
                    if (item != null)
                    {
                        foreach (Association association in overlay.Associations.Find(item))
                        {
                            SKRect bounds = association.GetBounds();
                            Avalonia.Rect aBounds = new Avalonia.Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);
                            // Leader end point is the centre of the association bounds, e.g. Left
                            // 10, Width 40, Top 20, Height 30 gives (30, 35).
                            SKPoint point = new SKPoint((float)(aBounds.Left + ((aBounds.Right - aBounds.Left) / 2.0)), (float)(aBounds.Top + ((aBounds.Bottom - aBounds.Top) / 2.0)));
                            // Every instance of the message in this view gets a leader to each
                            // linked item.
                            foreach (OverlayMessageReferenceInstance instance in reference.Instances)
                            {
                                bool alreadyAdded = false;
                                foreach (LeaderLine line in instance.LeaderLines)
                                {
                                    List<SKPoint> linePts = line.Points;
                                    // A leader whose last point is already this centre counts as a
                                    // duplicate, so repeat runs add nothing new; each line is
                                    // assumed to hold at least one point.
                                    if (linePts[linePts.Count - 1] == point)
                                    {
                                        alreadyAdded = true;
                                        break;
                                    }
                                }
                                if (!alreadyAdded)
                                {
                                    instance.LeaderLines.Add(new LeaderLine(point));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This method gets a list of the item IDs for a test.
        /// </summary>
        /// <param name="design"></param>
        /// <param name="test"></param>
        /// <returns></returns>
        private static SortedIntList GetItemIDsForTest(ProjectData? design, EVRALIX.Project.Tests.Test? test)
        {
            // Collects the item IDs behind the test's covered functions and failure modes; returns
            // an empty list when design or test is null.
            SortedIntList itemIDs = new SortedIntList();

            if (design != null &&
                test != null)
            {
                foreach (EVRALIX.Project.Tests.Coverage coverage in test.Coverages)
                {
                    // for each function item linked to test functions
                    foreach (int testFunctionID in coverage.TestFunction_IDs)
                    {
                        Function? testFunction = design.Functions.Find(testFunctionID);
                        if (testFunction != null)
                        {
                            // SortedIntList is used so an item reached through several functions
                            // or modes is gathered in sorted order for lookups.
                            itemIDs.Add(testFunction.Item_ID);
                        }
                    }

                    // for each failure mode item linked to test failure modes
                    foreach (int testFailureModeID in coverage.TestFailureMode_IDs)
                    {
                        FailureMode? testMode = design.FailureModes.Find(testFailureModeID);
                        if (testMode != null)
                        {
                            itemIDs.Add(testMode.Item_ID);
                        }
                    }
                }
            }

            return itemIDs;
        }
        #endregion
    }
}
