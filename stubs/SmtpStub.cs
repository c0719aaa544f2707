// Stand-in for SendPass's unreachable SMTP server (smtp.gmail.com:587): on 127.0.0.1:587, STARTTLS
// with a self-signed localhost certificate, AUTH LOGIN (any non-empty user and password); keeps
// and prints each message, and the last password.
namespace Utilities.Stubs
{
    using System;
    using System.Buffers;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using SmtpServer.Protocol;

    public class SmtpStub : IDisposable
    {
        public readonly X509Certificate2 Certificate;
        public readonly Mailbox Messages = new();
        public readonly Task Running;
        public string Password;
        readonly CancellationTokenSource stop = new();
        readonly SmtpServer.SmtpServer server;

        public SmtpStub()
        {
            using var rsa = RSA.Create(2048);
            var request = new CertificateRequest("CN=localhost", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName("localhost");
            request.CertificateExtensions.Add(names.Build());
            Certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));

            var options = new SmtpServer.SmtpServerOptionsBuilder().ServerName("localhost")
                .Endpoint(e => e.Endpoint(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 587))
                    .Certificate(Certificate).AllowUnsecureAuthentication(false).AuthenticationRequired())
                .Build();
            var services = new SmtpServer.ComponentModel.ServiceProvider();
            services.Add(Messages);
            // Unlike a real server, which checks the pair against an account, this accepts any
            // non-empty pair; because of the short-circuit, Password is set only when the user is
            // non-empty.
            services.Add(new SmtpServer.Authentication.DelegatingUserAuthenticator((user, password) => user != "" && (Password = password) != ""));
            server = new SmtpServer.SmtpServer(options, services);
            Running = server.StartAsync(stop.Token);
        }

        public void Dispose()
        {
            stop.Cancel();
            server.ShutdownTask.Wait();
        }
    }

    // Apart from SmtpStub: SmtpServer disposes the store after each message.
    public class Mailbox : System.Collections.Generic.List<string>, SmtpServer.Storage.IMessageStore
    {
        public Task<SmtpResponse> SaveAsync(SmtpServer.ISessionContext context, SmtpServer.IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken token)
        {
            var message = System.Text.Encoding.UTF8.GetString(buffer.ToArray());
            Add(message);
            Console.WriteLine(message);
            // Every message is answered Ok whatever its sender, recipients or size, where a real
            // mail server can refuse one.
            return Task.FromResult(SmtpResponse.Ok);
        }
    }
}
