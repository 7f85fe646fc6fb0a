/*
 * Signs in users who arrive through a third-party account and links such accounts to known users.
 * AutoLogin looks up the ThirdAccount by its unique identifier; if found it loads the linked User,
 * otherwise AutoRegister creates a new user with the default rows plus a ThirdAccount row, saving
 * across the default and OEP contexts in one TransactionScope. Either way a non-null user is
 * cached for the requested app through MyCacheHelper, and a LoginResultData reports the outcome.
 * Bind separately writes a ThirdAccount for a given UserId.
 */
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract;
using Lanrafen.SSO.Contract.DataContracts;
using Lanrafen.SSO.Contract.Enum;
using Lanrafen.SSO.Entity;
using MyBasicLib;
using MyBasicLib.Data.ORMLiteV2;
using MyBasicLib.Utilities.Log;
using System;
using System.Linq;
using System.Transactions;

namespace Lanrafen.SSO.Business
{
    /// <summary>
    /// Input for Bind: the user to link, the provider's id for the account and which provider it
    /// is.
    /// </summary>
    public class BindData
    {
        /// <summary>
        /// 用户唯一标识
        /// </summary>
        public Guid UserId { get; set; }
        /// <summary>
        /// 第三方账号唯一标识
        /// </summary>
        public string ThirdId { get; set; }
        /// <summary>
        /// 第三方账号类型:0:QQ;1:Wechat
        /// </summary>
        public ThirdType ThirdType { get; set; }
    }
    public class ThirdAccountService : IThirdAccountService
    {
        /// <summary>
        /// An empty AppId fails at once with NoAppId, before any database access. Found account
        /// leads to GetUser; none found leads to AutoRegister with thirdAccount null, so a new
        /// ThirdAccount is built.
        /// </summary>
        public LoginResultData AutoLogin(ThirdAccountData data)
        {
            Guid appId = data.AppId;
            if (appId == Guid.Empty)
            {
                return this.BuildLoginResultData(Guid.Empty, Guid.Empty, LoginResult.NoAppId);
            }
            DataContext dc = new DataContext();
            ThirdAccount thirdAccount = this.GetThirdAccount(dc, data.ThirdAccountUniqueIdentifier);
            User user = null;
            if (thirdAccount != null)
            {
                // If the linked user row is missing, GetUser gives null and the result is
                // AutoLoginFailed; no new user is made on this path.
                user = this.GetUser(dc, thirdAccount.UserId);
                return this.CacheUserAndReturnLoginResult(dc, data, user);
            }
            else
            {
                user = this.AutoRegister(data, thirdAccount);
                return this.CacheUserAndReturnLoginResult(dc, data, user);
            }
        }


        /// <summary>
        /// Caches only a non-null user; on failure the result carries Guid.Empty as UserId but
        /// keeps the AppId.
        /// </summary>
        private LoginResultData CacheUserAndReturnLoginResult(DataContext dc, ThirdAccountData data, User user)
        {

            if (user == null)
            {
                return this.BuildLoginResultData(Guid.Empty, data.AppId, LoginResult.AutoLoginFailed);

            }
            MyCacheHelper.GetInstance().SetCache(dc, data.AppId, user);
            return this.BuildLoginResultData(user.UserId, data.AppId, LoginResult.Success);
        }
        private ThirdAccount GetThirdAccount(DataContext dc, string thirdAccountUniqueIdentifier)
        {
            // Matches on ThirdAccountName, which holds the provider's unique identifier; if
            // several rows share it, the first one is used.
            return dc.GetTable<ThirdAccount>().Where(t => t.ThirdAccountName == thirdAccountUniqueIdentifier).FirstOrDefault();
        }

        private User GetUser(DataContext dc, Guid userId)
        {
            return dc.GetTable<User>().Where(u => u.UserId == userId).FirstOrDefault();
        }
        private LoginResultData BuildLoginResultData(Guid userId, Guid appId, LoginResult result)
        {
            return new LoginResultData()
            {
                UserId = userId,
                AppId = appId,
                LoginResult = result
            };
        }

        /// <summary>
        /// Case-insensitive, so "Tenant.QQ" and "tenant.qq" both match. Any other value, including
        /// an empty string, maps to the QQ type; a null value throws on ToLower.
        /// </summary>
        private Guid GetThirdAccountType(string thirdAccountType)
        {
            #region 判断
            switch (thirdAccountType.ToLower())
            {
                case "tenant.qq":
                    return ConstantsHelper.ThirdAccountType_TecentQQ.ObjectToGuid();
                case "sina.weibo":
                    return ConstantsHelper.ThirdAccountType_SinaWeiBo.ObjectToGuid();
                case "tenant.wechat":
                    return ConstantsHelper.ThirdAccountType_TecentWechat.ObjectToGuid();
                default:
                    return ConstantsHelper.ThirdAccountType_TecentQQ.ObjectToGuid();
            }
            #endregion
        }

        /// <summary>
        /// 自动注册
        /// </summary>
        private User AutoRegister(ThirdAccountData thirdAccountData, ThirdAccount thirdAccount)
        {
            // Returns the new user only after both contexts commit; any exception while saving is
            // logged and gives null, which AutoLogin reports as AutoLoginFailed.
            DataContext dcapp = new DataContext();
            DataContext dctenant = new DataContext(ConstantsHelper.OEPConnectionString);
            #region 构造对象
            //构造用户
            User user = new User()
            {
                UserId = NativeMethods.UuidCreateSequential(),
                TenantId = ConstantsHelper.DefaultVirtualTenantId.ObjectToGuid(),
                IsDisabled = false,
                UserName = thirdAccountData.UserName,
                UserPwd = CypherHelper.Encrypt(thirdAccountData.Password),
                NickName = thirdAccountData.NickName,
                HeadPortrait = thirdAccountData.HeadPortrait,
                UserType = ConstantsHelper.DefaultUserTypeId.ObjectToGuid(),
                MobilePhone = thirdAccountData.MobilePhone,
                RegisterTime = DateTime.Now,
                Status = ConstantsHelper.DefaultUserStatusId.ObjectToGuid(),
                Sex = thirdAccountData.Sex,
                Validate = false
            };

            // With no existing account, a new ThirdAccount gets the provider identifier as its
            // name, a type from GetThirdAccountType and the raw type string in Remark; an existing
            // one is only repointed to the new user.
            ThirdAccount currentThirdAccount = null;
            if (thirdAccount == null)
            {
                currentThirdAccount = new ThirdAccount()
                {
                    ThirdAccountId = NativeMethods.UuidCreateSequential(),
                    UserId = user.UserId,
                    ThirdAccountName = thirdAccountData.ThirdAccountUniqueIdentifier,
                    ThirdAccountType = GetThirdAccountType(thirdAccountData.ThirdAccountType),
                    BindingDate = DateTime.Now,
                    Remark = thirdAccountData.ThirdAccountType
                };
            }
            else
            {
                thirdAccount.UserId = user.UserId;
            }
            //auth验证时
            ApplicationSystem_User app_UserWeb = new ApplicationSystem_User()
            {
                ApplicationSystemId = ConstantsHelper.DefaultStageWebSystemId.ObjectToGuid(),
                UserId = user.UserId,
                UserName = user.UserName,
                Password = user.UserPwd,
                IsEnabled = true
            };
            //api验证时
            ApplicationSystem_User app_UserApp = new ApplicationSystem_User()
            {
                ApplicationSystemId = ConstantsHelper.DefaultStageAppSystemId.ObjectToGuid(),
                UserId = user.UserId,
                UserName = user.UserName,
                Password = user.UserPwd,
                IsEnabled = true
            };

            User_Role user_Role_User = new User_Role()
            {
                RoleId = ConstantsHelper.DefaultUserRoleId.ObjectToGuid(),
                UserId = user.UserId
            };

            User_Tenant user_Tenant = new User_Tenant()
            {
                UserId = user.UserId,
                TenantId = user.TenantId
            };


            User_MemberLevel user_MemberLevel = new User_MemberLevel()
            {
                UserId = user.UserId,
                MemberLevelId = ConstantsHelper.DefaultMemberLevelId.ObjectToGuid()
            };
            //构造学生
            User_Role user_Role_Student = null;
            Student student = null;
            User_Student user_Student = null;

            Teacher teacher = null;
            User_Role user_Role_Teacher = null;
            User_Teacher user_Teacher = null;

            // Unlike the user's own roles, the student and teacher parts are built only when
            // flagged; no tenant link rows are built for them here, only User_Student and
            // User_Teacher.
            if (thirdAccountData.IsSelectedStudent)
            {
                user_Role_Student = new User_Role()
                {
                    RoleId = ConstantsHelper.DefaultStudentRoleId.ObjectToGuid(),
                    UserId = user.UserId
                };

                student = new Student()
                {
                    TenantId = user.TenantId,
                    StudentId = NativeMethods.UuidCreateSequential(),
                    IsEnabled = true,
                    ActualName = user.UserName,
                    MobilePhone = user.MobilePhone,
                    Sex = user.Sex
                };

                user_Student = new User_Student()
                {
                    UserId = user.UserId,
                    StudentId = student.StudentId
                };
            }

            //构造教师
            if (thirdAccountData.IsSelectedTeacher)
            {
                user_Role_Teacher = new User_Role()
                {
                    RoleId = ConstantsHelper.DefaultTeacherRoleId.ObjectToGuid(),
                    UserId = user.UserId
                };

                teacher = new Teacher()
                {
                    TeacherId = NativeMethods.UuidCreateSequential(),
                    TenantId = user.TenantId,
                    TeacherName = user.UserName,
                    Mobile = user.MobilePhone
                };

                user_Teacher = new User_Teacher()
                {
                    UserId = user.UserId,
                    TeacherId = teacher.TeacherId
                };
            }
            #endregion

            #region 开始保存
            try
            {
                dcapp.Insert<User>(user);

                // Follows the choice made above: insert the new account, or update the found one
                // whose UserId was changed.
                if (thirdAccount == null)
                {
                    dcapp.Insert<ThirdAccount>(currentThirdAccount);
                }
                else
                {
                    dcapp.Update<ThirdAccount>(thirdAccount);
                }

                dcapp.Insert<ApplicationSystem_User>(app_UserWeb);
                dcapp.Insert<ApplicationSystem_User>(app_UserApp);
                dcapp.Insert<User_Role>(user_Role_User);
                if (user_Role_Student.IsNotEmpty())
                {
                    dcapp.Insert<User_Role>(user_Role_Student);
                }
                if (user_Role_Teacher.IsNotEmpty())
                {
                    dcapp.Insert<User_Role>(user_Role_Teacher);
                }
                dctenant.Insert<User_Tenant>(user_Tenant);
                dctenant.Insert<User_MemberLevel>(user_MemberLevel);

                if (student.IsNotEmpty())
                {
                    dctenant.Insert<Student>(student);
                }
                if (user_Student.IsNotEmpty())
                {
                    dctenant.Insert<User_Student>(user_Student);
                }
                if (teacher.IsNotEmpty())
                {
                    dctenant.Insert<Teacher>(teacher);
                }
                if (user_Teacher.IsNotEmpty())
                {
                    dctenant.Insert<User_Teacher>(user_Teacher);
                }
                //两个库在一个事务中提交，一个失败则都回滚
                using (var scope = new TransactionScope())
                {
                    // If either submit throws, Complete is skipped and the scope is disposed
                    // without completing.
                    dcapp.SubmitChanges();
                    dctenant.SubmitChanges();
                    scope.Complete();
                }

            }
            catch (Exception e)
            {
                new FileLogger().Error(e.StackTrace);
                // Returns null rather than a partly saved user, so AutoLogin skips caching.
                return null;
            }
            #endregion

            return user;
        }

        /// <summary>
        /// Writes one ThirdAccount straight to the default context with its own SubmitChanges,
        /// outside any TransactionScope. Only QQ and Wechat set a type here; any other ThirdType
        /// leaves ThirdAccountType at its default value.
        /// </summary>
        public void Bind(BindData data)
        {
            DataContext dc = new DataContext();
            ThirdAccount ta = new ThirdAccount();
            ta.BindingDate = DateTime.Now;
            ta.ThirdAccountId = NativeMethods.UuidCreateSequential();
            ta.ThirdAccountName = data.ThirdId;
            if (data.ThirdType == ThirdType.QQ)
            {
                ta.ThirdAccountType = Guid.Parse("27969d54-786e-11e5-a1fe-005056c00008");
            }
            if (data.ThirdType == ThirdType.Wechat)
            {
                ta.ThirdAccountType = Guid.Parse("27969d55-786e-11e5-a1fe-005056c00008");
            }
            ta.UserId = data.UserId;
            dc.Insert<ThirdAccount>(ta);
            dc.SubmitChanges();
        }
    }
}
