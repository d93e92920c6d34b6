/*
 * Sends one notification email and builds an HTML body for it. SendTheEmail assembles a
 * System.Net.Mail message, converts it to a MimeKit message and delivers it with MailKit's SMTP
 * client. It uses implicit TLS on port 465 when that port answers and STARTTLS on port 25
 * otherwise. HtmlStr_AdminToUser wraps a caller's status and content in a fixed HTML card, which
 * renders as intended only when sent with IsHtml true.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Net.NetworkInformation;
using BRINEZA.Log;
using MailKit.Security;
using MimeKit;
using SmtpClient = MailKit.Net.Smtp.SmtpClient;

namespace BRINEZA.Unility
{
    /// <summary>
    /// 邮箱服务器
    /// </summary>
    public static class EmailTool
    {
        /// <summary>
        /// 发送邮件
        /// </summary>
        /// <param name="EmailTheme">邮件主题</param>
        /// <param name="EamilContent">邮件内容</param>
        /// <param name="ToEml">接收邮箱地址</param>
        /// <param name="MailServer">发件邮箱服务器ADDRESS</param>
        /// <param name="MailUserName">发件邮箱名称</param>
        /// <param name="MailPassword">发件邮箱密码</param>
        /// <param name="IsHtml">是否为Html格式</param>
        /// <param name="AttachmentPath">附件路径</param>
        /// <param name="CcAddress">抄送地址</param>
        /// <returns>返回是否发送成功</returns>
        public static bool SendTheEmail(string EmailTheme, string EamilContent, string ToEml, string MailServer, string MailUserName,string MailPassword, bool IsHtml, string AttachmentPath = null, string CcAddress = null)
        {
            // Every failure, from a malformed address that MailAddress rejects to a refused
            // connection or login, is caught below, logged with its message only and reported as
            // false. A null EmailTheme fails on Trim in the same way.
            try
            {
                using MailMessage message = new MailMessage();
                //主题
                message.Subject = "“Dalsarel.example”提醒：[ " + EmailTheme.Trim() + " ]";
                //内容
                message.Body = EamilContent;
                //发送Html格式邮件信息
                message.IsBodyHtml = IsHtml;
                //邮件采用编码
                message.BodyEncoding = Encoding.UTF8;
                //信件优先级
                message.Priority = MailPriority.High;
                //附件
                if (AttachmentPath != null)
                {
                    // One attachment and one Cc address at most; a null path or address skips that
                    // step.
                    message.Attachments.Add(new Attachment(AttachmentPath));
                }
                //给谁发的邮件的邮箱地址
                message.From = new MailAddress(MailUserName); //邮箱地址
                //给谁发
                message.To.Add(new MailAddress(ToEml));
                //抄送地址
                if (CcAddress != null)
                {
                    message.CC.Add(new MailAddress(CcAddress));
                }
                using SmtpClient client = new SmtpClient();
                //465端口用隐式SSL，25端口须先STARTTLS加密，账号密码与邮件不以明文传输
                if (NetTool.Telnet(NetTool.GetUrlIp(MailServer), 465))
                {
                    client.Connect(MailServer, 465, SecureSocketOptions.SslOnConnect);
                }
                else
                {
                    client.Connect(MailServer, 25, SecureSocketOptions.StartTls);
                }
                //服务器提供认证时登录
                if (client.AuthenticationMechanisms.Count > 0)
                {
                    client.Authenticate(MailUserName, MailPassword);
                }
                // MimeKit's explicit conversion turns the System.Net.Mail message into the form
                // the MailKit client sends.
                client.Send((MimeMessage)message);
                // Disconnect(true) ends the SMTP session cleanly before the using declarations
                // dispose the client and the message at method exit.
                client.Disconnect(true);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Error("[邮件发送异常]" + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// 发送至管理员的邮件配置
        /// </summary>
        /// <param name="State">触发状态</param>
        /// <param name="Content">邮件内容</param>
        /// <returns></returns>
        public static string HtmlStr_AdminToUser(string State, string Content)
        {
            // State appears in brackets in a colored header. Content is inserted as-is without
            // encoding, so it may carry its own markup; the rest is a fixed notice, image and
            // footer.
            StringBuilder sb = new StringBuilder();

            sb.Append("<div class='emailtitle' style='border-radius: 5px;border:1px solid #eee;overflow: hidden;'>");
            sb.Append("    <h2 style='color:#fff;background: #3798e8;line-height:60px;font-size:18px;font-weight:normal;margin:0;text-align:center;'>");
            sb.Append("        <strong>[ " + State+ " ]</strong>");
            sb.Append("    </h2>");
            sb.Append("    <div class='emailtext' style='background:#fff;padding:20px 32px 40px -30px;'>");
            sb.Append(Content);
            sb.Append("        <p style='color: red;font-size:13px;line-height:24px; text-align:center;'>(此邮件由系统自动发出，如有打扰，请见谅)</p>");
            sb.Append("        <p>");
            sb.Append("            <div style='text-align:center;  font-size:13px; color: #6e6e6e;'>");
            sb.Append("                <span>“关注[示例]微信公众号，了解更多更有趣的实时信息”<br><br></span>");
            sb.Append("                <div style='text-align:center; '>");
            sb.Append("                    <img src='https://blog.Dalsarel.example/Accessories/images/weixinMP.png' width='200' height='200'>");
            sb.Append("                </div>");
            sb.Append("            </div>");
            sb.Append("        </p>");
            sb.Append("    </div>");
            sb.Append("    <p style='color: #6e6e6e;font-size:13px;line-height:15px;text-align:right;padding:0 15px'>");
            sb.Append("        邮件发自:");
            sb.Append("        <a href='https://Dalsarel.example' style='color:#51a0e3;text-decoration:none'>Dalsarel.example</a>");
            sb.Append("    </p>");
            sb.Append("</div>");

            return sb.ToString();
        }
    }
}
