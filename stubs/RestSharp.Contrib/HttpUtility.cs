// Stand-in for RestSharp.Contrib's HttpUtility: hands on to System.Net.WebUtility.
namespace RestSharp.Contrib
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string s) { return System.Net.WebUtility.HtmlDecode(s); }
    }
}
