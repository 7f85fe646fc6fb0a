/*
 * Decides whether a user has a session for an app. A cached context under "{appId}^_^{userId}"
 * answers yes at once; otherwise, if any cache key contains "^_^{userId}", meaning the user is
 * cached for some other app, CreateContextData loads the user linked to this app from the database
 * and caches it. Any exception gives false.
 */
using Lanrafen.Cache;
using Lanrafen.MyContext;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract;
using Lanrafen.SSO.Entity;
using MyBasicLib;
using MyBasicLib.Data.ORMLiteV2;
using System;
using System.Linq;

namespace Lanrafen.SSO.Business
{
    public class UserService : IUserService
    {
        public bool Get(Guid appId, Guid userId)
        {
            try
            {
                var key = string.Format("{0}^_^{1}", appId.ToString(), userId.ToString());
                var data = CacheHelper.GetInstance().Get<CurrentContextData>(key);
                if (data != null)
                {
                    return true;
                }

                // Fallback when this app has no entry: every cache key is searched for the user.
                var keys = CacheHelper.GetInstance().GetAllKeys();
                if (keys.IsEmpty() || keys.Count == 0)
                {
                    return false;
                }

                // Example: for user U, a key "A2^_^U" left by another app matches, so a context
                // for appId is built from the database.
                var part = string.Format("^_^{0}", userId);
                var filterkeys = keys.Where(k => k.Contains(part));
                if (filterkeys.IsEmpty() || filterkeys.Count() == 0)
                {
                    return false;
                }

                return this.CreateContextData(appId, userId);
            }
            catch
            {
                return false;
            }
        }
        private bool CreateContextData(Guid appId, Guid userId)
        {
            try
            {
                var dc = new DataContext();
                var userTable = dc.GetTable<User>();
                var userAppTable = dc.GetTable<ApplicationSystem_User>();
                // Needs an ApplicationSystem_User row linking the user to this appId; a user
                // cached for another app but not linked here gets false.
                var result = userTable.Join(userAppTable, u => u.UserId, au => au.UserId, (u, au) => new
                {
                    u,
                    au
                }).Where(h => h.u.UserId == userId && h.au.ApplicationSystemId == appId).Select(h => h.u).FirstOrDefault();
                if (result == null)
                {
                    return false;
                }
                MyCacheHelper.GetInstance().SetCache(dc, appId, result);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
