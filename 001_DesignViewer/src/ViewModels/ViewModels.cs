/*
 * Defines the row and option types that the viewer's grids, combo boxes and trees bind to, and
 * builds the suspect tree from the session's current diagnosis. BuildSuspectTree sends each
 * suspected failure mode or function (or, failing those, each repair item) up its parent chain
 * through GetRootList, GetItemRootList and FillTop. Those three share one BuildContext, whose
 * per-ID caches make suspects under a common ancestor land in the same list. A total probability
 * is summed over all resulting top-level lists before any SuspectNode is made, because each node's
 * percentage divides by it. GetAttributes and GetConnections then read a selected node's Tag to
 * fill the detail panels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Media.Imaging;
using Avalonia.Svg.Skia;
using CommunityToolkit.Mvvm.ComponentModel;
using EVRALIX.Project;
using EVRALIX.Project.Diagnostics;
using EVRALIX.Project.Design;
using EVRALIX.Project.Types;
using EVRALIX.Workbench.Session;
using DesignViewer.Commenting;

namespace DesignViewer.ViewModels;

// ────────────────────────────────────────────────────────────────
// Combobox items for comment panel
// ────────────────────────────────────────────────────────────────

public class ProposedValueItem
{
    /// <summary>
    /// Pairs a label with a ProposedValue; ToString returns the label, so a ComboBox showing items
    /// by ToString displays DisplayName rather than the type name.
    /// </summary>
    public ProposedValueItem(string displayName, ProposedValue value)
    {
        DisplayName = displayName;
        Value = value;
    }
    public string DisplayName { get; }
    public ProposedValue Value { get; }
    public override string ToString() => DisplayName;
}

public class CommentTypeItem
{
    /// <summary>
    /// Same label/value pairing as ProposedValueItem, here for CommentType values.
    /// </summary>
    public CommentTypeItem(string displayName, CommentType value)
    {
        DisplayName = displayName;
        Value = value;
    }
    public string DisplayName { get; }
    public CommentType Value { get; }
    public override string ToString() => DisplayName;
}

public class CommentStatusItem
{
    /// <summary>
    /// Same label/value pairing as ProposedValueItem, here for CommentStatus values.
    /// </summary>
    public CommentStatusItem(string displayName, CommentStatus value)
    {
        DisplayName = displayName;
        Value = value;
    }
    public string DisplayName { get; }
    public CommentStatus Value { get; }
    public override string ToString() => DisplayName;
}

// ────────────────────────────────────────────────────────────────
// Model classes
// ────────────────────────────────────────────────────────────────

public class AttributeRow
{
    public string Name { get; }
    public string Value { get; }

    /// <summary>
    /// One name/value pair; GetAttributes makes one for each attribute that has a non-blank
    /// template name.
    /// </summary>
    public AttributeRow(string name, string value)
    {
        Name = name;
        Value = value;
    }
}

public class TestParameterRow
{
    public string Name { get; }
    public string Value { get; }
    public string Usage { get; }

    public TestParameterRow(string name, string value, string usage)
    {
        Name = name;
        Value = value;
        Usage = usage;
    }
}

public class StatisticRow
{
    public string Number { get; }
    public string Label { get; }
    public string Value { get; }

    public StatisticRow(string number, string label, string value)
    {
        Number = number;
        Label = label;
        Value = value;
    }
}

public class FaultGroupRow
{
    public int ID { get; }
    public string Name { get; }
    public int Size { get; }
    public double Cost { get; }
    public double Time { get; }
    public double Probability { get; }
    public List<FaultGroupAttributeValue> ExtraAttributes { get; }

    /// <summary>
    /// The attribute list is optional; passing null stores a new empty list, so ExtraAttributes is
    /// never null for bindings or loops.
    /// </summary>
    public FaultGroupRow(int id, string name, int size, double cost, double time, double probability, List<FaultGroupAttributeValue>? extraAttributes = null)
    {
        ID = id;
        Name = name;
        Size = size;
        Cost = cost;
        Time = time;
        Probability = probability;
        ExtraAttributes = extraAttributes ?? new List<FaultGroupAttributeValue>();
    }
}

public class FaultGroupAttributeValue
{
    public string Name { get; }
    public string Value { get; }

    public FaultGroupAttributeValue(string name, string value)
    {
        Name = name;
        Value = value;
    }
}

public class ConnectionNode
{
    public string Text { get; }
    public string IconPath { get; }
    public ObservableCollection<ConnectionNode> Children { get; } = new();

    /// <summary>
    /// Children starts empty; GetConnections fills it only for the two folder nodes, whose children
    /// are the individual port entries.
    /// </summary>
    public ConnectionNode(string text, string iconPath)
    {
        Text = text;
        IconPath = iconPath;
    }
}

/// <summary>
/// Every property except RowBackground is set once in the constructor; RowBackground is a plain
/// auto-property, so setting it raises no PropertyChanged from this class.
/// </summary>
public class SuspectNode : ObservableObject
{
    public string Name { get; }
    public string ProbabilityText { get; }
    public double Probability { get; }
    public string IconPath { get; }
    public bool IsRepairItem { get; }
    public IBrush RowBackground { get; set; }
    public IBrush TextForeground { get; }
    public object? Tag { get; }

    public ObservableCollection<SuspectNode> Children { get; } = new();

    /// <summary>
    /// Pale yellow row background, used when IsCurrentlyIsolated is false.
    /// </summary>
    private static readonly IBrush SuspectBrush = new SolidColorBrush(Color.FromRgb(255, 255, 225));
    /// <summary>
    /// Pale red row background, used when the session counts as isolated.
    /// </summary>
    private static readonly IBrush IsolatedBrush = new SolidColorBrush(Color.FromRgb(255, 225, 225));
    /// <summary>
    /// Black is used for item and repair rows, blue for failure-mode rows and magenta for function
    /// rows.
    /// </summary>
    private static readonly IBrush BlackText = Brushes.Black;
    private static readonly IBrush BlueText = new SolidColorBrush(Color.FromRgb(0, 0, 200));
    private static readonly IBrush MagentaText = new SolidColorBrush(Color.FromRgb(180, 0, 180));

    public SuspectNode(
        string name,
        double probability,
        string iconPath,
        bool isRepairItem,
        IBrush rowBackground,
        IBrush textForeground,
        object? tag = null)
    {
        Name = name;
        Probability = probability;
        // Any value of zero or below shows an empty cell; 12.5 shows as "12.5000%". Callers pass
        // values already scaled to percentages whenever the grand total is positive.
        ProbabilityText = probability > 0 ? probability.ToString("0.0000") + "%" : string.Empty;
        IconPath = iconPath;
        IsRepairItem = isRepairItem;
        RowBackground = rowBackground;
        TextForeground = textForeground;
        Tag = tag;
    }

    /// <summary>
    /// Builds the suspect tree from the current diagnosis.
    /// </summary>
    public static ObservableCollection<SuspectNode> BuildSuspectTree(WorkbenchSession session, ProjectData design, bool sortByProbability)
    {
        var roots = new ObservableCollection<SuspectNode>();

        // Both early returns yield an empty collection, not null, so the bound tree simply clears.
        var diagnosis = session.CurrentMainDiagnosis;
        if (diagnosis == null)
            return roots;

        var suspects = diagnosis.SuspectedFailures;
        if (suspects == null || !suspects.HasSuspects)
            return roots;

        // One background is chosen for the whole tree, so every row shares the same isolated or
        // suspect colour.
        var backColor = IsCurrentlyIsolated(session, design) ? IsolatedBrush : SuspectBrush;

        var ctx = new BuildContext
        {
            Design = design,
            Suspects = suspects,
            RepairItems = suspects.RepairItems,
            BackColor = backColor,
            TotalProb = 0.0,
        };

        var topLevelItems = new List<ItemListLocal>();
        BuildTreeItems(ctx, suspects, topLevelItems);

        // The grand total must be complete before any node is built, since every row's percentage
        // is computed against it.
        foreach (var il in topLevelItems)
        {
            UpdateTotalProb(il, ref ctx.TotalProb);
        }

        foreach (var il in topLevelItems)
        {
            var node = CreateItemListNode(ctx, il, ctx.TotalProb);
            if (node != null)
                roots.Add(node);
        }

        // Only the top level is sorted; child rows keep the order in which their lists were
        // filled.
        SortNodes(roots, sortByProbability);
        return roots;
    }

    /// <summary>
    /// With no current step the answer is false. Dynamic procedures and grouped-status sessions
    /// defer to IsFullyIsolated. Any other session counts as isolated only when the current step
    /// executes a Test.
    /// </summary>
    private static bool IsCurrentlyIsolated(WorkbenchSession session, ProjectData design)
    {
        var currentStep = session.CurrentStep;
        if (currentStep == null) return false;

        if (design.IsDynamicProcedure)
        {
            return session.IsFullyIsolated;
        }
        else if (session.IsGroupedStatus)
        {
            return session.IsFullyIsolated;
        }
        else
        {
            // A step with no Execution falls through to false.
            if (currentStep.Execution?.ExecutionType == ExecutionType.Test)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shared state for one tree build. RootLists caches, by item ID, the lists for repair items,
    /// their ancestors and parentless top items. SubItemLists caches the intermediate non-repair
    /// items. Reusing these entries is what merges suspects under one item into one branch.
    /// </summary>
    private class BuildContext
    {
        public ProjectData Design;
        public SuspectedFailures Suspects;
        public RootFailureCollection RepairItems;
        public IBrush BackColor;
        public double TotalProb;
        public SortedList<int, ItemListLocal> RootLists = new();
        public Dictionary<int, ItemListLocal> SubItemLists = new();
    }

    private class ItemListLocal
    {
        /// <summary>
        /// Children mixes object kinds: FailureMode, Function, or nested ItemListLocal (including
        /// SuspectItemLocal).
        /// </summary>
        public IItemObject Item;
        public bool HasChildren => Children.Count > 0;
        public List<object> Children = new();

        public ItemListLocal(IItemObject item)
        {
            Item = item;
        }
    }

    /// <summary>
    /// Marks a repair-item level. FailProb is the IsolatedFailProb of the matching RepairItem, or 0
    /// when none matches. The connection collections are those found for the item's fault-group ID.
    /// </summary>
    private class SuspectItemLocal : ItemListLocal
    {
        public double FailProb;
        public SuspectedConnectionCollection DownstreamConnections;
        public SuspectedConnectionCollection UpstreamConnections;

        public SuspectItemLocal(IItemObject item, double isolatedProb, SuspectedConnectionCollection downstream, SuspectedConnectionCollection upstream)
            : base(item)
        {
            FailProb = isolatedProb;
            DownstreamConnections = downstream;
            UpstreamConnections = upstream;
        }
    }

    /// <summary>
    /// Failure modes and functions take precedence, and failure modes are walked before functions.
    /// The repair-item branch runs only when neither kind is present. Suspects whose record cannot
    /// be found, or that have no parent, are skipped.
    /// </summary>
    private static void BuildTreeItems(BuildContext ctx, SuspectedFailures suspects, List<ItemListLocal> topLevelItems)
    {
        if (suspects.SuspectedFailureModes.Count > 0 || suspects.SuspectedFunctions.Count > 0)
        {
            foreach (RootFailure rf in suspects.SuspectedFailureModes)
            {
                var fm = ctx.Design.FailureModes.Find(rf.SuspectID);
                if (fm?.ParentItemObject != null)
                {
                    var rootList = GetRootList(ctx, fm);
                    // Top lists whose item is screened or not tested/repaired are not shown.
                    if (rootList != null && ShouldDisplayItem(rootList))
                        AddOrInsertItemList(topLevelItems, rootList);
                }
            }

            foreach (RootFailure rf in suspects.SuspectedFunctions)
            {
                var fn = ctx.Design.Functions.Find(rf.SuspectID);
                if (fn?.ParentItemObject != null)
                {
                    var rootList = GetRootList(ctx, fn);
                    if (rootList != null && ShouldDisplayItem(rootList))
                        AddOrInsertItemList(topLevelItems, rootList);
                }
            }
        }
        else if (suspects.RepairItems.Count > 0)
        {
            foreach (RootFailure rootFailure in ctx.RepairItems)
            {
                Item item = ctx.Design.Items.Find(rootFailure.SuspectID);
                // In the repair-only branch only items marked RepairItem are used. A null child is
                // passed, so such a list starts with no children.
                if (item != null && item.RepairItemVisibility == RepairItemVisibility.RepairItem)
                {
                    var itemList = GetItemRootList(ctx, null, item);
                    if (itemList != null)
                        AddOrInsertItemList(topLevelItems, itemList);
                }
            }
        }
    }

    /// <summary>
    /// Finds the next level up from a failure mode or function (through its ParentItemObject) or
    /// from an item list (through the parent of its Item or ItemObject). Any other object type
    /// yields null. When a parent exists the walk continues in GetItemRootList; otherwise the list
    /// itself is the top of the tree.
    /// </summary>
    private static ItemListLocal? GetRootList(BuildContext ctx, object child)
    {
        IItemObject? nextHigher = null;
        if (child is IParentItemObject pio)
        {
            nextHigher = pio.ParentItemObject;
        }
        else if (child is ItemListLocal ill)
        {
            if (ill.Item is Item ownItem)
            {
                nextHigher = ownItem.ParentItemObject;
            }
            else if (ill.Item is ItemObject ownImplementation)
            {
                nextHigher = ownImplementation.ParentItem;
            }
        }
        else
        {
            return null;
        }

        if (nextHigher == null)
        {
            // A parentless list that is not yet cached is wrapped as a SuspectItemLocal, even when
            // the item is not a repair item; FailProb then stays 0 unless a matching RepairItem
            // exists.
            if (child is ItemListLocal childItemList)
            {
                var item = childItemList.Item;
                double isolatedProb = 0;
                foreach (RootFailure rootFailure in ctx.RepairItems)
                {
                    if (rootFailure.SuspectID == item.ID && rootFailure is RepairItem ri)
                    {
                        isolatedProb = ri.IsolatedFailProb;
                        break;
                    }
                }

                var downstream = ctx.Suspects.DownstreamConnections.FindByFaultGroupID(item.ID);
                var upstream = ctx.Suspects.UpstreamConnections.FindByFaultGroupID(item.ID);

                // When the item already has a top list, the new list's children are merged into it
                // instead of creating a second root.
                if (ctx.RootLists.ContainsKey(item.ID))
                {
                    var existList = ctx.RootLists[item.ID];
                    foreach (var childVal in childItemList.Children)
                    {
                        // A child that is an IItemObject whose ID is cached in RootLists is added
                        // as that cached list instead of itself; each addition is guarded by
                        // Contains to avoid duplicates.
                        if (childVal is IItemObject io && ctx.RootLists.ContainsKey(io.ID))
                        {
                            var childList = ctx.RootLists[io.ID];
                            if (!existList.Children.Contains(childList))
                                existList.Children.Add(childList);
                        }
                        else if (childVal != null && !existList.Children.Contains(childVal))
                        {
                            existList.Children.Add(childVal);
                        }
                    }
                    return existList;
                }
                else
                {
                    var rootList = new SuspectItemLocal(item, isolatedProb, downstream, upstream);
                    rootList.Children.AddRange(childItemList.Children);
                    ctx.RootLists.Add(item.ID, rootList);
                    return rootList;
                }
            }
            return null;
        }
        else
        {
            return GetItemRootList(ctx, child, nextHigher);
        }
    }

    /// <summary>
    /// Example: failure mode F under component C, under repair item R, under assembly A.
    /// GetRootList(F) reaches C; C is not a repair item, so list C (holding F) goes into
    /// SubItemLists and its parent R is resolved. R is a repair item, so SuspectItemLocal R gets
    /// child C. FillTop then wraps R in list A, and A is returned as the top.
    /// </summary>
    private static ItemListLocal GetItemRootList(BuildContext ctx, object? child, IItemObject nextHigher)
    {
        if (ctx.Suspects.IsRepairItem(nextHigher.ID))
        {
            double isolatedProb = 0;
            foreach (RootFailure rootFailure in ctx.RepairItems)
            {
                if (rootFailure.SuspectID == nextHigher.ID && rootFailure is RepairItem ri)
                {
                    isolatedProb = ri.IsolatedFailProb;
                    break;
                }
            }

            SuspectItemLocal rootList;
            if (ctx.RootLists.ContainsKey(nextHigher.ID))
            {
                // If the cached entry for this ID is a plain ItemListLocal, a new SuspectItemLocal
                // is built in its place, so the result is always a repair-level list.
                rootList = ctx.RootLists[nextHigher.ID] as SuspectItemLocal ?? new SuspectItemLocal(nextHigher, isolatedProb, ctx.Suspects.DownstreamConnections.FindByFaultGroupID(nextHigher.ID), ctx.Suspects.UpstreamConnections.FindByFaultGroupID(nextHigher.ID));
                if (child != null && !rootList.Children.Contains(child)) rootList.Children.Add(child);
            }
            else
            {
                var downstream = ctx.Suspects.DownstreamConnections.FindByFaultGroupID(nextHigher.ID);
                var upstream = ctx.Suspects.UpstreamConnections.FindByFaultGroupID(nextHigher.ID);
                rootList = new SuspectItemLocal(nextHigher, isolatedProb, downstream, upstream);
                ctx.RootLists.Add(nextHigher.ID, rootList);
                if (child != null) rootList.Children.Add(child);
            }

            // Ancestors above a repair item are added as plain lists by FillTop, and the topmost
            // one is returned.
            if (nextHigher.ParentItemObject != null)
            {
                return FillTop(ctx, rootList, nextHigher.ParentItemObject);
            }
            return rootList;
        }
        else
        {
            if (!ctx.SubItemLists.TryGetValue(nextHigher.ID, out var newChild))
            {
                newChild = new ItemListLocal(nextHigher);
                ctx.SubItemLists.Add(nextHigher.ID, newChild);
            }
            if (child != null && !newChild.Children.Contains(child)) newChild.Children.Add(child);
            // GetRootList never returns null for an ItemListLocal argument; it either returns a
            // top list or recurses into GetItemRootList, which always returns one.
            return GetRootList(ctx, newChild)!;
        }
    }

    /// <summary>
    /// Wraps each ancestor above a repair level in a plain ItemListLocal cached in RootLists,
    /// reusing an existing entry and adding the child only once. The recursion ends at the topmost
    /// ancestor, which is returned.
    /// </summary>
    private static ItemListLocal FillTop(BuildContext ctx, ItemListLocal child, IItemObject nextHigher)
    {
        ItemListLocal rootList;
        if (ctx.RootLists.ContainsKey(nextHigher.ID))
        {
            rootList = ctx.RootLists[nextHigher.ID];
            if (!rootList.Children.Contains(child))
                rootList.Children.Add(child);
        }
        else
        {
            rootList = new ItemListLocal(nextHigher);
            ctx.RootLists.Add(nextHigher.ID, rootList);
            rootList.Children.Add(child);
        }

        if (nextHigher.ParentItemObject != null)
        {
            return FillTop(ctx, rootList, nextHigher.ParentItemObject);
        }
        return rootList;
    }

    /// <summary>
    /// Only Item instances are checked against the three hidden visibilities; any other IItemObject
    /// is always displayed.
    /// </summary>
    private static bool ShouldDisplayItem(ItemListLocal item)
    {
        if (item.Item is Item designItem)
        {
            return designItem.RepairItemVisibility != RepairItemVisibility.Screened
                && designItem.RepairItemVisibility != RepairItemVisibility.NotTestedOrRepaired
                && designItem.RepairItemVisibility != RepairItemVisibility.ScreenedNotTestedOrRepaired;
        }
        return true;
    }

    /// <summary>
    /// Top lists are matched by reference on Item. An unmatched list is appended. For a matched
    /// list only the first child of the new list is merged in.
    /// </summary>
    private static void AddOrInsertItemList(List<ItemListLocal> baseList, ItemListLocal itemList)
    {
        ItemListLocal? foundList = null;
        foreach (var il in baseList)
        {
            if (il.Item == itemList.Item)
            {
                foundList = il;
                break;
            }
        }

        if (foundList == null)
        {
            baseList.Add(itemList);
        }
        else
        {
            if (itemList.Children.Count > 0)
            {
                var firstChild = itemList.Children[0];
                if (firstChild is ItemListLocal childIl)
                {
                    // The recursion works on a new list built from the found list's ItemListLocal
                    // children, not on foundList.Children itself.
                    AddOrInsertItemList(foundList.Children.OfType<ItemListLocal>().ToList(), childIl);
                }
                else
                {
                    if (!foundList.Children.Contains(firstChild))
                        foundList.Children.Add(firstChild);
                }
            }
        }
    }

    /// <summary>
    /// Adds each repair level's FailProb plus the Probability of every downstream and upstream
    /// connection, recursing through nested lists; failure modes and functions add nothing.
    /// Example: repairs at 0.2 and 0.3 plus one connection at 0.1 give a total of 0.6.
    /// </summary>
    private static void UpdateTotalProb(ItemListLocal il, ref double total)
    {
        if (il is SuspectItemLocal suspectIl)
        {
            total += suspectIl.FailProb;
            foreach (SuspectedConnection con in suspectIl.DownstreamConnections)
            {
                total += con.Probability;
            }
            foreach (SuspectedConnection con in suspectIl.UpstreamConnections)
            {
                total += con.Probability;
            }
        }

        foreach (var child in il.Children)
        {
            if (child is ItemListLocal childIl)
            {
                UpdateTotalProb(childIl, ref total);
            }
        }
    }

    /// <summary>
    /// Repair levels show FailProb as a percentage of the grand total: with a total of 0.6, a
    /// FailProb of 0.2 shows 33.3333%. Other levels show the sum of their descendants' repair
    /// percentages. Connection probabilities enlarge the total but get no row here. This method
    /// never returns null.
    /// </summary>
    private static SuspectNode? CreateItemListNode(BuildContext ctx, ItemListLocal il, double totalProb)
    {
        bool isRepairItem = il is SuspectItemLocal;
        string iconPath;
        double prob;

        if (isRepairItem)
        {
            var suspectIl = (SuspectItemLocal)il;
            // When the total is not positive, the raw FailProb is shown unscaled.
            prob = totalProb > 0 ? 100d * suspectIl.FailProb / totalProb : suspectIl.FailProb;
            iconPath = "avares://EVRALIXProject/SvgImages/RepairsSolid16.svg";
        }
        else
        {
            prob = SumChildRepairProb(il, totalProb);
            iconPath = GetItemIconPath(il.Item);
        }

        // The underlying item becomes the Tag, which GetAttributes and GetConnections later read
        // for the selected row.
        var node = new SuspectNode(
            il.Item?.Name ?? string.Empty,
            prob,
            iconPath,
            isRepairItem,
            ctx.BackColor,
            BlackText,
            il.Item);

        foreach (var child in il.Children)
        {
            AddChildNode(ctx, node.Children, child, totalProb);
        }

        return node;
    }

    /// <summary>
    /// SuspectItemLocal is tested before ItemListLocal because it is a subclass and would otherwise
    /// take the plain-item path. Children of any other type are ignored.
    /// </summary>
    private static void AddChildNode(BuildContext ctx, ObservableCollection<SuspectNode> parentNodes, object child, double totalProb)
    {
        if (child is SuspectItemLocal suspectIl)
        {
            double prob = totalProb > 0 ? 100d * suspectIl.FailProb / totalProb : suspectIl.FailProb;
            var childNode = new SuspectNode(
                suspectIl.Item?.Name ?? string.Empty,
                prob,
                "avares://EVRALIXProject/SvgImages/RepairsSolid16.svg",
                true,
                ctx.BackColor,
                BlackText,
                suspectIl.Item);

            foreach (var c in suspectIl.Children)
            {
                AddChildNode(ctx, childNode.Children, c, totalProb);
            }
            parentNodes.Add(childNode);
        }
        else if (child is ItemListLocal itemListIl)
        {
            double prob = SumChildRepairProb(itemListIl, totalProb);
            string iconPath = GetItemIconPath(itemListIl.Item);
            var childNode = new SuspectNode(
                itemListIl.Item?.Name ?? string.Empty,
                prob,
                iconPath,
                false,
                ctx.BackColor,
                BlackText,
                itemListIl.Item);

            foreach (var c in itemListIl.Children)
            {
                AddChildNode(ctx, childNode.Children, c, totalProb);
            }
            parentNodes.Add(childNode);
        }
        else if (child is FailureMode fm)
        {
            var item = fm.ParentItemObject as ItemObject;
            var childNode = new SuspectNode(
                (item != null ? item.Name + ": " + fm.Name : fm.Name),
                0d,
                "avares://EVRALIXProject/SvgImages/FailureMode.svg",
                false,
                ctx.BackColor,
                BlueText,
                fm);

            parentNodes.Add(childNode);
        }
        else if (child is Function fn)
        {
            var item = fn.ParentItemObject as ItemObject;
            var childNode = new SuspectNode(
                (item != null ? item.Name + ": " + fn.Name : fn.Name),
                0d,
                "avares://EVRALIXProject/SvgImages/Function.svg",
                false,
                ctx.BackColor,
                MagentaText,
                fn);

            parentNodes.Add(childNode);
        }
    }

    /// <summary>
    /// Recursively adds the scaled percentage of every repair level below this list; example: two
    /// repair descendants at 0.1 and 0.2 with a total of 0.6 give 16.6667 + 33.3333 = 50.
    /// </summary>
    private static double SumChildRepairProb(ItemListLocal il, double totalProb)
    {
        double sum = 0;
        foreach (var child in il.Children)
        {
            if (child is SuspectItemLocal sil)
            {
                sum += totalProb > 0 ? 100d * sil.FailProb / totalProb : sil.FailProb;
            }
            else if (child is ItemListLocal cil)
            {
                sum += SumChildRepairProb(cil, totalProb);
            }
        }
        return sum;
    }

    /// <summary>
    /// The checks run in order: null gives the component icon, an assembly flag or type gives the
    /// assembly icon, and an Item holding more than one object gives the multi-object icon.
    /// Everything else gets the component icon.
    /// </summary>
    public static string GetItemIconPath(IItemObject? item)
    {
        if (item == null)
            return "avares://EVRALIXProject/SvgImages/Component16.svg";

        if (item.IsAssembly || item.ObjectType == ObjectType.Assembly)
        {
            return "avares://EVRALIXProject/SvgImages/assembly.svg";
        }

        if (item is Item sitem && sitem.Objects.Count > 1)
        {
            return "avares://EVRALIXProject/SvgImages/moitem.svg";
        }

        return "avares://EVRALIXProject/SvgImages/Component16.svg";
    }

    /// <summary>
    /// Sorts a copy, then clears and refills the collection so bound views see the new order; the
    /// sort is not recursive. By probability it is descending, with ties broken by case-insensitive
    /// name. Otherwise it is by name alone.
    /// </summary>
    public static void SortNodes(ObservableCollection<SuspectNode> nodes, bool byProbability)
    {
        var list = new List<SuspectNode>(nodes);
        if (byProbability)
        {
            list.Sort((a, b) =>
            {
                int cmp = b.Probability.CompareTo(a.Probability);
                if (cmp == 0) return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
                return cmp;
            });
        }
        else
        {
            list.Sort((a, b) => string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase));
        }

        nodes.Clear();
        foreach (var node in list)
        {
            nodes.Add(node);
        }
    }

    public static ObservableCollection<AttributeRow> GetAttributes(object? tag)
    {
        var rows = new ObservableCollection<AttributeRow>();
        if (tag == null) return rows;

        List<Attr>? attrs = null;

        // IAttr is tested before IItemObject, so an object implementing both uses its IAttr
        // attributes.
        if (tag is IAttr attrProvider)
        {
            attrs = attrProvider.Attributes;
        }
        else if (tag is IItemObject item)
        {
            attrs = item.Attributes;
        }

        if (attrs != null)
        {
            foreach (var attr in attrs)
            {
                string name = attr.Template?.Name ?? string.Empty;
                string val = attr.Value.AttrValue.ToString();
                // Attributes with a missing or blank template name are left out, even when they
                // have a value.
                if (!string.IsNullOrWhiteSpace(name))
                {
                    rows.Add(new AttributeRow(name, val));
                }
            }
        }
        return rows;
    }

    public static ObservableCollection<ConnectionNode> GetConnections(SuspectedFailures suspects, ProjectData design, object? tag)
    {
        var roots = new ObservableCollection<ConnectionNode>();
        // Returns an empty tree unless the tag is an IItemObject, as it is for rows built from
        // items; failure-mode and function rows carry their own object as the tag.
        if (suspects == null || design == null || tag is not IItemObject item) return roots;

        var downstream = suspects.DownstreamConnections.FindByFaultGroupID(item.ID);
        var upstream = suspects.UpstreamConnections.FindByFaultGroupID(item.ID);

        // A folder is added only when it has at least one entry, and downstream always comes
        // before upstream.
        if (downstream.Count > 0)
        {
            var downstreamFolder = new ConnectionNode("Downstream Connections", "avares://EVRALIXProject/SvgImages/FolderClosed16.svg");
            foreach (SuspectedConnection con in downstream)
            {
                // External and internal connection icons come from the DesignViewer assembly,
                // while the folder icon comes from EVRALIXProject.
                string iconPath = con.InputType == InputType.External
                    ? "avares://DesignViewer/SvgImages/ExternalConnection.svg"
                    : "avares://DesignViewer/SvgImages/InternalConnection.svg";

                PortReference? portReference = design.PortReferences.FindByPortID(con.PortID);
                // A port that resolves to a reference is shown as "Item:Port"; otherwise the
                // fallback text carries the raw port ID.
                string text = portReference != null ? portReference.IItemObject.Name + ":" + portReference.Port.Name : $"Port {con.PortID}";

                downstreamFolder.Children.Add(new ConnectionNode(text, iconPath));
            }
            roots.Add(downstreamFolder);
        }

        if (upstream.Count > 0)
        {
            var upstreamFolder = new ConnectionNode("Upstream Connections", "avares://EVRALIXProject/SvgImages/FolderClosed16.svg");
            foreach (SuspectedConnection con in upstream)
            {
                string iconPath = con.InputType == InputType.External
                    ? "avares://DesignViewer/SvgImages/ExternalConnection.svg"
                    : "avares://DesignViewer/SvgImages/InternalConnection.svg";

                PortReference? portReference = design.PortReferences.FindByPortID(con.PortID);
                string text = portReference != null ? portReference.IItemObject.Name + ":" + portReference.Port.Name : $"Port {con.PortID}";

                upstreamFolder.Children.Add(new ConnectionNode(text, iconPath));
            }
            roots.Add(upstreamFolder);
        }

        return roots;
    }
}
