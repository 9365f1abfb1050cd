// Stands in for Castle ActiveRecord, which NuGet does not serve: a query that a subclass builds and
// ActiveRecordBase.ExecuteQuery runs, through NHibernate.
using System;
using System.Collections;
using NHibernate;

namespace Castle.ActiveRecord
{
    /// <summary>
    /// A query over one target type; the subclass creates the NHibernate query in a session.
    /// </summary>
    public abstract class ActiveRecordBaseQuery
    {
        /// <summary>
        /// The target type names what the query returns; NHibernate takes that from the query itself.
        /// </summary>
        protected ActiveRecordBaseQuery(Type targetType)
        {
        }

        /// <summary>
        /// Creates the query to run in the given session.
        /// </summary>
        protected abstract IQuery CreateQuery(ISession session);

        internal IList Execute(ISession session)
        {
            return CreateQuery(session).List();
        }
    }
}
