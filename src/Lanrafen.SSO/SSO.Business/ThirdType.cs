/*
 * Gives the kinds of third-party login as numbers: Wechat is 1 and QQ is 2.
 */
using Lanrafen.Cache;
using MyBasicLib;
using Lanrafen.SSO.Contract;
using Lanrafen.SSO.Business;
using Lanrafen.SSO.Business.Helper;
using Lanrafen.SSO.Entity;
using MyBasicLib.Data.ORMLiteV2;
using System.Drawing.Imaging;
using System.Net.Http;

namespace Lanrafen.SSO.Business
{
    /// <summary>
    /// The numbers are set by hand, so 0, the default value, names no kind.
    /// </summary>
    public enum ThirdType 
    {      
        /// <summary>
        /// 微信
        /// </summary>
        Wechat = 1,
        /// <summary>
        /// QQ
        /// </summary>
        QQ = 2,
    }
}
