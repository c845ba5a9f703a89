/*
 * Emails program-state reports over SMTP: a finish summary, an unhandled-exception report, or
 * caller-supplied text. Both constructors build one SmtpClient and one MailMessage, then hook the
 * current AppDomain's UnhandledException event so a crash mails the exception. Every send reuses
 * that single message and overwrites only its Body, so subject, sender and recipient stay fixed
 * for the object's life.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Net.Mail;

namespace MailReport_lib
{
    public class MailReport
    {
        SmtpClient client;
        MailMessage message;

        public MailReport(string user, string pass, string address)
        {
            MailInitialize(
                "smtp.gmail.com",
                587,
                "report.sender@mail.example",
                address,
                user,
                pass,
                true);
            // From here on, any unhandled exception in the process runs SendError before the
            // runtime terminates.
            Thread.GetDomain().UnhandledException += SendError;
        }

        public MailReport(string smtp, int port, string fromAddress, string toAddress, string user, string pass, bool SSLEnable)
        {
            MailInitialize(smtp, port, fromAddress, toAddress, user, pass, SSLEnable);
            Thread.GetDomain().UnhandledException += SendError;
        }

        private void MailInitialize(string smtp, int port, string from, string to, string user, string pass, bool SSLEnable)
        {
            client = new SmtpClient(smtp, port);
            client.DeliveryMethod = SmtpDeliveryMethod.Network;
            client.Credentials = new NetworkCredential(user, pass);
            client.EnableSsl = SSLEnable;

            message = new MailMessage(from, to);
            // The provider must be registered before GetEncoding, because .NET Core has no
            // built-in iso-2022-jp encoding.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            message.BodyEncoding = Encoding.GetEncoding("iso-2022-jp");
            message.Subject = "Program State Report";
        }

        public void SendFinished()
        {
            FinishedMessageCreate();
            client.Send(message);
        }

        /// <summary>
        /// Has the EventHandler signature, so it can be attached directly to events.
        /// </summary>
        void SendFinished(object sender, EventArgs e)
        {
            FinishedMessageCreate();
            client.Send(message);
        }

        void FinishedMessageCreate()
        {
            DateTime start = Process.GetCurrentProcess().StartTime;
            DateTime now = DateTime.Now;
            // Example: a start of 9:50 and a now of 11:05 the next day gives "1Days 1h 15m".
            // Seconds are dropped.
            TimeSpan elapsed = now - start;

            // Fields are not zero-padded, so 9:05 prints as "9:5".
            string startLine =
            "Start Date " + start.Month + "/" + start.Day + "/" + start.Year +
            " " + start.Hour + ":" + start.Minute;
            string elapsedLine =
            "Elapsed Time " + elapsed.Days + "Days " + elapsed.Hours + "h " +
            elapsed.Minutes + "m ";

            message.Body = "Your program finished correctly" +
                   "\n\n---Program Information---\n" + startLine + "\n" + elapsedLine;
        }

        void SendError(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is concatenated through ToString, which for an Exception includes
            // its type, message and stack trace.
            message.Body = "Your proram aborted by exception" +
                   "\n\n---Error Message---\n" + e.ExceptionObject;

            client.Send(message);
        }

        public void Send(string message)
        {
            this.message.Body = message;
            client.Send(this.message);
        }
    }
}
