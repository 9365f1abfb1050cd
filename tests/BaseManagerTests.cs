/*
 * Runs each BaseManager job against the seven books that Program.Setup writes, so these tests need
 * the database it connects to. The static constructor runs Setup once, before the class is first
 * used, so every test reads the same freshly written rows. Titles turns the returned rows into
 * strings through Book.ToString. HqlCond passes raw HQL to BaseManager, which lets a test check
 * what a failing count does to the condition.
 */
using System;
using System.Collections;
using System.Linq;
using Example;
using GridViewExpand.CastleBase;
using NHibernate;
using NHibernate.Criterion;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The jobs of BaseManager on the example's books, written once by the example's setup.
    /// </summary>
    public class BaseManagerTests
    {
        private static readonly BaseManager manager = new BaseManager();
        private static readonly Type book = typeof(Book);

        static BaseManagerTests()
        {
            Program.Setup();
        }

        private static string[] Titles(IEnumerable rows)
        {
            return rows.Cast<object>().Select(row => row.ToString()).ToArray();
        }

        /// <summary>
        /// A caller's condition with the HQL given as it is.
        /// </summary>
        private class HqlCond : BaseCond
        {
            private readonly string hql;

            public HqlCond(string hql)
                : base(typeof(Book))
            {
                this.hql = hql;
            }

            /// <summary>
            /// The HQL is returned unchanged, so the count and paging work on exactly the text the
            /// test gives.
            /// </summary>
            public override string getHQL()
            {
                return hql;
            }
        }

        [Fact]
        public void Load()
        {
            Assert.Equal("Dune", ((Book)manager.Load(book, 1)).Title);
        }

        [Fact]
        public void IsExists()
        {
            Assert.True(manager.IsExists(book, 1));
            Assert.False(manager.IsExists(book, 99));
        }

        [Fact]
        public void LoadAllOfType()
        {
            Assert.Equal(7, ((Book[])manager.LoadAll(book)).Length);
        }

        [Fact]
        public void LoadAllByCriteria()
        {
            // No order is given here, so the titles are sorted before they are compared.
            Assert.Equal(new[] { "Emma", "Persuasion", "Sanditon" },
                Titles(manager.LoadAll(book, Restrictions.Eq("Author", "Austen"))).OrderBy(t => t));
            // The strict bound leaves out Kindred at 15, and ascending price gives Sanditon 8,
            // Persuasion 9, Emma 12 and Dawn 14.
            Assert.Equal(new[] { "Sanditon", "Persuasion", "Emma", "Dawn" },
                Titles(manager.LoadAll(book, new[] { Order.Asc("Price") }, Restrictions.Lt("Price", 15))));
            Assert.Equal(new[] { "Children of Dune", "Dune" },
                Titles(manager.LoadAll(book, DetachedCriteria.For(book).Add(Restrictions.Gt("Price", 20)), Order.Asc("Title"))));
        }

        [Fact]
        public void LoadByProperty()
        {
            Assert.Equal(new[] { "Dawn", "Kindred" }, Titles(manager.LoadByProperty(book, "Author", "Butler")).OrderBy(t => t));
            // This overload takes the order column first and then the property and value, so
            // Herbert's books come back sorted by title.
            Assert.Equal(new[] { "Children of Dune", "Dune" }, Titles(manager.LoadByProperty(book, "Title", "Author", "Herbert")));
        }

        [Fact]
        public void LoadFirstRecordAndLoadOnlyOne()
        {
            // Two books cost under 10 and no order is set, so only the price is checked, not which
            // book comes first.
            Assert.True(((Book)manager.LoadFirstRecord(book, Restrictions.Lt("Price", 10))).Price < 10);
            Assert.Equal("Kindred", manager.LoadOnlyOne(book, Restrictions.Eq("Title", "Kindred")).ToString());
            Assert.Null(manager.LoadOnlyOne(book, Restrictions.Eq("Title", "Nothing")));
            // Austen has three books, so LoadOnlyOne throws rather than choosing one, while no
            // match gives null.
            Assert.Throws<NonUniqueResultException>(() => manager.LoadOnlyOne(book, Restrictions.Eq("Author", "Austen")));
        }

        [Fact]
        public void GetRecordList()
        {
            BookCond cond = new BookCond { PageSize = 3 };
            Assert.Equal(new[] { "Dune", "Emma", "Persuasion" }, Titles(manager.GetRecordList(cond)));
            Assert.Equal(7, cond.ListCount);
            Assert.Equal(3, cond.PageCount);
        }

        [Fact]
        public void CountRecords()
        {
            Assert.Equal(3, manager.CountRecords(new BookCond { Author = "Austen" }));
            Assert.Equal(3, manager.CountRecords(new BookCond { DistinctAuthors = true }));
            // The HQL names a property that Book does not map, so the count throws QueryException,
            // and IsCount is expected to stay false afterwards.
            BaseCond wrong = new HqlCond("from Book b where b.Nothing = 1");
            Assert.Throws<QueryException>(() => manager.CountRecords(wrong));
            Assert.False(wrong.IsCount);
        }

        [Fact]
        public void GetFristRecord()
        {
            Assert.Equal("Kindred", manager.GetFristRecord(new BookCond { Author = "Butler" }).ToString());
        }

        [Fact]
        public void GetRecordListPages()
        {
            BookCond cond = new BookCond { PageSize = 3 };
            manager.GetRecordList(cond);
            cond.PageIndex = 3;
            // ListCount stays at the full total of 7, not at the one row on this page.
            Assert.Equal(new[] { "Sanditon" }, Titles(manager.GetRecordList(cond)));
            Assert.Equal(7, cond.ListCount);

            cond = new BookCond { Author = "Nobody" };
            // With no match, GetRecordList returns null rather than an empty list, and PageIndex
            // becomes 0.
            Assert.Null(manager.GetRecordList(cond));
            Assert.Equal(0, cond.PageIndex);

            Assert.Equal(7, manager.GetRecordList(new BookCond { PageSize = 3, IsNeedPaginable = false }).Count);
        }

        [Fact]
        public void GetRecordListOrder()
        {
            BookCond cond = new BookCond { MinPrice = 12, IsOrder = true, OrderCol = "b.Price", OrderSeq = true };
            // MinPrice 12 keeps five books, sorted here by ascending price.
            Assert.Equal(new[] { "Emma", "Dawn", "Kindred", "Children of Dune", "Dune" }, Titles(manager.GetRecordList(cond)));
            cond.ChangeOrder();
            Assert.Equal(new[] { "Dune", "Children of Dune", "Kindred", "Dawn", "Emma" }, Titles(manager.GetRecordList(cond)));
            cond.OrderCol = "b.Price; delete";
            // When OrderCol has text after the column, the rows are expected to come back in b.Id
            // order instead of by price, with no error.
            Assert.Equal(new[] { "Dune", "Emma", "Children of Dune", "Kindred", "Dawn" }, Titles(manager.GetRecordList(cond)));
        }
    }
}
