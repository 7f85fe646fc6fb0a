/*
 * Builds one user's login context for one application and stores it in the shared cache under a
 * key made from the app id and the user id. SetCache fills in the user, looks up the user's
 * tenant, loads the roles, fills each role with its privileges, and keeps the merged privileges
 * without duplicates. One instance is shared by every thread through GetInstance.
 */
using Lanrafen.Cache;
using Lanrafen.MyContext;
using Lanrafen.SSO.Entity;
using MyBasicLib;
using MyBasicLib.Data.ORMLiteV2;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Lanrafen.SSO.Business.Helper
{
    /// <summary>
    /// [单例模式]工具，单实例多线程方式
    /// </summary>
    public sealed partial class MyCacheHelper
    {
        /// <summary>
        /// 一个静态实例的引用
        /// </summary>
        private static volatile MyCacheHelper _instance = null;

        /// <summary>
        /// 锁
        /// </summary>
        private static readonly object lockHelper = new object();

        /// <summary>
        /// 构造方法
        /// </summary>
        private MyCacheHelper()
        {
        }

        /// <summary>
        /// 获取实例
        /// </summary>
        /// <returns></returns>
        public static MyCacheHelper GetInstance()
        {
            // The first check avoids taking the lock once the instance exists. The second check,
            // inside the lock, stops two threads that both saw null from each creating an
            // instance, and volatile makes the new reference visible to all of them.
            if (_instance == null)
            {
                lock (lockHelper)
                {
                    if (_instance == null)
                    {
                        _instance = new MyCacheHelper();
                    }
                }
            }

            return _instance;
        }

        /// <summary>
        /// 设置Cache
        /// </summary>
        public void SetCache(DataContext dc, Guid appId, User user)
        {
            CurrentContextData cachedata = new CurrentContextData
            {
                UserId = user.UserId,
                UserName = user.UserName,
            };
            // If the user has no matching tenant, TenantId and TenantName keep their default
            // values.
            Tenant tenant = ReadTenant(dc, user.UserId);
            if (tenant != null)
            {
                cachedata.TenantId = tenant.TenantId;
                cachedata.TenantName = tenant.TenantName;
            }

            List<RoleData> roles = ReadRoles(dc, appId, user.UserId);
            List<PrivilegeData> allPrivileges = new List<PrivilegeData>();
            // A null or empty role list skips this block, so the cached Privileges list ends up
            // empty.
            if (roles != null && roles.Count > 0)
            {
                List<PrivilegeData> privileges = null;
                roles.ForEach(r =>
                {
                    privileges = ReadPrivileges(dc, appId, r.RoleId);
                    // Each role also keeps its own privilege list, so the cache holds privileges
                    // both by role and merged.
                    r.Privileges = privileges;
                    allPrivileges.AddRange(privileges);
                });
            }

            cachedata.Roles = roles;
            // Two roles can grant the same privilege, and Distinct with MyComparer on the
            // FunctionPrivilegeId name keeps only one of them.
            cachedata.Privileges = allPrivileges.Distinct(new MyComparer<PrivilegeData>("FunctionPrivilegeId")).ToList();

            // For example, app id A and user id U give the key "A^_^U", and code that reads the
            // cache must build the key the same way.
            string key = string.Format("{0}^_^{1}", appId.ToString(), user.UserId.ToString());
            CacheHelper.GetInstance().Set<CurrentContextData>(key, cachedata);
        }

        #region 读租户
        private Tenant ReadTenant(DataContext dc, Guid userId)
        {
            // This is an inner join from the user row to its tenant, and FirstOrDefault returns
            // null when there is no user or tenant.
            Tenant tenant = (from ut in dc.GetTable<User>()
                             join t in dc.GetTable<Tenant>() on ut.TenantId equals t.TenantId
                             where ut.UserId == userId
                             select t).FirstOrDefault();

            return tenant;
        }
        #endregion

    }
}
