/*
 * Checks two rules of BaseCond without a database: how BuildHqlForCount rewrites a query into a
 * count query, and how GetNewPageIndex turns a button name and page strings into a page number.
 */
using System;
using Example;
using GridViewExpand.CastleBase;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The rules of BaseCond that need no database.
    /// </summary>
    public class BaseCondTests
    {
        [Fact]
        public void BuildHqlForCount()
        {
            BookCond cond = new BookCond { Author = "Austen" };
            Assert.Equal(" select count (*) from Book b WHERE b.Author = :author ", cond.BuildHqlForCount(cond.getHQL()));
            cond = new BookCond { DistinctAuthors = true };
            // A leading select distinct b.Author becomes count(distinct b.Author) and its order by
            // is dropped; in the third case, the select distinct inside the subquery is kept as it
            // is.
            Assert.Equal(" select count(distinct b.Author) from Book b ", cond.BuildHqlForCount(cond.getHQL()));
            Assert.Equal(" select count (*) from Book b where b.Author in (select distinct a.Author from Book a)",
                cond.BuildHqlForCount("from Book b where b.Author in (select distinct a.Author from Book a)"));
        }

        /// <summary>
        /// Each row is button, current page, total pages, jump page and expected page: btnPrev
        /// stops at 1, btnNext and btnGo stop at the last page, a jump page that is not a number
        /// gives 1, and a total that is not a number throws.
        /// </summary>
        [Theory]
        [InlineData("btnFirst", "2", "3", "", 1)]
        [InlineData("btnPrev", "2", "3", "", 1)]
        [InlineData("btnPrev", "1", "3", "", 1)]
        [InlineData("btnNext", "2", "5", "", 3)]
        [InlineData("btnNext", "3", "3", "", 3)]
        [InlineData("btnLast", "1", "3", "", 3)]
        [InlineData("btnGo", "1", "3", "2", 2)]
        [InlineData("btnGo", "1", "3", "9", 3)]
        [InlineData("btnGo", "2", "3", "x", 1)]
        [InlineData("btnNext", "2", "x", "", null)]
        public void GetNewPageIndex(string operType, string currentPage, string totalPage, string jumpPage, int? expected)
        {
            if (expected == null)
                Assert.Throws<FormatException>(() => BaseCond.GetNewPageIndex(operType, currentPage, totalPage, jumpPage));
            else
                Assert.Equal(expected, BaseCond.GetNewPageIndex(operType, currentPage, totalPage, jumpPage));
        }
    }
}
