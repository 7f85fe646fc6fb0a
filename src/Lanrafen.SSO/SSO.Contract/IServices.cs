/*
 * Declares the service contracts for registration, third-party auto-login, password changes and
 * app sign-in checks, each exchanging data-contract objects or Guid ids.
 */
using Lanrafen.SSO.Contract.DataContracts;
using System;

namespace Lanrafen.SSO.Contract
{
    /// <summary>
    /// 注册服务
    /// </summary>
    public interface IRegisterService
    {
        RegisterData Get(Guid id);
        /// <summary>
        /// The example prints this bool as the registration result without acting on it.
        /// </summary>
        bool Post(RegisterData data);
    }

    /// <summary>
    /// 第三方账号服务
    /// </summary>
    public interface IThirdAccountService
    {
        LoginResultData AutoLogin(ThirdAccountData data);
    }

    /// <summary>
    /// 修改密码服务
    /// </summary>
    public interface IUpdatePasswordService
    {
        UpdatePasswordData Get(Guid id);
        string Put(Guid id, UpdatePasswordData data);
        void Post(UpdatePasswordData data);
    }

    /// <summary>
    /// 用户服务
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// The app id comes first, then the user id; the example passes a login's UserId here.
        /// </summary>
        bool Get(Guid appId, Guid userId);
    }
}
