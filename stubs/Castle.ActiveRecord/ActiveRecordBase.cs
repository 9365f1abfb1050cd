// Stands in for Castle ActiveRecord, which NuGet does not serve: the static finders, done through
// NHibernate criteria in a session of their own.
using System;
using System.Collections;
using NHibernate;
using NHibernate.Criterion;

namespace Castle.ActiveRecord
{
    /// <summary>
    /// The finders that a subclass calls with the target type; each returns the rows as an array of it.
    /// </summary>
    public abstract class ActiveRecordBase
    {
        /// <summary>
        /// The row with this primary key, or null.
        /// </summary>
        protected static object FindByPrimaryKey(Type targetType, object id)
        {
            using (ISession session = ActiveRecordStarter.OpenSession())
            {
                return session.Get(targetType, id);
            }
        }

        /// <summary>
        /// Whether a row with this primary key exists.
        /// </summary>
        protected static bool Exists(Type targetType, object id)
        {
            return FindByPrimaryKey(targetType, id) != null;
        }

        /// <summary>
        /// The rows that match all the criteria.
        /// </summary>
        protected static Array FindAll(Type targetType, params ICriterion[] criteria)
        {
            return Find(targetType, Detached(targetType, criteria), new Order[0], 0);
        }

        /// <summary>
        /// The rows that match all the criteria, in the given orders.
        /// </summary>
        protected static Array FindAll(Type targetType, Order[] orders, params ICriterion[] criteria)
        {
            return Find(targetType, Detached(targetType, criteria), orders, 0);
        }

        /// <summary>
        /// The rows that the detached criteria select, in the given orders.
        /// </summary>
        protected static Array FindAll(Type targetType, DetachedCriteria detachedCriteria, params Order[] orders)
        {
            return Find(targetType, detachedCriteria, orders, 0);
        }

        /// <summary>
        /// The rows whose property equals the value.
        /// </summary>
        protected static Array FindAllByProperty(Type targetType, string property, object value)
        {
            return FindAll(targetType, Restrictions.Eq(property, value));
        }

        /// <summary>
        /// The rows whose property equals the value, ascending by orderByColumn.
        /// </summary>
        protected static Array FindAllByProperty(Type targetType, string orderByColumn, string property, object value)
        {
            return FindAll(targetType, new[] { Order.Asc(orderByColumn) }, Restrictions.Eq(property, value));
        }

        /// <summary>
        /// The first row that matches, or null.
        /// </summary>
        protected static object FindFirst(Type targetType, params ICriterion[] criteria)
        {
            Array rows = Find(targetType, Detached(targetType, criteria), new Order[0], 1);
            return rows.Length == 0 ? null : rows.GetValue(0);
        }

        /// <summary>
        /// The one row that matches, or null; more than one match throws NonUniqueResultException.
        /// </summary>
        protected static object FindOne(Type targetType, params ICriterion[] criteria)
        {
            Array rows = Find(targetType, Detached(targetType, criteria), new Order[0], 2);
            if (rows.Length > 1)
                throw new NonUniqueResultException(rows.Length);
            return rows.Length == 0 ? null : rows.GetValue(0);
        }

        /// <summary>
        /// Runs the query in a session of its own and returns its list.
        /// </summary>
        protected static object ExecuteQuery(ActiveRecordBaseQuery query)
        {
            using (ISession session = ActiveRecordStarter.OpenSession())
            {
                return query.Execute(session);
            }
        }

        private static DetachedCriteria Detached(Type targetType, ICriterion[] criteria)
        {
            DetachedCriteria detachedCriteria = DetachedCriteria.For(targetType);
            foreach (ICriterion criterion in criteria)
                detachedCriteria.Add(criterion);
            return detachedCriteria;
        }

        private static Array Find(Type targetType, DetachedCriteria detachedCriteria, Order[] orders, int maxResults)
        {
            using (ISession session = ActiveRecordStarter.OpenSession())
            {
                ICriteria criteria = detachedCriteria.GetExecutableCriteria(session);
                foreach (Order order in orders)
                    criteria.AddOrder(order);
                if (maxResults > 0)
                    criteria.SetMaxResults(maxResults);
                IList list = criteria.List();
                Array rows = Array.CreateInstance(targetType, list.Count);
                list.CopyTo(rows, 0);
                return rows;
            }
        }
    }
}
