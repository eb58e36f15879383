// Stand-in for the public certificate check service that the analytics server asks about the QR
// codes it reads (its QR verification, CovidCertResponseService): the certificates it is given
// (POST /certificates with id, expiredAt, fio, birthDate, passport) are kept in memory, and each of
// the three check routes answers for a certificate by its id in that version's form, or 404.
using System.Collections.Concurrent;

namespace CertificateCheckService;

public sealed record Certificate(string Id, DateTime ExpiredAt, string Fio, DateTime BirthDate, string Passport);

public static class CertificateCheckServer
{
    // Dates as the service writes them: a JSON reader keeps them as text.
    private const string DateFormat = "yyyy-MM-dd HH:mm:ss";

    /// <summary>
    /// Builds the service on <paramref name="url" /> (port 0 takes a free port; app.Urls tells it
    /// after start).
    /// </summary>
    public static WebApplication Create(string url)
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();
        var certificates = new ConcurrentDictionary<string, Certificate>();

        app.MapPost("/certificates", (Certificate certificate) =>
        {
            certificates[certificate.Id] = certificate;
            return Results.Created($"/certificates/{certificate.Id}", certificate);
        });

        IResult Answer(string id, Func<Certificate, object> form) =>
            certificates.TryGetValue(id, out var c) ? Results.Json(form(c)) : Results.NotFound();

        app.MapGet("/api/vaccine/v1/cert/verify/{id}", (string id) => Answer(id, c => new
        {
            unrz = c.Id, expiredAt = c.ExpiredAt.ToString(DateFormat), fio = c.Fio, birthdate = c.BirthDate.ToString(DateFormat), doc = c.Passport,
        }));
        app.MapGet("/api/covid-cert-checker/v3/cert/status/{id}", (string id) => Answer(id, c => new
        {
            certId = c.Id, expiredAt = c.ExpiredAt.ToString(DateFormat), attrs = Attributes(c, "birthdate"),
        }));
        app.MapGet("/api/covid-cert/v4/cert/check/{id}", (string id) => Answer(id, c => new
        {
            items = new[] { new { unrzFull = c.Id, expiredAt = c.ExpiredAt.ToString(DateFormat), attrs = Attributes(c, "birthDate") } },
        }));
        return app;
    }

    private static object[] Attributes(Certificate c, string birthDateName) => new object[]
    {
        new { type = "fio", value = c.Fio },
        new { type = birthDateName, value = c.BirthDate.ToString(DateFormat) },
        new { type = "passport", value = c.Passport },
    };
}
