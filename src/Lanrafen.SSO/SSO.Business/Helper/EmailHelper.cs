/*
 * Sends an HTML mail over SMTP with SSL to one recipient. Sender address, host, port and password
 * all come from ConstantsHelper. The subject and body are UTF-8 encoded.
 */
using System;
using System.Net.Mail;
using System.Net;
using System.Text;

namespace Lanrafen.SSO.Business.Helper
{
    /// <summary>
    /// Stateless, because each call builds its own MailMessage and SmtpClient.
    /// </summary>
    public class EmailHelper
    {
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="acceptEmail">收件人</param>
        /// <param name="title">邮件主题</param>
        /// <param name="body">正文</param>
        public static void SendEmail(string acceptEmail,string title,string body)
        {
            MailMessage mailMessage = new MailMessage();
            // These extra headers are written as they are into the outgoing message, next to the
            // Priority value set below.
            mailMessage.Headers.Add("X-Priority", "3");
            mailMessage.Headers.Add("X-MSMail-Priority", "Normal");
            mailMessage.Headers.Add("X-Mailer", "Microsoft Outlook Express 6.00.2900.2869");
            mailMessage.Headers.Add("X-MimeOLE", "Produced By Microsoft MimeOLE V6.00.2900.2869");
            mailMessage.Headers.Add("ReturnReceipt", "1");
            /**//*发送人*/
            mailMessage.From = new System.Net.Mail.MailAddress(ConstantsHelper.SendEmail, "示例学习中心",Encoding.GetEncoding("utf-8"));
            /**//*收件人*/
            mailMessage.To.Add(acceptEmail);
            /**//*邮件主题*/
            mailMessage.Subject = title;
            /**//*主题编码*/
            mailMessage.SubjectEncoding = Encoding.GetEncoding("utf-8");
            /**//*正文*/
            mailMessage.Body = body;
            /**//*正文编码*/
            mailMessage.BodyEncoding = Encoding.GetEncoding("utf-8");
            mailMessage.IsBodyHtml = true;//设置为HTML格式
            mailMessage.Priority = MailPriority.High;//优先级
            SmtpClient smtpClient = new SmtpClient(ConstantsHelper.SendEmailHost, ConstantsHelper.SendEmailPort);//指定发送邮件的服务器地址或IP
            smtpClient.Credentials = new System.Net.NetworkCredential(ConstantsHelper.SendEmail.Split('@')[0],ConstantsHelper.SendEmailPassword);//指定登录服务器(发送人登录到邮件服务器的验证名，密码)
            // SmtpClient turns on TLS with STARTTLS after it connects, so the configured port must
            // accept that mode.
            smtpClient.EnableSsl = true;
            try
            {
                smtpClient.Send(mailMessage);//发送邮件
            }
            catch (Exception ex)
            {
                // Any failure in Send, such as a refused login or an unknown host, is passed on to
                // the caller.
                throw ex;
            }
        }
    }
}
