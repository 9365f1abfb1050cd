using System;
using System.Collections;
using Castle.ActiveRecord;
using NHibernate.Criterion;

namespace GridViewExpand.CastleBase
{
    /// <summary>
    /// Wraps the ActiveRecord static finders as instance methods that take the target type
    /// explicitly.
    /// </summary>
    public class BaseManager:ActiveRecordBase
    {
        /// <summary>
        /// 用于加载一个指定id的持久对象.
        /// <example>
        /// 用于加载一个指定id的持久对象:
        /// <code>
        /// Resource resource = (Resource)this.Load(typeof(Resource), 1);
        /// </code>
        /// </example>
        /// </summary>
        /// <param name="target">目标持久化对象类</param>
        /// <param name="id"></param>
        /// <returns></returns>
        public object Load(Type target, int id)
        {
            // Looks up by primary key only; whether a missing id throws or returns null depends on
            // ActiveRecord's FindByPrimaryKey.
            return FindByPrimaryKey(target, id);
        }

        /// <summary>
        /// 加载所有对象
        /// </summary>
        /// <param name="target">目标持久化对象类</param>
        /// <returns>array of target</returns>
        public Array LoadAll(Type target)
        {
            return FindAll(target);
        }

        /// <summary>
        /// 多条件查询:查询所有满足条件的对象列表.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="criteria">查询条件.</param>
        /// <returns>array list of object.</returns>
        public Array LoadAll(Type targetType, params ICriterion[] criteria)
        {
            return FindAll(targetType, criteria);
        }

        /// <summary>
        /// 多条件查询:查询所有满足条件的对象列表
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="detachedCriteria">离线条件对象.</param>
        /// <param name="orders">排序条件</param>
        /// <returns></returns>
        public Array LoadAll(Type targetType, DetachedCriteria detachedCriteria, params Order[] orders)
        {
            return FindAll(targetType, detachedCriteria, orders);
        }

        /// <summary>
        /// 多条件查询:查询所有满足条件的对象列表.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="orders">排序条件</param>
        /// <param name="criteria">查询条件</param>
        /// <returns></returns>
        public Array LoadAll(Type targetType, Order[] orders, params ICriterion[] criteria)
        {
            return FindAll(targetType, orders, criteria);
        }

        /// <summary>
        /// 根据<code>property</code>的值查询返回目标类目标对象.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="property">属性名.</param>
        /// <param name="value">属性值</param>
        /// <returns></returns>
        public Array LoadByProperty(Type targetType, String property, Object value)
        {
            return FindAllByProperty(targetType, property, value);
        }

        /// <summary>
        /// 根据<code>property</code>的值查询返回目标类目标对象.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="property">属性名.</param>
        /// <param name="orderByColumn">排序的属性.</param>
        /// <param name="value">属性值</param>
        /// <returns></returns>
        public Array LoadByProperty(Type targetType, string orderByColumn, String property, Object value)
        {
            return FindAllByProperty(targetType, orderByColumn, property, value);
        }

        /// <summary>
        /// 加载满足条件的记录中的第一条记录.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="criteria">查询条件.</param>
        /// <returns></returns>
        public Object LoadFirstRecord(Type targetType, params ICriterion[] criteria)
        {
            return FindFirst(targetType, criteria);
        }

        /// <summary>
        /// 加载满足条件的记录中的唯一条记录.
        /// </summary>
        /// <param name="targetType">目标持久化对象类</param>
        /// <param name="criteria">查询条件</param>
        /// <returns></returns>
        public Object LoadOnlyOne(Type targetType, params ICriterion[] criteria)
        {
            // Unlike LoadFirstRecord, this is for criteria expected to match a single record,
            // going through FindOne.
            return FindOne(targetType, criteria);
        }

        /// <summary>
        /// 判断对象是否存在；
        /// </summary>
        /// <param name="target">目标持久化对象类</param>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool IsExists(Type target, object id)
        {
            return Exists(target, id);
        }
     

        /// <summary>
        /// 根据传入的cond查询获得目标记录
        /// </summary>
        /// <param name="cond">baseCond子类</param>
        /// <returns></returns>
        public IList GetRecordList(BaseCond cond)
        {
            IList result = null;
            try
            {
                // The query runs unless the page is 1 and the count is 0. The
                // count runs only on page 1, so ListCount and PageCount are refreshed only there.
                // Later pages reuse the earlier values. A result of null means page 1 with no
                // matches.
                if (!(cond.PageIndex == 1 && CountRecords(cond) == 0))
                {
                    // The cast assumes ExecuteQuery returns an IList for these queries.
                    result = (IList)ExecuteQuery(cond);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 获得ListCount
        /// </summary>
        /// <param name="cond"></param>
        /// <returns></returns>
        public int CountRecords(BaseCond cond)
        {
            try
            {
                // The flag makes ExecuteQuery build the count HQL through CreateQuery, so it must
                // be set before the call.
                cond.IsCount = true;
                var result = (IList) ExecuteQuery(cond);
                cond.IsCount = false;
                if (result == null || result.Count == 0)
                    return 0;

                // The count query returns one scalar row; it is parsed through its string form so
                // any numeric type works.
                int rowCount = Int32.Parse(result[0].ToString());
                cond.ListCount = rowCount;
                // With no matches the page index drops to 0, which the PageIndex comment treats as
                // not yet queried.
                if (rowCount == 0)
                {
                    cond.PageCount = 0;
                    cond.PageIndex = 0;
                }
                return rowCount;
            }
            catch
            {
                // A failure in counting is passed on, with the flag turned back off.
                cond.IsCount = false;
                throw;
            }
        }


        /// <summary>
        /// 获得一个记录
        /// </summary>
        /// <param name="cond"></param>
        /// <returns></returns>
        public object GetFristRecord(BaseCond cond)
        {
            // Uses the cond as built, so paging still applies and the record returned is the first
            // row of the current page.
            try
            {
               
                var result = (IList) ExecuteQuery(cond);
                if (result == null || result.Count == 0 )
                    return null;

                return result[0];
            }
            catch
            {
                // Query errors are passed on, so null means only that no record matched.
                throw;
            }
        }
    }
}
