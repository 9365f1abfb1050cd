// Stands in for Castle ActiveRecord, which NuGet does not serve: the setup call, handing the work on to NHibernate.
using NHibernate;
using NHibernate.Cfg;

namespace Castle.ActiveRecord
{
    /// <summary>
    /// Keeps the session factory that every finder and query opens its session from.
    /// </summary>
    public static class ActiveRecordStarter
    {
        private static ISessionFactory _sessionFactory;

        /// <summary>
        /// Builds the session factory from the caller's NHibernate configuration, mappings included.
        /// </summary>
        public static void Initialize(Configuration configuration)
        {
            _sessionFactory = configuration.BuildSessionFactory();
        }

        /// <summary>
        /// Opens a session from the factory that Initialize built.
        /// </summary>
        public static ISession OpenSession()
        {
            return _sessionFactory.OpenSession();
        }
    }
}
