// 代替品：微信 OAuth 接口（sns/oauth2/access_token、sns/oauth2/refresh_token、sns/auth、sns/userinfo）的简单替身，
// 在 127.0.0.1 上用 HttpListener 应答，只认自己发出的令牌；不是微信服务本身。
using System;
using System.Collections.Concurrent;
using System.Collections.Specialized;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stubs.Wechat
{
    /// <summary>
    /// 微信OAuth接口替身
    /// </summary>
    public sealed class WechatApiServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// 已发出的令牌与其openid
        /// </summary>
        private readonly ConcurrentDictionary<string, string> accessTokens = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, string> refreshTokens = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// 接口地址，如 http://127.0.0.1:端口
        /// </summary>
        public string Url { get; private set; }

        public WechatApiServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = string.Format("http://127.0.0.1:{0}", ((IPEndPoint)probe.LocalEndpoint).Port);
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                byte[] body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Answer(context.Request.Url.AbsolutePath, context.Request.QueryString)));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private object Answer(string path, NameValueCollection query)
        {
            string openid;
            switch (path)
            {
                case "/sns/oauth2/access_token":
                    // Unlike WeChat, appid and secret are not checked and any non-empty code is
                    // accepted, the openid being "o" plus the code, so one code always gives one
                    // user.
                    return string.IsNullOrEmpty(query["code"]) ? Error(40029, "invalid code") : Issue("o" + query["code"]);
                case "/sns/oauth2/refresh_token":
                    return refreshTokens.TryGetValue(query["refresh_token"] ?? "", out openid) ? Issue(openid) : Error(40030, "invalid refresh_token");
                case "/sns/auth":
                    return IsIssued(query, out openid) ? new { errcode = 0, errmsg = "ok" } : Error(40003, "invalid openid");
                case "/sns/userinfo":
                    // Only openid and nickname are returned, where WeChat's userinfo also carries
                    // fields such as sex and headimgurl; tokens here never expire despite
                    // expires_in.
                    return IsIssued(query, out openid) ? new { openid = openid, nickname = "微信用户" + openid } : Error(40001, "invalid credential");
                default:
                    return Error(40066, "invalid url");
            }
        }

        private object Issue(string openid)
        {
            string accessToken = Guid.NewGuid().ToString("N"), refreshToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = openid;
            refreshTokens[refreshToken] = openid;
            return new { access_token = accessToken, expires_in = 7200, refresh_token = refreshToken, openid = openid, scope = "snsapi_userinfo" };
        }

        private bool IsIssued(NameValueCollection query, out string openid)
        {
            return accessTokens.TryGetValue(query["access_token"] ?? "", out openid) && openid == query["openid"];
        }

        private static object Error(int errcode, string errmsg)
        {
            return new { errcode = errcode, errmsg = errmsg };
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
