// Stand-in for the program's hidden string table. The real table hides the program's own
// strings from a reader; they are not decoded, guessed or written here in plain text. Every
// lookup returns the number it is given as text, e.g. Get(72) is "72" and Get(-1) is "-1".
namespace GridPainting
{
    internal static class StringTable
    {
        public static string Get(int id)
        {
            return id.ToString();
        }

        public static string GetString(int id)
        {
            return Get(id);
        }

        public static string sMsg(int id)
        {
            return Get(id);
        }

        public static string ca66aca5fe5ad8bc6dad8b860ae278f76(int id)
        {
            return Get(id);
        }
    }
}
