namespace BraviLor
{
    /// <summary>
    /// One company database in the Database picker, as sys.databases lists it.
    /// </summary>
    public class DataItem
    {
        public int database_id { get; set; }

        public string DbName { get; set; }
    }
}
