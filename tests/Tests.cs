/*
 * xUnit tests check the format of Extra's random passwords, the MD5 output of Extra and
 * Encryption, and the mail that SendPass produces. The mail tests start a local SmtpStub and trust
 * only its certificate, then read back the messages and password it received.
 */
namespace Utilities.Tests
{
    using System;
    using Xunit;

    public class PasswordTests
    {
        [Fact]
        public void RandomPasswordIsSixDigitsOrLettersAndNew()
        {
            var first = Extra.randomPassword();
            Assert.Matches("^[0-9A-Za-z]{6}$", first);
            // A chance repeat of two passwords would fail this check; the test does not rule one
            // out.
            Assert.NotEqual(first, Extra.randomPassword());
        }

        [Fact]
        public void ToMD5GivesLowercaseHex()
        {
            // The expected value is the well-known MD5 of "password", written as 32 lowercase hex
            // digits.
            Assert.Equal("5f933566e6a228758725650790720349", Extra.ToMD5("password"));
            Assert.Equal("5f933566e6a228758725650790720349", Encryption.ToMD5("password"));
        }
    }

    public class MailTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so these process-wide variables are set again
        /// before every mail test.
        /// </summary>
        public MailTests()
        {
            Environment.SetEnvironmentVariable("SMTP_HOST", "localhost");
            Environment.SetEnvironmentVariable("SMTP_PASSWORD", "s3cret");
        }

        static Stubs.SmtpStub StartTrustedStub()
        {
            var stub = new Stubs.SmtpStub();
            // This callback is process-wide and stays set after the test. It accepts a server
            // certificate only when its raw bytes equal the stub's self-signed one.
            System.Net.ServicePointManager.ServerCertificateValidationCallback =
                (_, certificate, _, _) => certificate.GetRawCertData().AsSpan().SequenceEqual(stub.Certificate.RawData);
            return stub;
        }

        [Fact]
        public void ExtraSendPassMailsUsernameAndPassword()
        {
            using var stub = StartTrustedStub();
            Extra.SendPass("new@user.example", "newuser", "Ab3dE9");
            var message = Assert.Single(stub.Messages);
            Assert.Contains("To: \"Candidate\" <new@user.example>", message);
            // "=0A" is a quoted-printable line feed, so the body is expected to be encoded, with a
            // newline between the two lines.
            Assert.Contains("username : newuser=0AThis is your password :Ab3dE9", message);
            Assert.Equal("s3cret", stub.Password);
        }

        [Fact]
        public void EncryptionSendPassNamesTheReceiver()
        {
            using var stub = StartTrustedStub();
            Encryption.SendPass("jane@user.example", "Jane Doe", "jane", "Ab3dE9");
            Assert.Contains("To: \"Jane Doe\" <jane@user.example>", Assert.Single(stub.Messages));
        }

        [Fact]
        public void EncryptionSendPassReportsAnUnreachableServer()
        {
            // No stub is started here. The test passes only when SendPass writes its exception
            // text to the console rather than throwing.
            var output = new System.IO.StringWriter();
            Console.SetOut(output);
            Encryption.SendPass("jane@user.example", "Jane Doe", "jane", "Ab3dE9");
            Assert.Contains("Exception is:", output.ToString());
        }
    }
}
