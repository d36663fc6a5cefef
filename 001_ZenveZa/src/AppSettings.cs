/*
 * Supplies the SQLite file name that the database is opened under.
 */
namespace ZenveZa
{
    public class AppSettings
    {
        public static string DatabseName()
        {
            return "ZenveZa.sqlite";
        }
    }
}
