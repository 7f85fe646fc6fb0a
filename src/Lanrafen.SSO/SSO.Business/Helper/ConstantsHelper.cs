/*
 * Holds the SSO business layer's settings as public static fields, each read from the
 * application's config file (one connection string and app settings for default tenant, user, role
 * and sub-platform ids, mail sender details, third-party login account types, a tenant user name
 * and a WeChat API address). All fields are filled together the first time any member of the class
 * is touched. A missing connection string entry makes that first access throw, while a missing app
 * setting just leaves its field null. The fields are not readonly, so any code can reassign them
 * at runtime.
 */
using MyBasicLib;
using System.Configuration;

namespace Lanrafen.SSO.Business.Helper
{
    /// <summary>
    /// 通用常量辅助函数帮助类
    /// </summary>
    public class ConstantsHelper
    {
        #region  通用常量辅助函数帮助类构造函数
        /// <summary>
        /// Nothing here needs an instance, since every setting is static, so callers read the
        /// fields through the class name. The port field is filled from the app setting named
        /// "SendEmailPost" through MyExtension.ObjectToInt, and EmailHelper reads it together with
        /// the mail host, account and password.
        /// </summary>
        public ConstantsHelper()
        {

        }
        #endregion

        #region  属性
        /// <summary>
        /// OEP数据库连接
        /// </summary>
        public static string OEPConnectionString = ConfigurationManager.
                                                        ConnectionStrings["OEPConnectionString"].ToString();
        /// <summary>
        /// 默认租户Id
        /// </summary>
        public static string DefaultVirtualTenantId = ConfigurationManager.AppSettings["DefaultVirtualTenantId"];
        /// <summary>
        /// 默认用户类型
        /// </summary>
        public static string DefaultUserTypeId = ConfigurationManager.AppSettings["DefaultUserTypeId"];
        /// <summary>
        /// 默认用户状态
        /// </summary>
        public static string DefaultUserStatusId = ConfigurationManager.AppSettings["DefaultUserStatusId"];
        /// <summary>
        /// 默认用户级别
        /// </summary>
        public static string DefaultMemberLevelId = ConfigurationManager.AppSettings["DefaultMemberLevelId"];
        /// <summary>
        /// 默认教育平台首页分平台ID
        /// </summary>
        public static string DefaultStageWebSystemId = ConfigurationManager.AppSettings["DefaultStageWebSystemId"];
        /// <summary>
        /// 学生角色ID
        /// </summary>
        public static string DefaultStudentRoleId = ConfigurationManager.AppSettings["DefaultStudentRoleId"];
        /// <summary>
        /// 教师角色ID
        /// </summary>
        public static string DefaultTeacherRoleId = ConfigurationManager.AppSettings["DefaultTeacherRoleId"];
        /// <summary>
        /// 默认校务分平台
        /// </summary>
        public static string DefaultStageAppSystemId = ConfigurationManager.AppSettings["DefaultStageAppSystemId"];
        /// <summary>
        /// 通用角色ID
        /// </summary>
        public static string DefaultUserRoleId = ConfigurationManager.AppSettings["DefaultUserRoleId"];
        /// <summary>
        /// 发送邮件账号
        /// </summary>
        public static string SendEmail = ConfigurationManager.AppSettings["SendEmail"];
        /// <summary>
        /// 发送邮件账号密码
        /// </summary>
        public static string SendEmailPassword = ConfigurationManager.AppSettings["SendEmailPassword"];
        /// <summary>
        /// 发送邮件服务器host
        /// </summary>
        public static string SendEmailHost = ConfigurationManager.AppSettings["SendEmailHost"];
        /// <summary>
        /// 发送邮件服务器port
        /// </summary>
        public static int SendEmailPort = MyExtension.ObjectToInt(ConfigurationManager.AppSettings["SendEmailPost"]);
        /// <summary>
        /// 第三方登陆账户类型新浪微博
        /// </summary>
        public static string ThirdAccountType_SinaWeiBo = ConfigurationManager.AppSettings["ThirdAccountType_SinaWeiBo"];
        /// <summary>
        /// 第三方登陆账户类型腾讯QQ
        /// </summary>
        public static string ThirdAccountType_TecentQQ = ConfigurationManager.AppSettings["ThirdAccountType_TecentQQ"];
        /// <summary>
        /// 第三方登陆账户类型腾讯微信
        /// </summary>
        public static string ThirdAccountType_TecentWechat = ConfigurationManager.AppSettings["ThirdAccountType_TecentWechat"];
        /// <summary>
        /// 租户终端用户账号
        /// </summary>
        public static string TenantUserName = ConfigurationManager.AppSettings["TenantUserName"];
        /// <summary>
        /// 微信接口地址
        /// </summary>
        public static string WechatApiUrl = ConfigurationManager.AppSettings["WechatApiUrl"];
        #endregion

    }
}
