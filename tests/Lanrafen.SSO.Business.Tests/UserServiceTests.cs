/*
 * Tests that UserService.Get answers whether a context is available for an app and a user. It must
 * be true when the context is cached and true after building one for another application of the
 * user. It must be false for an unknown app or user. The user is created through third-party
 * auto-login to the web application.
 */
using Lanrafen.Cache;
using Lanrafen.MyContext;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract.DataContracts;
using MyBasicLib;
using System;
using Xunit;

namespace Lanrafen.SSO.Business.Tests
{
    public class UserServiceTests
    {
        [Fact]
        public void Get_TrueWhenCached_BuildsContextForAnotherAppOfTheUser_FalseOtherwise()
        {
            Guid webAppId = ConstantsHelper.DefaultStageWebSystemId.ObjectToGuid();
            Guid appAppId = ConstantsHelper.DefaultStageAppSystemId.ObjectToGuid();
            string name = "user-" + Guid.NewGuid();
            Guid userId = new ThirdAccountService().AutoLogin(new ThirdAccountData { AppId = webAppId, ThirdAccountUniqueIdentifier = name, ThirdAccountType = "tenant.qq", UserName = name, Password = "secret" }).UserId;
            var service = new UserService();

            Assert.True(service.Get(webAppId, userId));
            // Both a random app id and a random user id must give false.
            Assert.False(service.Get(Guid.NewGuid(), userId));
            Assert.False(service.Get(appAppId, Guid.NewGuid()));
            // No context is cached yet for the app application, so the true that follows comes
            // from building one, after which the cache holds it with the user name.
            Assert.Null(CacheHelper.GetInstance().Get<CurrentContextData>(string.Format("{0}^_^{1}", appAppId, userId)));
            Assert.True(service.Get(appAppId, userId));
            Assert.Equal(name, CacheHelper.GetInstance().Get<CurrentContextData>(string.Format("{0}^_^{1}", appAppId, userId)).UserName);
        }
    }
}
