// 代替品：厂商自有库 Lanrafen.MyContext（无包源提供），只含 MyCacheHelper 设置的成员。
using System;
using System.Collections.Generic;

namespace Lanrafen.MyContext
{
    /// <summary>
    /// 当前用户上下文
    /// </summary>
    public class CurrentContextData
    {
        public Guid UserId { get; set; }
        public string UserName { get; set; }
        public Guid TenantId { get; set; }
        public string TenantName { get; set; }
        public List<RoleData> Roles { get; set; }
        public List<PrivilegeData> Privileges { get; set; }
    }

    /// <summary>
    /// 角色
    /// </summary>
    public class RoleData
    {
        public Guid RoleId { get; set; }
        public List<PrivilegeData> Privileges { get; set; }
    }

    /// <summary>
    /// 功能权限
    /// </summary>
    public class PrivilegeData
    {
        public Guid FunctionPrivilegeId { get; set; }
    }
}
