/*
 * Reads the path actions of an XML fragment into shape collections, one per recognized node, each
 * tagged with the path type its node name implies, and later returns the one matching a requested
 * path type. ParseActionAttribute wraps the attribute text in a root element and loads it through
 * MlReader with this type. Import receives each node name, adds a tagged collection for known
 * names and returns false for unknown ones. GetActionsForPathType searches the resulting list.
 */
using EVRALIX.Xml;

namespace EVRALIX.DataConverters.DASH.eXpressML
{
    /// <summary>
    /// A group of keys to split the pathActions into collections by pathType
    /// </summary>
    public class DASH_PathActionCollection : IXmlReader
    {
        /// <summary>
        /// Kept in insertion order; several collections may share a path type, and lookups return
        /// the first that matches.
        /// </summary>
        readonly List<DASH_ShapeCollection> _list = new();

        public DASH_PathActionCollection() { }

        /// <summary>
        /// Gets the path actions for the given path type (and decision).
        /// </summary>
        public DASH_ShapeCollection GetActionsForPathType(PathType pathType, int decision = 0)
        {
            // Linear scan, so when two entries match, the one imported first wins.
            foreach (DASH_ShapeCollection p in _list)
            {
                if (p.PathType == pathType)
                {
                    // The decision number matters only for Decision entries. For the other path
                    // types the first entry of that type is returned, whatever decision was
                    // passed.
                    if (pathType != PathType.Decision) return p;
                    if (p.Decision == decision) return p;
                }
            }
            // Returns a new empty collection rather than null, so callers can iterate the result
            // without a null check. The new collection is not added to the list.
            return new DASH_ShapeCollection();
        }

        #region IXmlReader Members

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("pass"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    rec.PathType = PathType.Pass;
                    _list.Add(rec);
                }
            }
            else if (NodeName.Equals("fail"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    rec.PathType = PathType.Fail;
                    _list.Add(rec);
                }

            }
            else if (NodeName.Equals("next"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    rec.PathType = PathType.Next;
                    _list.Add(rec);
                }
            }
            else if (NodeName.Equals("on_error"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    rec.PathType = PathType.OnError;
                    _list.Add(rec);
                }
            }
            else if (NodeName.Equals("on_exit"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    rec.PathType = PathType.OnExit;
                    _list.Add(rec);
                }
            }
            else if (NodeName.StartsWith("decision_"))
            {
                int combinationID;
                // Substring(9) drops the nine-character "decision_" prefix, so "decision_12" gives
                // 12. A non-numeric suffix such as "decision_x" makes Import return false without
                // reading the node.
                if (int.TryParse(NodeName.Substring(9), out combinationID))
                {
                    DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                    if (rec != null)
                    {
                        rec.PathType = PathType.Decision;
                        rec.Decision = combinationID;
                        _list.Add(rec);
                    }
                }
                else
                    return false;
            }
            else if (NodeName.StartsWith("default"))
            {
                DASH_ShapeCollection rec = reader.ReadClassData<DASH_ShapeCollection>(NodeName);
                if (rec != null)
                {
                    // Any node name starting with "default" becomes decision 0, which is also the
                    // default argument of GetActionsForPathType. A "decision_0" node competes for
                    // the same lookup, and whichever was imported first is returned.
                    rec.PathType = PathType.Decision;
                    rec.Decision = 0;
                    _list.Add(rec);
                }
            }
            else return false;

            // Returns true for every recognized name, even when ReadClassData returned null and
            // nothing was added.
            return true;
        }

        #endregion

        #region Import and export methods...

        /// <summary>
        /// Parses the xml attribute that contains a list of possible path actions .
        /// </summary>
        public static DASH_PathActionCollection ParseActionAttribute(string xml, DASHConverter2 converter)
        {
            if (string.IsNullOrWhiteSpace(xml)) return new DASH_PathActionCollection();

            // The wrapper root turns several sibling nodes into a single well-formed document
            // rooted at "nodes".
            string nodes = ("<nodes>" + xml + "</nodes>");
            DASH_PathActionCollection? A = MlReader.LoadDetailType<DASH_PathActionCollection>("nodes", nodes, new object[] { converter });
            // A failed load yields an empty collection, so this method never returns null.
            if (A == null) return new DASH_PathActionCollection();
            return A;
        }
        #endregion
    }
}
