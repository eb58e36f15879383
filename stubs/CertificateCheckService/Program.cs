// Stand-in for the public certificate check service of the analytics server's QR verification,
// which is not part of this code: serves it on the address given (default http://127.0.0.1:5091).
using CertificateCheckService;

CertificateCheckServer.Create(args.FirstOrDefault() ?? "http://127.0.0.1:5091").Run();
