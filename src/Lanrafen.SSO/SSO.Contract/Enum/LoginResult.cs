namespace Lanrafen.SSO.Contract.Enum
{
    /// <summary>
    /// 登录结果
    /// </summary>
    public enum LoginResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// 没有应用Id
        /// </summary>
        NoAppId,
        /// <summary>
        /// 自动登录失败
        /// </summary>
        AutoLoginFailed
    }
}
