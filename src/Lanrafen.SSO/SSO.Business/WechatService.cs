/*
 * Calls the WeChat web OAuth endpoints under ConstantsHelper.WechatApiUrl: exchange a code for an
 * access token, refresh it, check it and read user info. Each method builds a GET URL with
 * string.Format and returns the raw response body from SendRequest. Nothing here parses the reply
 * or checks its status, so error replies from the API come back as ordinary strings.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract.DataContracts;

namespace Lanrafen.SSO.Business
{
    public class WechatService : IWechatService
    {
        public async Task<string> CheckAceessToken(string accessToken, string openid)
        {
            // Parameters go into the query string as given, without encoding.
            string url = string.Format("{0}/sns/auth?access_token={1}&openid={2}", ConstantsHelper.WechatApiUrl, accessToken, openid);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetAccessToken(string appid, string secret, string code)
        {
            string url = string.Format("{0}/sns/oauth2/access_token?appid={1}&secret={2}&code={3}&grant_type=authorization_code", ConstantsHelper.WechatApiUrl, appid, secret, code);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetRefreshToken(string appid, string refresh_token)
        {
            string url = string.Format("{0}/sns/oauth2/refresh_token?appid={1}&grant_type=refresh_token&refresh_token={2}", ConstantsHelper.WechatApiUrl, appid, refresh_token);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetUserInfo(string accessToken, string openid)
        {
            string url = string.Format("{0}/sns/userinfo?access_token={1}&openid={2}", ConstantsHelper.WechatApiUrl, accessToken, openid);
            string result = await this.SendRequest(url);
            return result;
        }
        /// <summary>
        /// Uses a new HttpClient per call, disposed once the body is read; GetAsync throws on
        /// transport failure, not on an HTTP error status.
        /// </summary>
        private async Task<string> SendRequest(string url)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpResponseMessage sendResult = await client.GetAsync(url);
                return await sendResult.Content.ReadAsStringAsync();
            }
        }
    }
}
