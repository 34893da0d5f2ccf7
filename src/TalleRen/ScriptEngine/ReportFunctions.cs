using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TalleRen.ScriptEngine
{
    /// <summary>
    /// The report's own script functions, which have no token of their own: the aggregates Sum,
    /// Count, Avg, Min and Max over the rows of the current data scope, the group functions
    /// GroupValue, GroupRowCount, GroupRow, GroupPage and GroupPages, and Page and Pages.
    /// </summary>
    /// <remarks>
    /// A script reaches them by name; a call such as Sum(Price * Qty) goes to the object's Value
    /// method, which receives the argument unevaluated so it can evaluate it on every row.
    /// </remarks>
    internal class ReportFunctions
    {
        readonly ReportScriptContextBase _context;
        readonly Dictionary<string, object> _functions = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// First and last page of each rendered group instance.
        /// </summary>
        readonly Dictionary<GroupNode, int[]> _groupPages = new Dictionary<GroupNode, int[]>();

        internal ReportFunctions(ReportScriptContextBase context)
        {
            _context = context;
            _functions["Sum"] = new AggregateFunction(context, AggregateKind.Sum);
            _functions["Count"] = new AggregateFunction(context, AggregateKind.Count);
            _functions["Avg"] = new AggregateFunction(context, AggregateKind.Avg);
            _functions["Min"] = new AggregateFunction(context, AggregateKind.Min);
            _functions["Max"] = new AggregateFunction(context, AggregateKind.Max);
            _functions["GroupValue"] = new GroupFunction(this, GroupFunctionKind.Value);
            _functions["GroupRowCount"] = new GroupFunction(this, GroupFunctionKind.RowCount);
            _functions["GroupRow"] = new GroupFunction(this, GroupFunctionKind.Row);
            _functions["GroupPage"] = new GroupPageTag(this, false);
            _functions["GroupPages"] = new GroupPageTag(this, true);
            _functions["Page"] = new PageTag(this);
            _functions["Pages"] = new PagesTag(this);
        }

        internal object GetFunction(string name)
        {
            object o;
            return _functions.TryGetValue(name, out o) ? o : null;
        }

        /// <summary>
        /// The current page of the report being rendered; 0 when not rendering.
        /// </summary>
        internal int CurrentPage
        {
            get { return _context.Report.MasterReport.Page; }
        }

        /// <summary>
        /// The number of pages rendered so far.
        /// </summary>
        internal int RenderedPages
        {
            get
            {
                List<C1.Document.C1Page> pages = _context.Report.FlexReportRenderedPages;
                return pages == null ? 0 : pages.Count;
            }
        }

        internal void ClearPages()
        {
            _groupPages.Clear();
        }

        internal void OnScopePushed(DataScope scope)
        {
            GroupDataScope gds = scope as GroupDataScope;
            int page = CurrentPage;
            // groups are also pushed while grouping, before any page exists
            if (gds == null || page <= 0)
                return;
            int[] pages;
            if (!_groupPages.TryGetValue(gds.GroupNode, out pages))
                _groupPages[gds.GroupNode] = new int[] { page, page };
        }

        internal void OnScopePopped(DataScope scope)
        {
            GroupDataScope gds = scope as GroupDataScope;
            int[] pages;
            if (gds != null && _groupPages.TryGetValue(gds.GroupNode, out pages))
                pages[1] = Math.Max(pages[1], CurrentPage);
        }

        /// <summary>
        /// Finds the data scope a group function works on: the named one, or the current one.
        /// </summary>
        internal GroupDataScope FindGroupScope(object name)
        {
            DataScope scope = _context.DataScope;
            string s = name == null ? null : _context.ScriptEngine.ValueToString(name);
            if (!string.IsNullOrEmpty(s))
            {
                while (scope != null && ScriptEngine.CompareIdent(scope.Name, s) != 0)
                    scope = scope.Parent;
                if (scope == null)
                    throw new ScriptException(Strings.ScriptEngineDataScopeNotFound, s);
            }
            GroupDataScope gds = scope as GroupDataScope;
            if (gds == null)
                throw new ScriptException(Strings.ScriptEngineNotGroupDataScope, scope == null ? s : scope.Name);
            return gds;
        }

        /// <summary>
        /// Finds the group a GroupPage or GroupPages call refers to and its first and last page.
        /// </summary>
        internal int[] FindGroupPages(object[] args)
        {
            DataScope scope = _context.DataScope;
            if (args != null && args.Length > 0)
            {
                string name = args[0] as string;
                if (string.IsNullOrEmpty(name))
                    throw new ScriptException(Strings.ScriptEngineInvalidGroupIdentifierUsedInGroupPageValue, ScriptEngine.FormatValue(args[0]));
                while (scope != null && !(scope is GroupDataScope && ScriptEngine.CompareIdent(scope.Name, name) == 0))
                    scope = scope.Parent;
                if (scope == null)
                    throw new ScriptException(Strings.ScriptEngineGroupNotFoundForGroupPageValue, name);
            }
            else
            {
                while (scope != null && !(scope is GroupDataScope))
                    scope = scope.Parent;
                if (scope == null)
                    throw new ScriptException(Strings.ScriptEngineInvalidUsingOfGroupPageValue);
            }
            int[] pages;
            GroupNode node = ((GroupDataScope)scope).GroupNode;
            if (!_groupPages.TryGetValue(node, out pages))
            {
                pages = new int[] { CurrentPage, CurrentPage };
                _groupPages[node] = pages;
            }
            return pages;
        }
    }

    internal enum AggregateKind
    {
        Sum,
        Count,
        Avg,
        Min,
        Max
    }

    /// <summary>
    /// Sum, Count, Avg, Min or Max of an expression over the rows of the current data scope (the
    /// group being rendered, or the whole report); null values are left out. The result is kept in
    /// the scope, so each group computes it once.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class AggregateFunction
    {
        readonly ReportScriptContextBase _context;
        readonly AggregateKind _kind;

        internal AggregateFunction(ReportScriptContextBase context, AggregateKind kind)
        {
            _context = context;
            _kind = kind;
        }

        /// <summary>
        /// Count with no argument: the number of rows.
        /// </summary>
        public object Value()
        {
            DataScope scope = _context.DataScope;
            if (scope == null || scope.DataHandler == null)
                return 0;
            return scope.DataHandler.Count;
        }

        /// <summary>
        /// Computes the aggregate of an expression.
        /// </summary>
        public object Value(Expression expression)
        {
            DataScope scope = _context.DataScope;
            if (scope == null || scope.DataHandler == null)
                return _kind == AggregateKind.Count ? (object)0 : null;
            object result;
            if (scope.TryGetValue(expression, out result))
                return result;
            result = Compute(scope.DataHandler, expression);
            scope.AddValue(expression, result);
            return result;
        }

        object Compute(DataHandler dh, Expression expression)
        {
            ScriptEngine engine = _context.ScriptEngine;
            int count = 0;
            double sum = 0;
            object best = null;
            if (!dh.Empty)
            {
                using (new BookmarkHolder(dh))
                {
                    for (dh.MoveFirst(); !dh.EOF(); dh.MoveNext())
                    {
                        object v = expression.Evaluate();
                        if (C1.Document.Utils.IsNull(v))
                            continue;
                        count++;
                        switch (_kind)
                        {
                            case AggregateKind.Sum:
                            case AggregateKind.Avg:
                                sum += engine.ToDbl(v);
                                break;
                            case AggregateKind.Min:
                                if (best == null || engine.Compare(v, best) < 0)
                                    best = v;
                                break;
                            case AggregateKind.Max:
                                if (best == null || engine.Compare(v, best) > 0)
                                    best = v;
                                break;
                        }
                    }
                }
            }
            switch (_kind)
            {
                case AggregateKind.Count:
                    return count;
                case AggregateKind.Sum:
                    return count == 0 ? null : (object)sum;
                case AggregateKind.Avg:
                    return count == 0 ? null : (object)(sum / count);
                default:
                    return best;
            }
        }
    }

    internal enum GroupFunctionKind
    {
        Value,
        RowCount,
        Row
    }

    /// <summary>
    /// GroupValue, GroupRowCount and GroupRow: the value grouped on, the number of rows and the
    /// current row (from 1) of the current group, or of the group scope named in the argument.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class GroupFunction
    {
        readonly ReportFunctions _owner;
        readonly GroupFunctionKind _kind;

        internal GroupFunction(ReportFunctions owner, GroupFunctionKind kind)
        {
            _owner = owner;
            _kind = kind;
        }

        /// <summary>
        /// The value for the current group.
        /// </summary>
        public object Value()
        {
            return Value(null);
        }

        /// <summary>
        /// The value for the named group scope.
        /// </summary>
        public object Value(string scopeName)
        {
            GroupDataScope gds = _owner.FindGroupScope(scopeName);
            switch (_kind)
            {
                case GroupFunctionKind.Value:
                    return gds.GroupNode.Value;
                case GroupFunctionKind.RowCount:
                    return gds.DataHandler.Count;
                default:
                    return gds.DataHandler.GetBookmark() + 1;
            }
        }
    }

    /// <summary>
    /// Page: the current page number.
    /// </summary>
    internal class PageTag : ScriptTag
    {
        readonly ReportFunctions _owner;

        internal PageTag(ReportFunctions owner)
        {
            _owner = owner;
        }

        public override object GetObjectValue()
        {
            return _owner.CurrentPage;
        }

        public override object PrepareForSecondPass(ScriptEngine engine, object firstPassData, object[] args)
        {
            // the page the value is placed on, known in the second pass (a section can move to the next page)
            SecondPassContext spc = firstPassData as SecondPassContext;
            return spc != null ? new ObjectReference(new PlacedPage(spc, 0)) : (object)_owner.CurrentPage;
        }
    }

    /// <summary>
    /// The number of the page a fragment is placed on, less a page offset.
    /// </summary>
    internal class PlacedPage : IFieldValueSource
    {
        readonly SecondPassContext _context;
        readonly int _offset;

        internal PlacedPage(SecondPassContext context, int offset)
        {
            _context = context;
            _offset = offset;
        }

        public object GetValue()
        {
            return _context.PlacedPage - _offset;
        }
    }

    /// <summary>
    /// Pages: the number of pages; known only once all pages are rendered, so until then it gives
    /// the page count so far.
    /// </summary>
    internal class PagesTag : ScriptTag
    {
        readonly ReportFunctions _owner;

        internal PagesTag(ReportFunctions owner)
        {
            _owner = owner;
        }

        public override object GetObjectValue()
        {
            return Math.Max(_owner.RenderedPages, _owner.CurrentPage);
        }

        public override object PrepareForSecondPass(ScriptEngine engine, object firstPassData, object[] args)
        {
            return new ObjectReference(this);
        }
    }

    /// <summary>
    /// GroupPage and GroupPages: the page number within the current (or named) group and the
    /// number of pages the group spans.
    /// </summary>
    internal class GroupPageTag : ScriptTag
    {
        readonly ReportFunctions _owner;
        readonly bool _pages;

        internal GroupPageTag(ReportFunctions owner, bool pages)
        {
            _owner = owner;
            _pages = pages;
        }

        public override object GetObjectValue()
        {
            int[] pages = _owner.FindGroupPages(null);
            return _pages ? pages[1] - pages[0] + 1 : _owner.CurrentPage - pages[0] + 1;
        }

        public override object PrepareForSecondPass(ScriptEngine engine, object firstPassData, object[] args)
        {
            int[] pages = _owner.FindGroupPages(args);
            SecondPassContext spc = firstPassData as SecondPassContext;
            if (!_pages)
                return spc != null ? new ObjectReference(new PlacedPage(spc, pages[0] - 1)) : (object)(_owner.CurrentPage - pages[0] + 1);
            // the last page of the group is known in the second pass
            return new ObjectReference(new GroupPageCount(pages));
        }

        class GroupPageCount : IFieldValueSource
        {
            readonly int[] _pages;

            internal GroupPageCount(int[] pages)
            {
                _pages = pages;
            }

            public object GetValue()
            {
                return _pages[1] - _pages[0] + 1;
            }
        }
    }
}
