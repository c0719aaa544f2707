/*
 * Builds six-character random passwords from digits and ASCII letters, hashes strings to hex MD5,
 * and mails a username and password under a fixed recipient display name. The password generator
 * takes every choice from a cryptographic random source through NextNumber, while hashing and
 * mailing stand alone.
 */
namespace Utilities
{
    using System;

    public class Extra
    {
        public static string randomPassword()
        {

            char[] chars = new char[6];
            var password = "";
            var rng = new System.Security.Cryptography.RNGCryptoServiceProvider();

            for (int i = 0; i < 6; i++)
            {
                // The first draw picks a class with equal odds: digit, uppercase or lowercase. So
                // any one digit comes up more often than any one letter, since there are 10 digits
                // against 26 letters per case.
                switch (NextNumber(rng, 3) + 1)
                {
                    // Offsets are ASCII codes: 48 is '0', 65 is 'A', 97 is 'a'; a draw of 7 here
                    // gives 55, which is '7'.
                    case 1: chars[i] = (char)(NextNumber(rng, 10) + 48); break;
                    case 2: chars[i] = (char)(NextNumber(rng, 26) + 65); break;
                    case 3: chars[i] = (char)(NextNumber(rng, 26) + 97); break;
                }
            }
            foreach (var item in chars)
            {
                password += item;
            }

            return password;
        }

        private static int NextNumber(System.Security.Cryptography.RandomNumberGenerator rng, int max)
        {
            var buffer = new byte[4];
            rng.GetBytes(buffer);
            // Four random bytes read as an unsigned integer, reduced by the remainder, give 0 to
            // max-1; max must be positive, as zero throws DivideByZeroException.
            return (int)(BitConverter.ToUInt32(buffer, 0) % (uint)max);
        }

        public static string ToMD5(string password)
        {
            var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var md5data = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(password));

            var sb = new System.Text.StringBuilder();
            foreach (var i in md5data)
                sb.Append(string.Format("{0:x2}", i));
            return sb.ToString();
        }

        public static void SendPass(string toMail, string username, string password)
        {

            using var mailClient = new System.Net.Mail.SmtpClient(Environment.GetEnvironmentVariable("SMTP_HOST") ?? "smtp.gmail.com", 587);
            mailClient.EnableSsl = true;
            var mailSenderAddress = new System.Net.Mail.MailAddress("sender@mail.example", "FENLENIX");
            // The recipient always gets the fixed display name "Candidate", unlike the
            // caller-supplied name in Encryption.SendPass.
            var mailReceiverAddress = new System.Net.Mail.MailAddress(toMail, "Candidate");
            using var mailMsg = new System.Net.Mail.MailMessage(mailSenderAddress, mailReceiverAddress);

            mailMsg.Body = "This is your username : " + username + "\nThis is your password :" + password;
            mailMsg.Subject = "WELCOME TO FENLENIX";
            System.Net.NetworkCredential networkCredential = new System.Net.NetworkCredential("sender@mail.example", Environment.GetEnvironmentVariable("SMTP_PASSWORD") ?? "<smtp-password>", "");
            mailClient.Credentials = networkCredential;
            try
            {
                // Any exception from sending is caught and discarded, so a failed delivery leaves
                // callers with no signal at all.
                mailClient.Send(mailMsg);
            }
            catch
            {
            }

        }
    }
}
