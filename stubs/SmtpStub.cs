// Stand-in for the SMTP server that SendPass uses (smtp.gmail.com:587), unreachable here. Listens
// on 127.0.0.1:587, offers STARTTLS with a self-signed certificate for localhost, then requires
// AUTH LOGIN (any non-empty user and password), and keeps and prints each message it receives.
namespace Utilities.Stubs
{
    using System;
    using System.Buffers;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;
    using System.Threading.Tasks;
    using SmtpServer.Protocol;

    public class SmtpStub : SmtpServer.Storage.IMessageStore, IDisposable
    {
        public readonly X509Certificate2 Certificate;
        public readonly System.Collections.Generic.List<string> Messages = new();
        public readonly Task Running;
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
            services.Add(this);
            services.Add(new SmtpServer.Authentication.DelegatingUserAuthenticator((user, password) => user != "" && password != ""));
            server = new SmtpServer.SmtpServer(options, services);
            Running = server.StartAsync(stop.Token);
        }

        public Task<SmtpResponse> SaveAsync(SmtpServer.ISessionContext context, SmtpServer.IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken token)
        {
            var message = System.Text.Encoding.UTF8.GetString(buffer.ToArray());
            Messages.Add(message);
            Console.WriteLine(message);
            return Task.FromResult(SmtpResponse.Ok);
        }

        public void Dispose()
        {
            stop.Cancel();
            server.ShutdownTask.Wait();
        }
    }
}
