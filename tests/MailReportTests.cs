/*
 * Tests the mail reporter against a local SMTP server. A helper runs one reporter call and checks
 * the single mail's subject and addresses. The tests then check the body's encoding and the
 * finished notice. The last test runs the example program as a child process without a message and
 * checks the crash report.
 */
using System;
using System.Diagnostics;
using System.IO;
using MailReport_lib;
using netDumbster.smtp;
using Xunit;

public class MailReportTests
{
    // Sends through the reporter to a loopback server and returns the one mail.
    static SmtpMessage Deliver(Action<MailReport> job)
    {
        // Each call gets its own server, which is disposed on return, so ReceivedEmail holds only
        // this job's mail.
        using var server = SimpleSmtpServer.Start();
        job(new MailReport("127.0.0.1", server.Configuration.Port, "from@test.example", "to@test.example", "user", "pass", false));
        var mail = Assert.Single(server.ReceivedEmail);
        Assert.Equal("Program State Report", mail.Subject);
        Assert.Equal("from@test.example", mail.FromAddress.ToString());
        Assert.Equal("to@test.example", Assert.Single(mail.ToAddresses).ToString());
        return mail;
    }

    [Fact]
    public void SendMailsTheTextInIso2022jp()
    {
        var mail = Deliver(r => r.Send("テスト report"));
        Assert.Contains("charset=iso-2022-jp", mail.Data);
        Assert.Equal("テスト report", mail.MessageParts[0].BodyData);
    }

    [Fact]
    public void SendFinishedMailsStartDateAndElapsedTime()
    {
        DateTime start = Process.GetCurrentProcess().StartTime;
        string body = Deliver(r => r.SendFinished()).MessageParts[0].BodyData;
        Assert.StartsWith("Your program finished correctly", body);
        // Month, day and year are joined with no zero padding, so month 3, day 7 is expected as
        // "3/7/" followed by the year.
        Assert.Contains("Start Date " + start.Month + "/" + start.Day + "/" + start.Year, body);
        Assert.Contains("Elapsed Time ", body);
    }

    [Fact]
    public void UnhandledExceptionMailsCrashReport()
    {
        using var server = SimpleSmtpServer.Start();
        // With only seven arguments after the dll, Example throws, so the test expects a nonzero
        // exit and a crash mail.
        var example = Process.Start("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"),
            "127.0.0.1", server.Configuration.Port.ToString(), "from@test.example", "to@test.example", "user", "pass", "false" });
        example.WaitForExit();
        Assert.NotEqual(0, example.ExitCode);
        string body = Assert.Single(server.ReceivedEmail).MessageParts[0].BodyData;
        Assert.Contains("aborted by exception", body);
        Assert.Contains("Example crashed without a message", body);
    }
}
