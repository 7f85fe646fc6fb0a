/*
 * Plain property bags for the SSO data: users, tenants, per-application accounts, roles,
 * third-party bindings and function privileges. Records refer to each other by Guid ids rather
 * than object references, so a user's privileges in an application follow User_Role to
 * Role_FunctionPrivilege to FunctionPrivilege, whose ApplicationSystemId names the application.
 */
using System;

namespace Lanrafen.SSO.Entity
{
    /// <summary>
    /// 用户
    /// </summary>
    public class User
    {
        public Guid UserId { get; set; }
        public Guid TenantId { get; set; }
        public string UserName { get; set; }
        public string UserPwd { get; set; }
        public string NickName { get; set; }
        public string HeadPortrait { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Type and status are Guid ids, not enums or strings.
        /// </summary>
        public Guid UserType { get; set; }
        public Guid Status { get; set; }
        public bool Sex { get; set; }
        public bool IsDisabled { get; set; }
        public bool Validate { get; set; }
        public DateTime RegisterTime { get; set; }
    }

    /// <summary>
    /// 租户
    /// </summary>
    public class Tenant
    {
        public Guid TenantId { get; set; }
        public string TenantName { get; set; }
    }

    /// <summary>
    /// 应用系统用户
    /// </summary>
    public class ApplicationSystem_User
    {
        /// <summary>
        /// Holds a user name and password of its own for each application, apart from User's
        /// credentials.
        /// </summary>
        public Guid ApplicationSystemId { get; set; }
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// 用户角色
    /// </summary>
    public class User_Role
    {
        public Guid UserId { get; set; }
        public Guid RoleId { get; set; }
    }

    /// <summary>
    /// 第三方账号
    /// </summary>
    public class ThirdAccount
    {
        /// <summary>
        /// The only key marked for LINQ to DB mapping in this file; no other entity here declares
        /// one.
        /// </summary>
        [LinqToDB.Mapping.PrimaryKey]
        public Guid ThirdAccountId { get; set; }
        public Guid UserId { get; set; }
        public string ThirdAccountName { get; set; }
        /// <summary>
        /// A Guid here, unlike the string account type the example puts in ThirdAccountData.
        /// </summary>
        public Guid ThirdAccountType { get; set; }
        public DateTime BindingDate { get; set; }
        public string Remark { get; set; }
    }

    /// <summary>
    /// 功能权限
    /// </summary>
    public class FunctionPrivilege
    {
        public Guid FunctionPrivilegeId { get; set; }
        public Guid ApplicationSystemId { get; set; }
    }

    /// <summary>
    /// 角色功能权限
    /// </summary>
    public class Role_FunctionPrivilege
    {
        public Guid RoleId { get; set; }
        public Guid FunctionPrivilegeId { get; set; }
    }
}
