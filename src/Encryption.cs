/*
 * Hashes a string to lowercase hexadecimal MD5 and e-mails a username and password to a named
 * recipient over SMTP; the two methods share no state.
 */
namespace Utilities
{
    using System;

    class Encryption
    {
        public static string ToMD5(string password)
        {
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var md5data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));

            var sb = new System.Text.StringBuilder();
            // Each of the 16 hash bytes becomes two lowercase hex digits, zero-padded by x2, so
            // the result is always 32 characters; byte 10 gives "0a".
            foreach (var i in md5data)
                sb.Append(string.Format("{0:x2}", i));
            return sb.ToString();
        }
        public static void SendPass(string toMail, string name, string username, string password)
        {
            // The host comes from SMTP_HOST when set, otherwise a fixed default, on port 587 with
            // SSL; client and message are disposed when the method returns.
            using var mailClient = new System.Net.Mail.SmtpClient(Environment.GetEnvironmentVariable("SMTP_HOST") ?? "smtp.gmail.com", 587);
            mailClient.EnableSsl = true;
            var mailSenderAddress = new System.Net.Mail.MailAddress("sender@mail.example", "FENLENIX");
            var mailReceiverAddress = new System.Net.Mail.MailAddress(toMail, name);
            using var mailMsg = new System.Net.Mail.MailMessage(mailSenderAddress, mailReceiverAddress);

            mailMsg.Body = "This is your username: " + username + "\nThis is your password:" + password;
            mailMsg.Subject = "WELCOME TO FENLENIX";
            // The credential password is read from SMTP_PASSWORD, falling back to a literal when
            // unset.
            System.Net.NetworkCredential networkCredential = new System.Net.NetworkCredential("sender@mail.example", Environment.GetEnvironmentVariable("SMTP_PASSWORD") ?? "<smtp-password>", "");
            mailClient.Credentials = networkCredential;
            try
            {
                mailClient.Send(mailMsg);
            }
            catch (Exception ex)
            {
                // Send failures are only printed to the console and not rethrown, so callers
                // cannot tell whether the mail went out.
                Console.WriteLine("Exception is:" + ex.ToString());
            }
        }
    }
}
