/*
 * Appends one row of measurement results from the control's document to a per-document report file
 * in a chosen directory, writing a multi-row column header first when the file is new.
 * CollectNodes flattens the document's node array into ResultNode values with their parent GUIDs
 * and results. BuildTree links these into a forest, moves results with a group name into synthetic
 * group nodes and sets depths. AppendHeader and FormatValues then walk the forest
 * parent-before-children so that header columns and value columns line up. Both walks rely on
 * Children and Results lists being shared between struct copies.
 */
using mountainsLib;
using System;
using System.Collections.Generic;
using System.IO;
using JalteVia.View;
using MntAxLib;

#pragma warning disable S2583

internal class ResultExporter
{
    /// <summary>
    /// Control whose hosted document supplies the nodes and results read on each WriteReport call.
    /// </summary>
    private readonly MntAxControl mountainsControl;
    public ResultExporter(MntAxControl control)
    {
        mountainsControl = control;
    }

    /// <summary>
    /// Returns without writing when the directory is empty or missing, or when no file name can be
    /// found. The name comes from the selected mini document, or else from the document's file path
    /// without its extension, so each call adds one row to that document's report.
    /// </summary>
    public void WriteReport(string directory, string label)
    {
        try
        {
            if (string.IsNullOrEmpty(directory)) return;
            if (!Directory.Exists(directory)) return;

            var document = mountainsControl.axMountainX1.Document as IMntDocument2;
            var selectedMiniDoc = AppServices.Measure.SelectedMiniDoc;
            string fileName = selectedMiniDoc;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = document?.FilePath;
                if (string.IsNullOrEmpty(fileName)) return;
                fileName = Path.GetFileNameWithoutExtension(fileName);
            }

            if (string.IsNullOrEmpty(fileName)) return;
            var reportPath = directory + Path.DirectorySeparatorChar + fileName + StringTableLoader.GetString(49301);
            // File.AppendText below creates a missing file, so whether a header is needed must be
            // decided before opening it.
            var isNewFile = !File.Exists(reportPath);

            List<ResultNode> nodes = CollectNodes(document);

            var tree = BuildTree(nodes);

            // An IOException from opening or writing the file lands in this inner catch; any other
            // exception, including those from reading the document, reaches the outer catch. Both
            // show an error message instead of throwing.
            try
            {
                using (StreamWriter writer = File.AppendText(reportPath))
                {
                    if (isNewFile)
                    {
                        var header = StringTableLoader.GetString(49312);
                        // The header is built one row per pass, asking every root for the cells of
                        // one depth level, and the loop ends after the first pass in which no root
                        // reports more content. For a single root with results and no children,
                        // pass 0 writes its name and returns true, and pass 1 writes each result
                        // name with its unit and returns false, giving two rows.
                        bool anyRemaining = true;
                        int level = 0;
                        while (anyRemaining)
                        {
                            anyRemaining = false;
                            foreach (ResultNode root in tree)
                            {
                                anyRemaining |= AppendHeader(root, level, ref header);
                                header += StringTableLoader.GetString(49229);
                            }
                            level++;
                        }
                        // Trimming drops leading and trailing tab and newline characters left
                        // around the cells.
                        writer.WriteLine(header.Trim('\t').Trim('\n'));
                    }

                    // Each row starts with the label, date and time, followed by every root's
                    // values in the order the header lists their columns.
                    string line = label + StringTableLoader.GetString(49216) + DateTime.Now.ToShortDateString() + StringTableLoader.GetString(49216) + DateTime.Now.ToShortTimeString() + StringTableLoader.GetString(49216);

                    foreach (ResultNode root in tree)
                    {
                        line += FormatValues(root);
                    }

                    writer.WriteLine(line.Trim('\t'));
                }
            }
            catch (IOException popUpException)
            {
                MessageService.Show(StringTableLoader.GetString(49222) + popUpException.Message, "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
            }
        }
        catch (Exception popUpException)
        {
            MessageService.Show(StringTableLoader.GetString(49261) + popUpException.Message, "", new FSMessageBoxOptions { Severity = FSMessageSeverity.Error });
        }
    }

    /// <summary>
    /// Builds one flat ResultNode per document node in node-array order, recording the GUIDs of all
    /// its parents. Analysis nodes are skipped entirely, while node types the switch does not match
    /// are still added with no name and no results.
    /// </summary>
    private List<ResultNode> CollectNodes(IMntDocument2 document)
    {
        List<ResultNode> nodes = new List<ResultNode>();

        var resultManager = document.ResultManager as IResultManager4;
        var nodeArray = document.NodeArray;
        for (int index = 0; index < nodeArray.count; index++)
        {
            var documentNode = nodeArray.GetNode(index);
            ResultNode node = new ResultNode
            {
                Children = new List<ResultNode>(),
                IsGroup = false,
                NodeGuid = documentNode.NodeGUID,
                ParentGuids = new List<Guid>()
            };
            var parents = documentNode.ParentArray;
            for (int parentIndex = 0; parentIndex < parents.count; parentIndex++)
            {
                node.ParentGuids.Add(parents.GetNode(parentIndex).NodeGUID);
            }

            switch (documentNode)
            {
                case IXAnalysisNode _:
                    continue;
                case IXStudiableNode studiableNode:
                    node.Name = studiableNode.Studiable.Name;
                    break;
                case IXOperatorNode2 operatorNode:
                    node.Name = operatorNode.Name;
                    node.Results = CollectResults(operatorNode.ResultArray, operatorNode.NodeGUID);
                    break;
                case IXReserveNode3 reserveNode:
                    // A reserve node whose name equals this string-table entry takes its single
                    // result and its name from a tolerance attached to its first parent. If no
                    // tolerance is found, the node is still added without a name or results.
                    if (reserveNode.Name == StringTableLoader.GetString(49152))
                    {
                        string name = "";
                        bool state = false;
                        if (FindToleranceResult(resultManager, reserveNode, ref name, ref state, out IResultHolder3 tempResult))
                        {
                            node.Name = name;
                            node.Results = new List<ResultItem> { CreateResultItem(tempResult, reserveNode.NodeGUID, state) };
                        }
                    }
                    else
                    {
                        node.Name = reserveNode.Name;
                        node.Results = CollectResults(reserveNode.ResultArray, reserveNode.NodeGUID);
                    }
                    break;
            }

            nodes.Add(node);
        }

        return nodes;
    }

    /// <summary>
    /// Returns true only when a tolerance result was found. result is reset to null first, while
    /// name and state keep their incoming values unless a match sets them. The name comes from the
    /// first entry in the result manager's Results that belongs to the parent, preferring its
    /// decorated name.
    /// </summary>
    private bool FindToleranceResult(IResultManager4 resultManager, IXReserveNode3 reserveNode, ref string name, ref bool state, out IResultHolder3 result)
    {
        result = null;
        if (resultManager.Tolerances == null)
        {
            return false;
        }

        var parentArray = reserveNode?.ParentArray;
        if (parentArray == null)
        {
            return false;
        }

        // A node without a parent has no tolerance result and counts as not found.
        if (!reserveNode.HasParent())
        {
            return false;
        }

        var lastNode = reserveNode.ParentArray?.GetNode(0) as IXReserveNode3;
        if (lastNode == null)
        {
            return false;
        }

        // A tolerance matches when its result belongs to the parent node. Every tolerance is
        // scanned and no break occurs, so when several tolerances match, the last one sets name,
        // result and state.
        for (int i = 0; i < resultManager.Tolerances.count; i++)
        {
            if ((resultManager.Tolerances[i].Result as IResultHolder3)?.ReserveNode?.NodeGUID == lastNode.NodeGUID)
            {
                int j;
                for (j = 0; j < resultManager.Results.count; j++)
                {
                    if ((resultManager.Results[j] as IResultHolder3)?.ReserveNode?.NodeGUID == lastNode.NodeGUID)
                    {
                        break;
                    }
                }

                // A matching tolerance is ignored when no entry in Results belongs to the parent
                // node, because j then equals the count.
                if (j != resultManager.Results.count)
                {
                    name = resultManager.Results[j].DecoratedName ?? resultManager.Results[j].Name;

                    result = (IResultHolder3)resultManager.Tolerances[i].Result;
                    state = resultManager.Tolerances[i].State;
                }
            }
        }

        return result != null;
    }

    /// <summary>
    /// Holders that are not IResultHolder3 are skipped. Each kept result gets a null flag, so
    /// FormatValues prints its value rather than a tolerance state.
    /// </summary>
    private List<ResultItem> CollectResults(IResultHolderArray holders, Guid nodeGuid)
    {
        List<ResultItem> results = new List<ResultItem>();
        for (int index = 0; index < holders.count; index++)
        {
            IResultHolder3 resultHolder = holders[index] as IResultHolder3;
            if (resultHolder != null)
            {
                results.Add(CreateResultItem(resultHolder, nodeGuid, default(bool?)));
            }
        }

        return results;
    }

    /// <summary>
    /// A decorated name that begins with the plain name and runs more than three characters past it
    /// yields a group name: the text after those three characters. For example, Name "Sa" with
    /// decorated name "Sa - Zone A" gives GroupName "Zone A". An empty Name, or a decorated name no
    /// longer than Name plus three, leaves GroupName null.
    /// </summary>
    private ResultItem CreateResultItem(IResultHolder3 holder, Guid nodeGuid, bool? flag)
    {
        var item = new ResultItem
        {
            Name = holder.Name,
            TextValue = holder.TextValue,
            Value = holder.RealValue,
            Unit = holder.Unit,
            Type = (int)holder.SourceType,
            ReserveId = holder.ReserveID,
            ParentGuid = nodeGuid,
            Flag = flag
        };
        if (item.Name.Length > 0)
        {
            if (holder.DecoratedName.Substring(0, item.Name.Length) == item.Name)
            {
                if (holder.DecoratedName.Length > item.Name.Length + 3)
                    item.GroupName = holder.DecoratedName.Substring(item.Name.Length + 3);
            }
        }

        return item;
    }

    /// <summary>
    /// First adds each node to the Children list of every node whose GUID is among its parents, so
    /// a node with two parents appears under both as separate struct copies sharing the same lists.
    /// A node whose parents are all absent from the list is neither a root nor anyone's child, so
    /// it drops out of the report.
    /// </summary>
    private List<ResultNode> BuildTree(List<ResultNode> nodes)
    {
        foreach (ResultNode child in nodes)
        {
            foreach (Guid parentGuid in child.ParentGuids)
            {
                foreach (ResultNode element in nodes)
                {
                    if (element.NodeGuid == parentGuid)
                    {
                        element.Children.Add(child);
                    }
                }
            }
        }

        // Results are regrouped in place with Clear and re-add because element is a foreach copy;
        // changing the shared list makes the result visible in every copy already stored in a
        // parent's Children.
        foreach (ResultNode element in nodes)
        {
            if (element.Results != null)
            {
                List<ResultItem> results = new List<ResultItem>();

                foreach (ResultItem result in element.Results)
                {
                    if (result.GroupName == null)
                    {
                        results.Add(result);
                        continue;
                    }
                    // Only group nodes among this node's children are searched, so results with
                    // the same group name on one node end up in one group; if several groups
                    // match, the last one is used.
                    ResultNode? group = null;
                    foreach (ResultNode test in element.Children)
                    {
                        if (test.IsGroup && test.Name == result.GroupName)
                        {
                            group = test;
                        }
                    }

                    if (!group.HasValue)
                    {
                        // A new group gets a fresh GUID and records the owning node as its parent,
                        // but it is not added to nodes and is reached only through the owner's
                        // Children.
                        group = new ResultNode
                        {
                            IsGroup = true,
                            Name = result.GroupName,
                            NodeGuid = Guid.NewGuid(),

                            Children = new List<ResultNode>(),
                            ParentGuids = new List<Guid>(),

                            Results = new List<ResultItem>()
                        };
                        group.Value.ParentGuids.Add(element.NodeGuid);
                        element.Children.Add(group.Value);
                    }

                    // The foreach variable cannot be modified, so a copy carries the group's GUID
                    // as its parent.
                    ResultItem r = result;
                    r.ParentGuid = group.Value.NodeGuid;
                    group.Value.Results.Add(r);
                }

                element.Results.Clear();

                foreach (ResultItem result in results)
                {
                    element.Results.Add(result);
                }
            }
        }

        // Roots are the nodes without parents, and group nodes always have one, so no group
        // becomes a root.
        List<ResultNode> roots = new List<ResultNode>();

        foreach (ResultNode element in nodes)
        {
            if (element.ParentGuids.Count == 0)
            {
                roots.Add(element);
            }
        }

        // Depths are written into the roots list and the shared Children lists rather than into
        // nodes, so only the copies reached from the roots carry depths.
        for (int element = 0; element < roots.Count; element++)
        {
            AssignDepth(ref roots, element, 0);
        }

        return roots;
    }

    /// <summary>
    /// Because ResultNode is a struct, the node is read, updated and stored back by index.
    /// Recursing through node.Children works because every copy shares that list reference. A node
    /// under two parents is visited from each, and the later visit overwrites the depths in its
    /// shared Children list.
    /// </summary>
    private void AssignDepth(ref List<ResultNode> nodes, int index, int depth)
    {
        ResultNode node = nodes[index];
        node.Depth = depth;
        nodes[index] = node;

        for (int childIndex = 0; childIndex < node.Children.Count; childIndex++)
        {
            AssignDepth(ref node.Children, childIndex, depth + 1);
        }
    }

    /// <summary>
    /// Counts the node's own results plus those of all descendants, including group nodes, with a
    /// missing Results list counting as zero. AppendHeader uses the count to make a node's name
    /// cell span the value columns beneath it.
    /// </summary>
    private int CountResults(ResultNode node)
    {
        int count;
        List<ResultItem> results = node.Results;
        if (results != null)
        {
            count = results.Count;
        }
        else
        {
            count = 0;
        }
        foreach (ResultNode child in node.Children)
        {
            count += CountResults(child);
        }

        return count;
    }

    /// <summary>
    /// Emits the node's own results first, then each child recursively, with a separator after
    /// every value, matching the column order AppendHeader lays out.
    /// </summary>
    private string FormatValues(ResultNode node)
    {
        string line = "";
        if (node.Results != null)
        {
            foreach (ResultItem r in node.Results)
            {
                string f;
                // A set flag prints one of two string-table words for true or false. Otherwise, an
                // empty text value prints the number with one of two formats chosen by magnitude:
                // 0.005 takes the first because its absolute value is below 0.01, while 2.5 takes
                // the second.
                if (r.Flag.HasValue)
                {
                    f = r.Flag.GetValueOrDefault() == true && r.Flag.HasValue ? StringTableLoader.GetString(49194) : StringTableLoader.GetString(49175);
                }
                else
                {
                    if (r.TextValue.Length == 0)
                    {
                        f = r.Value.ToString(Math.Abs(r.Value) < 0.01 ? StringTableLoader.GetString(49191) : StringTableLoader.GetString(49197));
                    }
                    else
                    {
                        f = r.TextValue;
                    }
                }

                line = line + f + StringTableLoader.GetString(49214);
            }
        }

        foreach (ResultNode child in node.Children)
        {
            line += FormatValues(child);
        }

        return line;
    }

    /// <summary>
    /// Adds the cells of one header row for this subtree and returns whether the subtree has
    /// content at this level or a deeper one, which keeps the caller's loop going. A node at depth
    /// d writes its name at level d, its own result names and units at level d+1, and a blank cell
    /// for each of its own results at every later level so lower rows stay aligned.
    /// </summary>
    private bool AppendHeader(ResultNode node, int level, ref string header)
    {
        if (node.Depth + 1 == level && node.Results != null)
        {
            foreach (ResultItem result in node.Results)
            {
                header = header + result.Name + StringTableLoader.GetString(49212) + result.Unit + StringTableLoader.GetString(49201);
            }
        }

        if (node.Depth + 2 <= level && node.Results != null)
        {
            foreach (ResultItem result in node.Results)
            {
                header += StringTableLoader.GetString(49206);
            }
        }

        // Above the target level, content exists only if some child reports it, so a node without
        // children returns false there.
        bool hasContent = true;
        if (node.Depth < level)
        {
            hasContent = false;
            foreach (ResultNode child in node.Children)
                hasContent |= AppendHeader(child, level, ref header);
        }

        // The name cell plus resultCount minus one blanks spans resultCount columns; with zero or
        // one result it takes a single cell.
        if (node.Depth == level)
        {
            header = header + node.Name + StringTableLoader.GetString(49206);
            int resultCount = CountResults(node);
            for (int i = 1; i < resultCount; i++)
            {
                header += StringTableLoader.GetString(49206);
            }
        }

        if (!hasContent)
        {
            return false;
        }

        // At or below the target level, a leaf without results returns false when it sits exactly
        // at this level and true when it is deeper.
        if (node.Children.Count <= 0)
        {
            var results = node.Results;
            bool hasResults;
            if (results == null)
            {
                hasResults = false;
            }
            else
            {
                hasResults = results.Count > 0;
            }
            if (!hasResults)
            {
                return node.Depth > level;
            }
        }

        return true;
    }

    /// <summary>
    /// Holds one result by value. Flag is null for ordinary results and holds the tolerance state
    /// for a result taken from a tolerance. GroupName stays null unless CreateResultItem splits one
    /// off the decorated name.
    /// </summary>
    internal struct ResultItem
    {
        internal string Name;
        internal double Value;
        internal string TextValue;
        internal string Unit;
        internal int ReserveId;
        internal int Type;
        internal string GroupName;
        internal Guid ParentGuid;
        internal bool? Flag;
    }

    /// <summary>
    /// As a struct, every copy in nodes, roots and Children lists shares the same Children, Results
    /// and ParentGuids lists but keeps its own Depth. IsGroup marks the synthetic nodes BuildTree
    /// creates to hold results that share a group name.
    /// </summary>
    internal struct ResultNode
    {
        internal string Name;
        internal int Depth;
        internal Guid NodeGuid;
        internal List<Guid> ParentGuids;
        internal List<ResultNode> Children;
        internal List<ResultItem> Results;
        internal bool IsGroup;
    }
}
#pragma warning restore S2583
