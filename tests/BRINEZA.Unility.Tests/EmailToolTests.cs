/*
 * Tests EmailTool against local SMTP servers started from smtp_server.py on ports 25 and 465,
 * reading the delivered message back with Python's email package to check subject, recipients,
 * sender, HTML body and attachment. A failing send must return false and write an error line to
 * the day's log file. A second test checks the HTML wrapper for an alert.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using BRINEZA.Log;

namespace BRINEZA.Unility.Tests
{
    public class EmailToolTests
    {
        // Starts smtp_server.py and waits until its port answers.
        private static Process Server(int port, string maildir)
        {
            // The script lies beside the test assembly and takes the port and the mail folder.
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "smtp_server.py");
            var server = Process.Start(new ProcessStartInfo("/usr/bin/python3", "\"" + script + "\" " + port + " \"" + maildir + "\"") { UseShellExecute = false });
            // Connects up to 100 times, 100 ms apart; the first successful connection means the
            // server is listening.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); break; } catch (SocketException) { Thread.Sleep(100); }
            }
            return server;
        }

        [Fact]
        public void SendTheEmail_DeliversOverTlsOn465Or25AndLogsAFailure()
        {
            // The test servers' certificates are self-signed.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            string maildir = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
            string attachment = Path.Combine(Path.GetTempPath(), "report-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(attachment, "attached");
            var server = Server(25, maildir);
            Process smtps = null;
            try
            {
                Assert.True(EmailTool.SendTheEmail("Daily report", "<b>all well</b>", "to@example.test", "127.0.0.1", "from@example.test", "secret", true, attachment, "cc@example.test"));

                // Single proves exactly one message was delivered to the maildir's "new" folder.
                string received = Directory.GetFiles(Path.Combine(maildir, "new")).Single();
                // Python prints six fields, one per line, in the order asserted below; a leading
                // BOM is stripped from the body.
                string[] parts = Programs.Output("/usr/bin/python3", "-c \"import sys, email, email.policy; m = email.message_from_binary_file(open(sys.argv[1], 'rb'), policy=email.policy.default); "
                    + "print(m['Subject']); print(m['X-RcptTo']); print(m['From']); print(m.get_body(('html',)).get_content().strip().lstrip('\\ufeff')); a = next(m.iter_attachments()); print(a.get_filename()); print(a.get_content())\" \"" + received + "\"").Split('\n');
                // The subject is expected wrapped in a fixed prefix and brackets.
                Assert.Equal("“Dalsarel.example”提醒：[ Daily report ]", parts[0]);
                // Both the To and the CC address must have been used as recipients.
                Assert.Equal("to@example.test, cc@example.test", parts[1]);
                Assert.Equal("from@example.test", parts[2]);
                Assert.Equal("<b>all well</b>", parts[3]);
                Assert.Equal(Path.GetFileName(attachment), parts[4]);
                Assert.Equal("attached", parts[5]);

                smtps = Server(465, maildir + "-465");
                // A separate maildir, so its single file proves delivery through the server on
                // 465.
                Assert.True(EmailTool.SendTheEmail("Implicit TLS", "body", "to@example.test", "127.0.0.1", "from@example.test", "secret", false));
                Assert.Single(Directory.GetFiles(Path.Combine(maildir + "-465", "new")));

                // An empty recipient must give false and the error must reach the log file
                // LogHelper names after today.
                Assert.False(EmailTool.SendTheEmail("Failing", "body", "", "localhost", "from@example.test", "secret", false));
                string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", DateTime.Now.ToString("yyyyMMdd") + ".log");
                Assert.Contains("[ERROR] [邮件发送异常]", File.ReadAllText(log));
            }
            finally
            {
                // In finally, so both servers end even when an assertion fails.
                server.Kill();
                smtps?.Kill();
            }
        }

        [Fact]
        public void HtmlStr_AdminToUser_WrapsTheStateAndContent()
        {
            // The state must appear bracketed in <strong> and the content unchanged, inside a div
            // of class emailtitle.
            string html = EmailTool.HtmlStr_AdminToUser("Alarm", "<p>pump 2</p>");
            Assert.StartsWith("<div class='emailtitle'", html);
            Assert.Contains("<strong>[ Alarm ]</strong>", html);
            Assert.Contains("<p>pump 2</p>", html);
        }
    }
}
