/*
 * Reads from the database, through the DataContext passed in, the roles of a user and the function
 * privileges one role has within one application. Both private queries run at once through ToList
 * and return only ids, wrapped as RoleData and PrivilegeData for MyCacheHelper.
 */
using Lanrafen.MyContext;
using Lanrafen.SSO.Entity;
using MyBasicLib.Data.ORMLiteV2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanrafen.SSO.Business.Helper
{
    public sealed partial class MyCacheHelper
    {
        #region 读角色
        /// <summary>
        /// 读用户的角色
        /// </summary>
        private List<RoleData> ReadRoles(DataContext dc, Guid appId, Guid userId)
        {
            // Each RoleData gets only RoleId here, and its Privileges list stays null.
            return dc.GetTable<User_Role>().Where(ur => ur.UserId == userId)
                     .Select(ur => new RoleData { RoleId = ur.RoleId }).ToList();
        }
        #endregion

        #region 读权限
        /// <summary>
        /// 读角色在该应用下的功能权限
        /// </summary>
        private List<PrivilegeData> ReadPrivileges(DataContext dc, Guid appId, Guid roleId)
        {
            // The inner join keeps only links whose privilege row exists and belongs to appId; for
            // example, a role linked to one privilege of this app and one of another app yields a
            // one-item list, as the auto-login test checks.
            return (from rf in dc.GetTable<Role_FunctionPrivilege>()
                    join f in dc.GetTable<FunctionPrivilege>() on rf.FunctionPrivilegeId equals f.FunctionPrivilegeId
                    where rf.RoleId == roleId && f.ApplicationSystemId == appId
                    select new PrivilegeData { FunctionPrivilegeId = f.FunctionPrivilegeId }).ToList();
        }
        #endregion
    }
}
