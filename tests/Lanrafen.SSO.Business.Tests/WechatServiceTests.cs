/*
 * Tests WechatService against a local fake WeChat API by pointing ConstantsHelper.WechatApiUrl at
 * it. For each of two codes it calls token, refresh, check and user info in turn. It expects a
 * different openid for each code and a nonzero error code for a token that was never issued.
 */
using Lanrafen.SSO.Business.Helper;
using Stubs.Wechat;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Lanrafen.SSO.Business.Tests
{
    public class WechatServiceTests
    {
        private static JsonElement Json(string text)
        {
            return JsonDocument.Parse(text).RootElement;
        }

        [Fact]
        public async Task CodeTokenRefreshCheckAndUserInfo_GoThroughTheConfiguredApi()
        {
            using var api = new WechatApiServer();
            ConstantsHelper.WechatApiUrl = api.Url;
            var service = new WechatService();
            var openids = new List<string>();

            foreach (string code in new[] { "code-a", "code-b" })
            {
                var token = Json(await service.GetAccessToken("appid", "secret", code));
                string openid = token.GetProperty("openid").GetString();
                // Check and user info below use the access token from the refresh answer, so
                // refreshing must yield a token the API accepts.
                var refreshed = Json(await service.GetRefreshToken("appid", token.GetProperty("refresh_token").GetString()));
                string accessToken = refreshed.GetProperty("access_token").GetString();
                Assert.Equal("ok", Json(await service.CheckAceessToken(accessToken, openid)).GetProperty("errmsg").GetString());
                Assert.Equal(openid, Json(await service.GetUserInfo(accessToken, openid)).GetProperty("openid").GetString());
                openids.Add(openid);
            }

            Assert.NotEqual(openids[0], openids[1]);
            // A token the fake server never handed out must give a nonzero errcode.
            Assert.NotEqual(0, Json(await service.CheckAceessToken("never-issued", openids[0])).GetProperty("errcode").GetInt32());
        }
    }
}
