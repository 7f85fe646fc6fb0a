/*
 * Handles password reset by e-mail: Post caches a secret with its creation time and mails it, and
 * Put checks that secret and its age before writing the newly encrypted password onto every User
 * with that Email. Both methods must build the cache key the same way, from AppId, "PWC" and
 * Email.
 */
using Lanrafen.Cache;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Contract;
using Lanrafen.SSO.Contract.DataContracts;
using Lanrafen.SSO.Entity;
using MyBasicLib.Data.ORMLiteV2;
using System;

namespace Lanrafen.SSO.Business
{

    public class UpdatePasswordService : IUpdatePasswordService
    {
        /// <summary>
        /// Always returns null.
        /// </summary>
        public UpdatePasswordData Get(Guid id)
        {
            return null;
        }

        /// <summary>
        /// Result codes: "1" no cached entry or wrong key, "2" expired, "0" updated. Example: a
        /// secret cached 16 minutes earlier gives TotalMinutes 16 &gt; 15, so "2"; one exactly 15
        /// minutes old still passes.
        /// </summary>
        public string Put(Guid id, UpdatePasswordData data)
        {
            string key = string.Format("{0}@{1}@{2}", data.AppId, "PWC", data.Email);
            UpdatePasswordCacheDate cacheUpdatePasswordData = CacheHelper.GetInstance().Get<UpdatePasswordCacheDate>(key);
            //账户不在缓存数组里面
            if (cacheUpdatePasswordData == null || data.Key != cacheUpdatePasswordData.Key)
            {
                return "1";
            }
            //密钥超过时间
            TimeSpan ts = DateTime.Now - cacheUpdatePasswordData.Time;
            if (ts.TotalMinutes > 15)
            {
                return "2";
            }
            DataContext dc = new DataContext();
            string pwd = CypherHelper.Encrypt(data.Password);
            dc.Update<User>(p => new User
            {
                UserPwd = pwd
            },p=>p.Email==data.Email);
            dc.SubmitChanges();
            // Removing the entry after the update lets each secret be used once.
            CacheHelper.GetInstance().Remove(key);
            return "0";//更新密码成功
        }

        /// <summary>
        /// 生成修改密码的密钥，缓存并发送到邮箱
        /// </summary>
        public void Post(UpdatePasswordData data)
        {
            string key = string.Format("{0}@{1}@{2}", data.AppId, "PWC", data.Email);
            // The "N" format gives 32 hex digits without hyphens; a new Post for the same AppId
            // and Email overwrites any earlier secret.
            string secret = Guid.NewGuid().ToString("N");
            CacheHelper.GetInstance().Set<UpdatePasswordCacheDate>(key, new UpdatePasswordCacheDate { Key = secret, Time = DateTime.Now });
            EmailHelper.SendEmail(data.Email, "修改密码", string.Format("您的修改密码密钥：{0}，15分钟内有效。", secret));
        }

    }
}
