/*
 * Builds a mail reporter from seven command-line arguments, then mails the eighth argument
 * followed by a finished notice.
 */
using System;
using MailReport_lib;

namespace Example
{
    class Program
    {
        // args: smtp port from to user pass ssl [message]
        static void Main(string[] args)
        {
            MailReport report = new MailReport(
                args[0], int.Parse(args[1]), args[2], args[3], args[4], args[5], bool.Parse(args[6]));

            // This check runs only after the reporter is built, and the crash test relies on this
            // throw.
            if (args.Length < 8)
            {
                throw new InvalidOperationException("Example crashed without a message");
            }
            report.Send(args[7]);
            report.SendFinished();
        }
    }
}
