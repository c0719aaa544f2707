// Runs the SMTP stand-in; its certificate goes to smtp-stub.pem for SSL_CERT_FILE.
using var stub = new Utilities.Stubs.SmtpStub();
System.IO.File.WriteAllText("smtp-stub.pem", stub.Certificate.ExportCertificatePem());
System.Console.WriteLine("Listening on 127.0.0.1:587");
await stub.Running;
