/*
 * Facebook platform data: the token is read live from the Facebook SDK, null without one, and the
 * constructor sets Platform.Facebook.
 */
namespace Beldera.Gameserver.Facebook {
    public class FacebookData: PlatformData {

        override
        public string accessToken {
            get {
                return global::Facebook.Unity.AccessToken.CurrentAccessToken?.TokenString;
            }
        }

        public FBUserInfo userInfo;


        public FacebookData() {
            this.platform = Platform.Facebook;
        }
    }
}
