/*
 * Keeps a design's hierarchy pages in a list sorted ascending by ParentID, so lookups can
 * binary-search it and insertion keeps the order. FillLists finishes each page after loading: it
 * sorts and bounds the appearances, attaches comments, sets the page name, resolves symbols and
 * registers colour labels. The other members pass recolour calls to every page or expose the list
 * for enumeration and view building.
 */
using EVRALIX.Project.Design.symbols;
using EVRALIX.Project.Types;
using EVRALIX.Project.Views;
using System;
using System.Collections;
using System.Collections.Generic;

namespace EVRALIX.Project.Design
{
   
    public class HierDataCollection : IEnumerable<HierData>
    {
        readonly List<HierData> _list = new List<HierData>();
        /// <summary>
        /// A fallback given to every symbol whose Symbol_ID is not found among the design's
        /// symbols. One instance is shared by all of them.
        /// </summary>
        private readonly Symbol DefaultSymbol = new Symbol.DefaultSymbol();

        public HierDataCollection() { }

        /// <summary>
        /// Lower-bound binary search, where L ends at the first index whose ParentID is at least
        /// parentID. With IDs [1000, 1005, 1010] and a search for 1007: m=1 gives L=2, m=2 gives
        /// R=2, and since 1010 ≠ 1007 the result is null.
        /// </summary>
        public HierData Find(int parentID)
        {
            int L = 0;
            int R = _list.Count;

            while(L < R)
            {
                int m = L + (R - L) / 2;
                if (_list[m].ParentID < parentID)
                {
                    L = m + 1;
                }
                else
                {
                    R = m;
                }
            }

            if (L < _list.Count && _list[L].ParentID == parentID)
            {
                return _list[L];
            }
            return null;
        }


        /// <summary>
        /// Runs the same search, so an existing page is returned and duplicates are never made.
        /// Inserting at L keeps the list sorted for later searches.
        /// </summary>
        public HierData AddOrReturnExisting(int parentID, ProjectData design)
        {
            int L = 0;
            int R = _list.Count;

            while (L < R)
            {
                int m = L + (R - L) / 2;
                if (_list[m].ParentID < parentID)
                {
                    L = m + 1;
                }
                else
                {
                    R = m;
                }
            }

            if (L < _list.Count && _list[L].ParentID == parentID)
            {
                return _list[L];
            }

            var diNew = new HierData(parentID, design);
            _list.Insert(L, diNew);
            return diNew;
        }

        /// <summary>
        /// Only appearances whose parent is an Item or ItemObject are reset, and their Symbol is
        /// used without a null check.
        /// </summary>
        internal void SetDefaultViews()
        {
            foreach (HierData hierData in _list)
            {
                foreach (var appearance in hierData.Appearances)
                {
                    if (appearance.ParentObject is Item || appearance.ParentObject is ItemObject)
                    {
                        appearance.Symbol.SetDefaultView();
                    }
                }
            }
        }

        internal void SetDesignColorsToGray()
        {
            foreach (HierData hierData in _list)
            {
                hierData.SetColorsToGray();
            }
        }

        internal void ResetDesignColors()
        {
            foreach (HierData hierData in _list)
            {
                hierData.ResetDesignColors();
            }
        }

        internal void ClearStatus()
        {
            foreach (HierData hierData in _list)
            {
                hierData.ClearStatus();
            }
        }

        /// <summary>
        /// Sorting runs before CalculateBounds, and symbol resolution runs after it.
        /// </summary>
        internal void FillLists(ProjectData design)
        {
            foreach (HierData hierData in _list)
            {
                hierData.SortAppearances();
                hierData.CalculateBounds();

                var parentID = hierData.ParentID;
                hierData.DesignComments = design.FindDesignCommentsByID(parentID);

                IItemObject io = design.FindItemOrObjectByID(parentID);
                if (io != null)
                {
                    io.IsAssembly = true;
                }

                // ParentID 1000 takes the UUT's name. Other pages take their item's name, or a
                // placeholder built from the comment name. If naming throws, the page keeps its
                // current name.
                if (hierData.ParentID == 1000)
                {
                    hierData.Name = design.UUT.Name;
                }
                else
                {
                    try
                    {
                        if (io != null)
                        {
                            hierData.Name = io.Name;
                        }
                        else if (hierData.DesignComments != null)
                        {
                            hierData.Name = $"<UNKNOWN INSTANCE OF> {hierData.DesignComments.Name}";
                        }
                    }
                    catch (Exception) { }
                }


                SetSymbols(hierData.BackAnnoAppearances, design);
                SetSymbols(hierData.Appearances, design);

                design.ColorLabels.AddColorLabels(hierData, design.FindItemByObjectID(hierData.ParentID));
            }

        }

        /// <summary>
        /// Looks each symbol up by Symbol_ID. The view is the one named DefaultViewName, else the
        /// first view, else null when the symbol has no views. An unknown ID falls back to
        /// DefaultSymbol and its first view.
        /// </summary>
        private void SetSymbols(List<ObjectAppearance> appearances, ProjectData design)
        {
            foreach (ObjectAppearance appearance in appearances)
            {
                var symbol = appearance.Symbol;
                if (symbol != null)
                {
                    Symbol sym = design.Symbols.Find(symbol.Symbol_ID);
                    symbol.Symbol = sym;
                    if (symbol.Symbol != null)
                    {
                        string viewName = symbol.DefaultViewName;
                        ShapeView sv = sym?.Views.Find(shapeView => shapeView.ViewName == viewName);
                        if (sv == null && sym?.Views.Count > 0)
                        {
                            sv = sym.Views[0];
                        }
                        symbol.DefaultView = symbol.CurrentView = sv;
                    }
                    else
                    {
                        symbol.Symbol = DefaultSymbol;
                        symbol.DefaultView = symbol.CurrentView = DefaultSymbol.Views[0];
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first page with that external ID, or 0 when there is none.
        /// </summary>
        public int FindHierIDByExtID(string HierExtID)
        {
            foreach (HierData hierData in _list)
            {
                if (hierData.Hier_Ext_ID == HierExtID)
                {
                    return hierData.ParentID;
                }
            }

            return 0;
        }

        public void FillViewCategory(ViewCategory category)
        {
            foreach (HierData vd in _list)
            {
                category.Add(new ViewDetails(vd));
            }
        }

        /// <summary>
        /// Returns the internal list itself, not a copy. Any change made through it must keep the
        /// ParentID order that Find relies on.
        /// </summary>
        public List<HierData> ToList()
        {
            return _list;
        }

        # region IEnumerable Members

        public IEnumerator<HierData> GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        IEnumerator<HierData> IEnumerable<HierData>.GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        # endregion // IEnumerable Members
    }
}
