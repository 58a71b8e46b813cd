// Stand-in for the string table that the protected build decrypts at run time. It is left undecoded on
// purpose: each accessor returns the id's digits, so the program shows ids where those strings stand, and
// comparisons against them do not match. No value is looked up or guessed here.
namespace StringResources
{
    public static class StringTable
    {
        public static string GetString(int id)
        {
            return id.ToString();
        }

        public static string Get(int id)
        {
            return id.ToString();
        }

        public static string KYdFKtfv2M(int id)
        {
            return id.ToString();
        }
    }

    public static class StringLookup
    {
        public static string PeCew8rt4g(int id)
        {
            return id.ToString();
        }
    }
}
