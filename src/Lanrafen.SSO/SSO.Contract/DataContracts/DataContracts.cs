/*
 * Plain data contracts passed to and from the SSO services: registration input, third-party login
 * input and its result, password reset input, and the cached reset key. The file also holds the
 * WeChat OAuth service interface. The classes carry only properties, and the services fill or read
 * them.
 */
using Lanrafen.SSO.Contract.Enum;
using System;
using System.Threading.Tasks;

namespace Lanrafen.SSO.Contract.DataContracts
{
    /// <summary>
    /// 注册信息
    /// </summary>
    public class RegisterData
    {
        public string UserName { get; set; }
        /// <summary>
        /// The register test expects the saved user password to decrypt back to this value.
        /// </summary>
        public string FirstPassword { get; set; }
        public string MobilePhone { get; set; }
        public bool IsReader { get; set; }
        /// <summary>
        /// With IsSelectedTeacher also set, the register test expects both a student and a teacher
        /// record tied to the new user.
        /// </summary>
        public bool IsSelectedStudent { get; set; }
        public bool IsSelectedTeacher { get; set; }
    }

    /// <summary>
    /// 第三方账号登录信息
    /// </summary>
    public class ThirdAccountData
    {
        /// <summary>
        /// Guid.Empty here makes auto-login answer LoginResult.NoAppId, as the tests check.
        /// </summary>
        public Guid AppId { get; set; }
        /// <summary>
        /// 第三方账号唯一标识
        /// </summary>
        public string ThirdAccountUniqueIdentifier { get; set; }
        /// <summary>
        /// 第三方账号类型：tenant.qq、sina.weibo、tenant.wechat
        /// </summary>
        public string ThirdAccountType { get; set; }
        /// <summary>
        /// If another account already holds this user name, the tests expect auto-login to answer
        /// AutoLoginFailed.
        /// </summary>
        public string UserName { get; set; }
        public string Password { get; set; }
        public string NickName { get; set; }
        public string HeadPortrait { get; set; }
        public string MobilePhone { get; set; }
        public bool Sex { get; set; }
        public bool IsSelectedStudent { get; set; }
        public bool IsSelectedTeacher { get; set; }
    }

    /// <summary>
    /// 登录结果
    /// </summary>
    public class LoginResultData
    {
        public Guid UserId { get; set; }
        public Guid AppId { get; set; }
        /// <summary>
        /// Success, NoAppId or AutoLoginFailed.
        /// </summary>
        public LoginResult LoginResult { get; set; }
    }

    /// <summary>
    /// 修改密码信息
    /// </summary>
    public class UpdatePasswordData
    {
        public Guid AppId { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// 邮件发送的密钥
        /// </summary>
        public string Key { get; set; }
        public string Password { get; set; }
    }

    /// <summary>
    /// 缓存的修改密码密钥
    /// </summary>
    public class UpdatePasswordCacheDate
    {
        public string Key { get; set; }
        /// <summary>
        /// The time the key was issued; the tests expect a key issued 16 minutes earlier to be
        /// refused with "2".
        /// </summary>
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// 微信OAuth接口
    /// </summary>
    public interface IWechatService
    {
        /// <summary>
        /// Each method returns the raw JSON text of the API answer; the test reads fields such as
        /// openid, refresh_token, access_token, errmsg and errcode from it.
        /// </summary>
        Task<string> GetAccessToken(string appid, string secret, string code);
        Task<string> GetRefreshToken(string appid, string refresh_token);
        Task<string> CheckAceessToken(string accessToken, string openid);
        Task<string> GetUserInfo(string accessToken, string openid);
    }
}
