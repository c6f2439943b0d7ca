// Stand-in for the Facebook SDK's AccessToken: the current session's token (none until a Facebook login).
namespace Facebook.Unity
{
    public partial class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; set; }
    }
}
