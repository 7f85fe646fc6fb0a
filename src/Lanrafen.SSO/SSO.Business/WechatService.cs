using System.Net.Http;
using System.Threading.Tasks;
using Lanrafen.SSO.Contract.DataContracts;

namespace Lanrafen.SSO.Business
{
    public class WechatService : IWechatService
    {
        public async Task<string> CheckAceessToken(string accessToken1, string openid1)
        {
            string url = string.Format("https://api.weixin.qq.com/sns/auth?access_token={0}&openid={1}", accessToken1, openid1);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetAccessToken(string appid, string secret, string code)
        {
            string url = string.Format("https://api.weixin.qq.com/sns/oauth2/access_token?appid={0}&secret={1}&code={2}&grant_type=authorization_code", appid, secret, code);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetRefreshToken(string appid, string refresh_token)
        {
            string url = string.Format("https://api.weixin.qq.com/sns/oauth2/refresh_token?appid={0}&grant_type=refresh_token&refresh_token={1}", appid, refresh_token);
            string result = await this.SendRequest(url);
            return result;
        }

        public async Task<string> GetUserInfo(string accessToken2, string openid2)
        {
            string url = string.Format("https://api.weixin.qq.com/sns/userinfo?access_token={0}&openid={1}", accessToken2, openid2);
            string result = await this.SendRequest(url);
            return result;
        }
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
