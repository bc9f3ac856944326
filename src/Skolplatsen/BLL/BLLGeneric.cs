/*
 * Reduces a URL to its lower-cased host and port, and tells test addresses from training addresses
 * by the host's first label.
 */
namespace Skolplatsen.BLL
{
    public static class BLLGeneric
    {
        public static string HamtaKundUrlFranUrl(string url)
        {
            var start = url.IndexOf("//");
            var adress = start < 0 ? url : url.Substring(start + 2);
            var slut = adress.IndexOf('/');
            return (slut < 0 ? adress : adress.Substring(0, slut)).ToLowerInvariant();
        }

        public static bool ArTestMiljoUrl(string url)
        {
            return HamtaKundUrlFranUrl(url).StartsWith("test.");
        }

        public static bool ArUtbildningsMiljoUrl(string url)
        {
            return HamtaKundUrlFranUrl(url).StartsWith("utb.");
        }
    }
}
