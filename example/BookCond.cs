using GridViewExpand.CastleBase;
using NHibernate;

namespace Example
{
    /// <summary>
    /// A caller's condition on books: by author and by a lowest price, or the distinct authors.
    /// </summary>
    public class BookCond : BaseCond
    {
        public BookCond()
            : base(typeof(Book))
        {
        }

        public string Author { get; set; }
        public int? MinPrice { get; set; }
        public bool DistinctAuthors { get; set; }

        /// <summary>
        /// Builds the HQL with a named parameter for each value that is set.
        /// </summary>
        public override string getHQL()
        {
            string where = "";
            if (Author != null)
                where += getWhereOrAnd(where) + "b.Author = :author";
            if (MinPrice != null)
                where += getWhereOrAnd(where) + "b.Price >= :minPrice";
            if (DistinctAuthors)
                return "select distinct b.Author from Book b" + where + " order by b.Author";
            return "from Book b" + where + " order by b.Id";
        }

        /// <summary>
        /// Binds the values that getHQL names.
        /// </summary>
        protected override IQuery CreateQuery(ISession session)
        {
            IQuery query = base.CreateQuery(session);
            if (Author != null)
                query.SetParameter("author", Author);
            if (MinPrice != null)
                query.SetParameter("minPrice", MinPrice.Value);
            return query;
        }
    }
}
