namespace Example
{
    /// <summary>
    /// The example's one entity, mapped in Book.hbm.xml.
    /// </summary>
    public class Book
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public int Price { get; set; }

        public override string ToString()
        {
            return Title;
        }
    }
}
