/*
 * Tests third-party auto-login and binding. No app id gives NoAppId. The first login registers a
 * user and a third-account row, later logins return that same user, and the cached context keeps
 * only privileges of the login's application. A save that fails gives AutoLoginFailed and leaves
 * no account row, so the next login registers the whole user. Account builds a fresh identity on
 * each call, so tests can share the databases.
 */
using Lanrafen.Cache;
using Lanrafen.MyContext;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract.DataContracts;
using Lanrafen.SSO.Contract.Enum;
using Lanrafen.SSO.Entity;
using MyBasicLib;
using MyBasicLib.Data.ORMLiteV2;
using System;
using System.Linq;
using Xunit;

namespace Lanrafen.SSO.Business.Tests
{
    public class ThirdAccountServiceTests
    {
        /// <summary>
        /// Every account logs in to the default web application, whose id is parsed from the
        /// ConstantsHelper string.
        /// </summary>
        private static readonly Guid WebAppId = ConstantsHelper.DefaultStageWebSystemId.ObjectToGuid();

        private static ThirdAccountData Account(string type)
        {
            // The type plus a new Guid serves as both unique identifier and user name, so two
            // calls collide only when a test copies a name on purpose.
            string name = type + "-" + Guid.NewGuid();
            return new ThirdAccountData { AppId = WebAppId, ThirdAccountUniqueIdentifier = name, ThirdAccountType = type, UserName = name, Password = "secret" };
        }

        [Fact]
        public void AutoLogin_WithoutAppId_ReturnsNoAppId()
        {
            var data = Account("tenant.qq");
            data.AppId = Guid.Empty;

            Assert.Equal(LoginResult.NoAppId, new ThirdAccountService().AutoLogin(data).LoginResult);
        }

        [Fact]
        public void AutoLogin_RegistersOnFirstUse_SignsInSameUserLater_AndCachesContext()
        {
            Guid tenantId = ConstantsHelper.DefaultVirtualTenantId.ObjectToGuid();
            Guid userRoleId = ConstantsHelper.DefaultUserRoleId.ObjectToGuid();
            Guid webPrivilege = Guid.NewGuid(), otherAppPrivilege = Guid.NewGuid();
            var dc = new DataContext();
            // The virtual tenant is inserted only when missing, so the insert cannot meet a
            // duplicate key when the row already exists.
            if (!dc.GetTable<Tenant>().Any(t => t.TenantId == tenantId))
            {
                dc.Insert(new Tenant { TenantId = tenantId, TenantName = "虚拟租户" });
            }
            // Seed data: one privilege in the web app and one in a random other app, both given to
            // the default user role, while the web one also goes to the student role.
            dc.Insert(new FunctionPrivilege { FunctionPrivilegeId = webPrivilege, ApplicationSystemId = WebAppId });
            dc.Insert(new FunctionPrivilege { FunctionPrivilegeId = otherAppPrivilege, ApplicationSystemId = Guid.NewGuid() });
            dc.Insert(new Role_FunctionPrivilege { RoleId = userRoleId, FunctionPrivilegeId = webPrivilege });
            dc.Insert(new Role_FunctionPrivilege { RoleId = userRoleId, FunctionPrivilegeId = otherAppPrivilege });
            dc.Insert(new Role_FunctionPrivilege { RoleId = ConstantsHelper.DefaultStudentRoleId.ObjectToGuid(), FunctionPrivilegeId = webPrivilege });
            // The inserts above are only queued until SubmitChanges writes them in one
            // transaction.
            dc.SubmitChanges();
            var data = Account("tenant.wechat");
            // Choosing student gives the new user the student role besides the user role, which is
            // why two roles are expected below.
            data.IsSelectedStudent = true;

            var first = new ThirdAccountService().AutoLogin(data);
            // The second call must find the stored third account and return the same UserId rather
            // than register again.
            var second = new ThirdAccountService().AutoLogin(data);

            Assert.Equal(LoginResult.Success, first.LoginResult);
            Assert.Equal(first.UserId, second.UserId);
            var account = dc.GetTable<ThirdAccount>().Single(t => t.ThirdAccountName == data.ThirdAccountUniqueIdentifier);
            Assert.Equal(first.UserId, account.UserId);
            // The type string tenant.wechat is expected to be stored as the Guid from
            // ThirdAccountType_TecentWechat.
            Assert.Equal(ConstantsHelper.ThirdAccountType_TecentWechat.ObjectToGuid(), account.ThirdAccountType);
            // The context is cached under the key appId^_^userId.
            var context = CacheHelper.GetInstance().Get<CurrentContextData>(string.Format("{0}^_^{1}", WebAppId, first.UserId));
            Assert.Equal("虚拟租户", context.TenantName);
            Assert.Equal(2, context.Roles.Count);
            // The user role holds webPrivilege and otherAppPrivilege, but otherAppPrivilege
            // belongs to another application and must be dropped, leaving [webPrivilege].
            Assert.Equal(new[] { webPrivilege }, context.Roles.Single(r => r.RoleId == userRoleId).Privileges.Select(p => p.FunctionPrivilegeId));
            // Both roles hold webPrivilege, yet the context-wide list is expected to contain it
            // once.
            Assert.Equal(new[] { webPrivilege }, context.Privileges.Select(p => p.FunctionPrivilegeId));
        }

        [Fact]
        public void AutoLogin_WhenRegistrationCannotBeSaved_ReturnsAutoLoginFailed()
        {
            var first = Account("tenant.qq");
            var second = Account("tenant.qq");
            // The second identity is new but reuses the first user name, so its registration
            // cannot be saved.
            second.UserName = first.UserName;

            Assert.Equal(LoginResult.Success, new ThirdAccountService().AutoLogin(first).LoginResult);
            Assert.Equal(LoginResult.AutoLoginFailed, new ThirdAccountService().AutoLogin(second).LoginResult);
        }

        [Fact]
        public void AutoLogin_WhenTenantDatabaseCannotBeWritten_SavesNothing_SoNextLoginRegistersWholeUser()
        {
            var data = Account("tenant.qq");
            string oep = ConstantsHelper.OEPConnectionString;
            // Read-only only for this call; finally restores the shared static string even when
            // the assertion fails.
            ConstantsHelper.OEPConnectionString = oep + ";Mode=ReadOnly";
            try
            {
                Assert.Equal(LoginResult.AutoLoginFailed, new ThirdAccountService().AutoLogin(data).LoginResult);
            }
            finally
            {
                ConstantsHelper.OEPConnectionString = oep;
            }

            // With no account row left behind, the next login below has to register again, and
            // this time the tenant link must exist.
            Assert.Empty(new DataContext().GetTable<ThirdAccount>().Where(t => t.ThirdAccountName == data.ThirdAccountUniqueIdentifier));
            Guid userId = new ThirdAccountService().AutoLogin(data).UserId;
            Assert.Single(new DataContext(oep).GetTable<User_Tenant>().Where(t => t.UserId == userId));
        }

        [Fact]
        public void Bind_QQAndWechat_ThenAutoLoginSignsInBoundUser()
        {
            // Binding needs an existing user, so one is registered first.
            var register = new RegisterData { UserName = "bind-" + Guid.NewGuid(), FirstPassword = "secret" };
            Assert.True(new RegisterService().Post(register));
            var dc = new DataContext();
            Guid userId = dc.GetTable<User>().Single(u => u.UserName == register.UserName).UserId;
            var qq = Account("tenant.qq");
            var wechat = Account("tenant.wechat");

            // BindData takes the ThirdType enum instead of the type strings that ThirdAccountData
            // uses.
            new ThirdAccountService().Bind(new BindData { UserId = userId, ThirdId = qq.ThirdAccountUniqueIdentifier, ThirdType = ThirdType.QQ });
            new ThirdAccountService().Bind(new BindData { UserId = userId, ThirdId = wechat.ThirdAccountUniqueIdentifier, ThirdType = ThirdType.Wechat });

            // QQ and Wechat are expected to be stored as the Guids from ThirdAccountType_TecentQQ
            // and ThirdAccountType_TecentWechat.
            Assert.Equal(ConstantsHelper.ThirdAccountType_TecentQQ.ObjectToGuid(), dc.GetTable<ThirdAccount>().Single(t => t.ThirdAccountName == qq.ThirdAccountUniqueIdentifier).ThirdAccountType);
            Assert.Equal(ConstantsHelper.ThirdAccountType_TecentWechat.ObjectToGuid(), dc.GetTable<ThirdAccount>().Single(t => t.ThirdAccountName == wechat.ThirdAccountUniqueIdentifier).ThirdAccountType);
            // Auto-login with the bound identifiers must return the registered user, so it found
            // the bound accounts instead of registering new users.
            var qqLogin = new ThirdAccountService().AutoLogin(qq);
            Assert.Equal(LoginResult.Success, qqLogin.LoginResult);
            Assert.Equal(userId, qqLogin.UserId);
            Assert.Equal(userId, new ThirdAccountService().AutoLogin(wechat).UserId);
        }
    }
}
