/*
 * Tests password reset. Post mails a key to the user's address, and Put with that key sets the new
 * password only once. A small SMTP server from the SmtpServer library runs on a free loopback port
 * with a self-signed certificate, and ReceivedMail keeps the decoded body so the key can be read
 * from it. A second test puts a key straight into the cache to check the answers for a wrong key
 * and an expired key.
 */
using Lanrafen.Cache;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract.DataContracts;
using Lanrafen.SSO.Entity;
using MyBasicLib.Data.ORMLiteV2;
using SmtpServer;
using SmtpServer.Protocol;
using SmtpServer.Storage;
using System;
using System.Buffers;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Lanrafen.SSO.Business.Tests
{
    public class UpdatePasswordServiceTests
    {
        /// <summary>
        /// 保存收到的邮件正文
        /// </summary>
        private class ReceivedMail : MessageStore
        {
            public string Body;

            /// <summary>
            /// Takes everything after the first blank line as the body, joins its lines, and
            /// decodes it as base64 and then UTF-8, so it handles only a single-part message with a
            /// base64 body.
            /// </summary>
            public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
            {
                string message = Encoding.ASCII.GetString(buffer.ToArray());
                // The leading CRLFs kept by Substring are removed with the other line breaks,
                // leaving plain base64 text.
                string base64 = message.Substring(message.IndexOf("\r\n\r\n")).Replace("\r\n", "");
                Body = Encoding.UTF8.GetString(Convert.FromBase64String(base64));
                return Task.FromResult(SmtpResponse.Ok);
            }
        }

        private static UpdatePasswordData NewUser()
        {
            string email = Guid.NewGuid().ToString("N") + "@example.com";
            var dc = new DataContext();
            dc.Insert(new User { UserId = Guid.NewGuid(), UserName = email, UserPwd = CypherHelper.Encrypt("old"), Email = email });
            dc.SubmitChanges();
            return new UpdatePasswordData { AppId = Guid.NewGuid(), Email = email, Password = "new-secret" };
        }

        [Fact]
        public void Post_MailsKey_ThatPutAcceptsOnceToSetThePassword()
        {
            // Port 0 lets the system choose a free port; the listener stops again so the SMTP
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var request = new CertificateRequest("CN=localhost", RSA.Create(2048), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Valid from one day before now to one day after, and given to the endpoint for TLS.
            var certificate = X509CertificateLoader.LoadPkcs12(request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1)).Export(X509ContentType.Pfx), null);
            var options = new SmtpServerOptionsBuilder().ServerName("localhost")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, port)).Certificate(certificate)).Build();
            var mail = new ReceivedMail();
            var provider = new SmtpServer.ComponentModel.ServiceProvider();
            provider.Add(mail);
            using var stop = new CancellationTokenSource();
            // The server runs until stop is cancelled at the end of the test.
            var server = new SmtpServer.SmtpServer(options, provider).StartAsync(stop.Token);
            // Accepting every server certificate lets the mail client accept the self-signed one;
            // the callback is process-wide.
            ServicePointManager.ServerCertificateValidationCallback = (sender, cert, chain, errors) => true;
            // The service is pointed at the local server through the static ConstantsHelper
            // settings.
            ConstantsHelper.SendEmailHost = "127.0.0.1";
            ConstantsHelper.SendEmailPort = port;
            var data = NewUser();
            var service = new UpdatePasswordService();

            service.Post(data);
            // The key is the first run of 32 lowercase hex characters in the mail body.
            data.Key = Regex.Match(mail.Body, "[0-9a-f]{32}").Value;

            // "0" means the key was accepted and the password saved.
            Assert.Equal("0", service.Put(Guid.Empty, data));
            string saved = new DataContext().GetTable<User>().Single(u => u.Email == data.Email).UserPwd;
            Assert.Equal("new-secret", CypherHelper.Decrypt(saved));
            // Reusing the same key now gives "1", the wrong-key answer, so a key works only once.
            Assert.Equal("1", service.Put(Guid.Empty, data));
            stop.Cancel();
        }

        [Fact]
        public void Put_WithWrongKey_Returns1_WithKeyOlderThan15Minutes_Returns2()
        {
            var data = NewUser();
            // The cache key takes the form appId@PWC@email, where the service is expected to look
            // for the issued key.
            string cacheKey = string.Format("{0}@PWC@{1}", data.AppId, data.Email);
            // Issued 16 minutes ago, one minute past the 15-minute limit in the test name.
            CacheHelper.GetInstance().Set(cacheKey, new UpdatePasswordCacheDate { Key = "k", Time = DateTime.Now.AddMinutes(-16) });
            var service = new UpdatePasswordService();

            data.Key = "wrong";
            // A wrong key gives "1" even though the cached entry is also expired, so the key check
            // decides first.
            Assert.Equal("1", service.Put(Guid.Empty, data));
            data.Key = "k";
            Assert.Equal("2", service.Put(Guid.Empty, data));
            // Neither refused call may change the stored password.
            Assert.Equal("old", CypherHelper.Decrypt(new DataContext().GetTable<User>().Single(u => u.Email == data.Email).UserPwd));
        }
    }
}
