/*
 * Builds paged, optionally sorted HQL queries for ActiveRecord on top of the HQL a subclass
 * returns from getHQL. CreateQuery reads the paging, ordering and IsCount state held in this
 * object's properties. When IsCount is set, it instead produces a count query through
 * BuildHqlForCount. The ListCount setter derives PageCount from PageSize, and GetNewPageIndex maps
 * a pager button name and page strings to the next one-based page number.
 */
using System;
using System.Linq;
using Castle.ActiveRecord;

using NHibernate;

namespace GridViewExpand.CastleBase
{
    public abstract class BaseCond : ActiveRecordBaseQuery
    {
        public BaseCond(Type targetType)
            : base(targetType)
        {
        }

      
        /// <summary>
        /// PageIndex is one-based: CreateQuery turns page 3 with PageSize 20 into a first-row
        /// offset of 40.
        /// </summary>
        private int _pageIndex = 1;
        /// <summary>
        /// 当前页码,如果为0表示还没有查询过.
        /// </summary>
        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        /// <summary>
        /// PageSize must not be zero before ListCount is set, since the setter divides by it and
        /// would throw DivideByZeroException.
        /// </summary>
        private int _pageSize = 20;
        /// <summary>
        /// 每页显示的列表数量
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }


        /// <summary>
        /// When false, CreateQuery sets no first-row or row limit, so PageIndex and PageSize are
        /// ignored and every matching row is returned.
        /// </summary>
        private bool _isNeedPaginable = true;
        /// <summary>
        /// 是否需要分页
        /// </summary>
        public bool IsNeedPaginable
        {
            get { return _isNeedPaginable; }
            set { _isNeedPaginable = value; }
        }

        /// <summary>
        /// 通过hql取得总记录
        /// </summary>
        private bool _isCount = false;
        /// <summary>
        /// When true, CreateQuery builds a count query and ignores ordering and paging;
        /// CountRecords turns it back off once the count query has run or failed.
        /// </summary>
        public bool IsCount
        {
            get { return _isCount; }
            set { _isCount = value; }
        }

        
        private int _listCount;
        /// <summary>
        /// 列表记录行数.
        /// </summary>
        public int ListCount
        {
            get { return _listCount; }
            set
            {
                _listCount = value;
                // PageCount is the ceiling of ListCount over PageSize: 45 rows at 20 per page
                // gives 2 with remainder 5, so 3 pages, and 40 rows gives exactly 2.
                _pageCount = _listCount / _pageSize;
                if (_listCount % _pageSize > 0)
                    _pageCount++;
            }
        }


        private int _pageCount;
        /// <summary>
        /// 列表总页数,如果为0表示还没有查询过.
        /// </summary>
        public int PageCount
        {
            get { return _pageCount; }
            set { _pageCount = value; }
        }


        private string _orderCol = null;
        /// <summary>
        /// order by的属性名。
        /// </summary>
        public string OrderCol
        {
            get { return _orderCol; }
            set { _orderCol = value; }
        }
        private bool _isOrder = false;
        /// <summary>
        /// 是否需要排序
        /// </summary>
        public bool IsOrder
        {
            get { return _isOrder; }
            set { _isOrder = value; }
        }
        /// <summary>
        ///  排序方向
        /// </summary>
        private bool _orderSeq = false;

        public bool OrderSeq
        {
            get { return _orderSeq; }
            set { _orderSeq = value; }
        }

        /// <summary>
        /// 切换排序方向
        /// </summary>
        public void ChangeOrder()
        {
            // Flips OrderSeq, where true later emits ASC and false emits DESC.
            if (!OrderSeq)
                OrderSeq = true;
            else
                OrderSeq = false;
        }
        #region "重载html方法"


        /// <summary>
        /// 获得hql.
        /// </summary>
        /// <returns></returns>
        public abstract string getHQL();
      

       
        /// <summary>
        /// 创建一个Query
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        protected override IQuery CreateQuery(ISession session)
        {
            // getHQL is called on every CreateQuery, so the subclass rebuilds its HQL from its
            // current state each time.
            string hql = getHQL();
            IQuery query;
            //说明是计算数量
            if (IsCount)
            {
               
                // The count query returns before ordering and paging are applied, so the count
                // covers all matching rows rather than one page.
                return session.CreateQuery(BuildHqlForCount(hql));
            }
            //如果需要order by排序
            if (IsOrder && OrderCol != null && OrderCol.Length > 0 && IsPropertyPath(OrderCol.Trim()))
            {
                // Any ORDER BY already in the subclass HQL is cut off first, so only the chosen
                // column orders the results.
                hql = removeOrders(hql);
                hql = hql + " ORDER BY " + OrderCol.Trim();
                if (OrderSeq)
                    hql += " ASC ";
                else
                    hql += " DESC ";

            }
            
            query = session.CreateQuery(hql);

            if (IsNeedPaginable)
            {
                // Paging is applied at query level, so the database returns only rows
                // PageIndex*PageSize-PageSize through PageIndex*PageSize-1.
                query.SetFirstResult((_pageIndex - 1) * _pageSize);
                query.SetMaxResults(_pageSize);
            }

            return query;


        }

        
        #endregion

     

        #region "工具方法"

        public string getWhereOrAnd(string hql)
        {
            // Only an exactly empty string yields WHERE; null or any existing text yields AND,
            // letting subclasses chain conditions.
            if ("".Equals(hql))
                return " WHERE ";
            else
                return " AND ";
               
        }

        /// <summary>
        /// 构造一个用于计算总数的hql.
        /// </summary>
        /// <param name="hql"></param>
        /// <returns></returns>
        public string BuildHqlForCount(string hql)
        {
            int begin = hql.ToLower().IndexOf("from ");
            // Both positions are found in a lowercased copy but used on the original string, so
            // keyword case in the HQL does not matter.
            int end = hql.ToLower().IndexOf(" distinct");
            // Without DISTINCT the select list is replaced by count(*). With it the DISTINCT
            // expression is kept inside count so duplicates are not counted, e.g. "select distinct
            // u.Id from User u" becomes "select count(distinct u.Id) from User u". A DISTINCT after
            // the first "from ", as in a subquery, is not the select list's.
            if (end < 0 || end > begin)
                return " select count (*) " + removeSelect(removeOrders(hql));
            else
            {
                // The slice from " distinct" up to "from " is the DISTINCT expression, trimmed and
                // wrapped in count(...).
                return " select count(" + hql.Substring(end, begin - end).Trim() + ") " +
                       removeSelect(removeOrders(hql));

            }
        }

        private static bool IsPropertyPath(string name)
        {
            // Each dot-separated part must start with a letter or underscore and contain only
            // letters, digits or underscores; "a..b" fails on its empty part and "1a" on its first
            // character.
            foreach (string part in name.Split('.'))
            {
                if (part.Length == 0 || !(char.IsLetter(part[0]) || part[0] == '_'))
                    return false;
                foreach (char c in part)
                {
                    if (!(char.IsLetterOrDigit(c) || c == '_'))
                        return false;
                }
            }
            return true;
        }

        private string removeSelect(string hql)
        {
            // Everything before the first "from " is dropped; with no "from " IndexOf gives -1 and
            // Substring throws ArgumentOutOfRangeException.
            return hql.Substring(hql.ToLower().IndexOf("from "));
        }

        private string removeOrders(string hql)
        {
            // Only the exact text "order by" with one space is found, and a match at position 0 is
            // left in place because the test is greater than zero.
            int orderby = hql.ToLower().IndexOf("order by");
            if (orderby > 0)
            {
                return hql.Substring(0, orderby);
            }
            else
            {
                return hql;
            }
        }
        #endregion
        public static int GetNewPageIndex(string operType, string currentPageStr, string totalPageStr,
                                          string jumpPageStr)
        {
            int newPageIndex = 0;
            int currentPage = 0;
            int totalPage = 0;
            try
            {
                // Non-numeric current or total page strings make Parse throw, and the exception is
                // passed to the caller.
                currentPage = Int32.Parse(currentPageStr);
                totalPage = Int32.Parse(totalPageStr);
            }
            catch (Exception e)
            {
                throw e;
            }
            // An operType matching no case leaves newPageIndex at 0.
            switch (operType)
            {
                case "btnFirst":
                    {
                        newPageIndex = 1;
                        break;
                    }
                case "btnPrev":
                    {
                        newPageIndex = currentPage - 1;

                        if (newPageIndex <= 0)
                            newPageIndex = 1;
                        break;
                    }
                case "btnNext":
                    {
                        newPageIndex = currentPage + 1;
                        // Next stops at the last page; with totalPage 0 it returns 0.
                        if (newPageIndex >= totalPage)
                            newPageIndex = totalPage;
                        break;
                    }
                case "btnLast":
                    {
                        newPageIndex = totalPage;
                        break;
                    }
                case "btnGo":
                    {
                        try
                        {
                            // A jump page that does not parse becomes 1, and any value is then
                            // clamped into 1..totalPage, so "99" with 5 pages gives 5.
                            newPageIndex = Int32.Parse(jumpPageStr);
                        }
                        catch
                        {
                            newPageIndex = 1;
                        }
                        if (newPageIndex <= 0)
                            newPageIndex = 1;
                        if (newPageIndex >= totalPage)
                            newPageIndex = totalPage;
                        break;
                    }
            }

            return newPageIndex;

        }
    }
}
