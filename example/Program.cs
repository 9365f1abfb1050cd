/*
 * Runs the example from start to finish. Setup builds an NHibernate configuration for PostgreSQL,
 * recreates the schema from the mappings in Book's assembly, gives the configuration to
 * ActiveRecordStarter and saves seven books in one transaction. Main then calls each BaseManager
 * job once on typeof(Book) and prints the result; Join prints each Book row as its title through
 * Book.ToString. One BookCond object is reused across the paging calls and across the order calls,
 * so the paging and order settings made on it carry into the next GetRecordList call. Setup must
 * run first, because ActiveRecordStarter.OpenSession uses the factory that Initialize builds.
 */
using System;
using System.Collections;
using System.Linq;
using Castle.ActiveRecord;
using GridViewExpand.CastleBase;
using NHibernate;
using NHibernate.Cfg;
using NHibernate.Criterion;
using NHibernate.Dialect;
using NHibernate.Driver;
using NHibernate.Tool.hbm2ddl;

namespace Example
{
    /// <summary>
    /// A caller's part: sets ActiveRecord up on PostgreSQL, writes a few books and calls each job once.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Makes the schema anew, writes the books and initializes ActiveRecord. The connection string is
        /// BACKEND_CONNECTION, by default the database that db.sh makes on localhost.
        /// </summary>
        public static void Setup()
        {
            Configuration configuration = new Configuration();
            configuration.DataBaseIntegration(db =>
            {
                db.Dialect<PostgreSQL83Dialect>();
                db.Driver<NpgsqlDriver>();
                db.ConnectionString = System.Environment.GetEnvironmentVariable("BACKEND_CONNECTION")
                    ?? "Host=localhost;Database=backend;Username=postgres;Password=postgres";
            });
            // AddAssembly loads the mapping files embedded in the assembly that holds Book;
            // without them, neither the schema export nor the HQL in BookCond would know the Book
            // entity.
            configuration.AddAssembly(typeof(Book).Assembly);
            // Create(false, true) drops and creates the mapped tables on the database without
            // printing the script, so each run saves its books into empty tables.
            new SchemaExport(configuration).Create(false, true);
            // Initialize must come after the configuration is complete and before OpenSession
            // below, which opens its session from the factory built here.
            ActiveRecordStarter.Initialize(configuration);

            // All seven saves are committed together, and the tests depend on these exact rows,
            // for example Price < 15 giving Sanditon 8, Persuasion 9, Emma 12 and Dawn 14.
            using (ISession session = ActiveRecordStarter.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                session.Save(new Book { Title = "Dune", Author = "Herbert", Price = 30 });
                session.Save(new Book { Title = "Emma", Author = "Austen", Price = 12 });
                session.Save(new Book { Title = "Persuasion", Author = "Austen", Price = 9 });
                session.Save(new Book { Title = "Children of Dune", Author = "Herbert", Price = 25 });
                session.Save(new Book { Title = "Kindred", Author = "Butler", Price = 15 });
                session.Save(new Book { Title = "Dawn", Author = "Butler", Price = 14 });
                session.Save(new Book { Title = "Sanditon", Author = "Austen", Price = 8 });
                transaction.Commit();
            }
        }

        /// <summary>
        /// Join works on any non-generic sequence, so it prints Book rows as their titles and
        /// distinct-author rows as plain author strings.
        /// </summary>
        private static string Join(IEnumerable rows)
        {
            return string.Join(", ", rows.Cast<object>());
        }

        public static void Main()
        {
            Setup();
            BaseManager manager = new BaseManager();
            Type book = typeof(Book);

            // Load(1) relies on the first saved book, Dune, getting id 1, which the tests also
            // expect.
            Console.WriteLine("Load(1): " + manager.Load(book, 1));
            Console.WriteLine("IsExists(1), IsExists(99): " + manager.IsExists(book, 1) + ", " + manager.IsExists(book, 99));
            Console.WriteLine("LoadAll: " + Join(manager.LoadAll(book)));
            Console.WriteLine("LoadAll(Author = Austen): " + Join(manager.LoadAll(book, Restrictions.Eq("Author", "Austen"))));
            Console.WriteLine("LoadAll(by Price, Price < 15): "
                + Join(manager.LoadAll(book, new[] { Order.Asc("Price") }, Restrictions.Lt("Price", 15))));
            Console.WriteLine("LoadAll(detached Price > 20, by Title): "
                + Join(manager.LoadAll(book, DetachedCriteria.For(book).Add(Restrictions.Gt("Price", 20)), Order.Asc("Title"))));
            Console.WriteLine("LoadByProperty(Author = Butler): " + Join(manager.LoadByProperty(book, "Author", "Butler")));
            Console.WriteLine("LoadByProperty(by Title, Author = Herbert): " + Join(manager.LoadByProperty(book, "Title", "Author", "Herbert")));
            Console.WriteLine("LoadFirstRecord(Price < 10): " + manager.LoadFirstRecord(book, Restrictions.Lt("Price", 10)));
            Console.WriteLine("LoadOnlyOne(Title = Kindred): " + manager.LoadOnlyOne(book, Restrictions.Eq("Title", "Kindred")));

            // With pages of 3 over seven books, the first call sets ListCount to 7 and PageCount
            // to 3; page 3 then holds only Sanditon, the seventh row by b.Id.
            BookCond cond = new BookCond { PageSize = 3 };
            Console.WriteLine("GetRecordList(page 1 of 3 rows): " + Join(manager.GetRecordList(cond))
                + " (ListCount " + cond.ListCount + ", PageCount " + cond.PageCount + ")");
            cond.PageIndex = 3;
            Console.WriteLine("GetRecordList(page 3): " + Join(manager.GetRecordList(cond)));
            // IsNeedPaginable false returns every match, and OrderSeq true sorts ascending by
            // price; ChangeOrder on the same object reverses the order, so the next call lists
            // Dune, the dearest book, first.
            cond = new BookCond { MinPrice = 12, IsNeedPaginable = false, IsOrder = true, OrderCol = "b.Price", OrderSeq = true };
            Console.WriteLine("GetRecordList(Price >= 12, by b.Price ASC): " + Join(manager.GetRecordList(cond)));
            cond.ChangeOrder();
            Console.WriteLine("GetRecordList(Price >= 12, by b.Price DESC): " + Join(manager.GetRecordList(cond)));

            Console.WriteLine("CountRecords(Author = Austen): " + manager.CountRecords(new BookCond { Author = "Austen" }));
            // With DistinctAuthors set, the count is taken over distinct authors, which gives
            // three here, not the seven rows.
            Console.WriteLine("CountRecords(select distinct b.Author): " + manager.CountRecords(new BookCond { DistinctAuthors = true }));
            Console.WriteLine("GetFristRecord(Author = Butler): " + manager.GetFristRecord(new BookCond { Author = "Butler" }));
            // GetNewPageIndex is static and reads the page numbers from strings, so it needs
            // neither a condition nor the database.
            Console.WriteLine("GetNewPageIndex(btnNext, page 2 of 3): " + BaseCond.GetNewPageIndex("btnNext", "2", "3", ""));
        }
    }
}
