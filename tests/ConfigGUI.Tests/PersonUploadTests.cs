using AnalyticsServer;
using ConfigGUI.ViewModel;
using ConfigGUI.ViewModel.Base;
using TelreRex.Analytics.SDK;
using TelreRex.Analytics.SDK.Http;
using Xunit;

namespace ConfigGUI.Tests;

/// <summary>
/// The face database's upload: each prepared person goes to the server through the
/// person uploader; the upload list shows its status, a refused person as a failure, not a throw.
/// </summary>
public class PersonUploadTests
{
    [Fact]
    public async Task APersonIsAddedOnceAndARepeatComesBackAsAFailure()
    {
        await using var server = new Server("admin", "secret");
        var uri = await server.StartAsync();
        var parameters = new RequestParameters { ServerAddress = uri, Timeout = TimeSpan.FromSeconds(10), User = AnonymousUser.User };
        var service = await AnalyticServiceHttp.CreateAsync(parameters, CancellationToken.None);
        await service.JwtAuthPostAsync(service.RequestParameters.With(p => p.User = new ServerUser("admin", "secret")), CancellationToken.None);
        var uploader = new HttpPersonUploader(service, uri);
        var person = new PersonData { LastName = "Иванов", FirstName = "Пётр", Birthdate = new DateTime(1990, 5, 1) };

        var added = Assert.IsType<SuccessStatus>(await uploader.UploadAsync(person, CancellationToken.None));
        var again = Assert.IsType<FailStatus>(await uploader.UploadAsync(person, CancellationToken.None));

        Assert.Equal("Иванов", (await service.FaceRecognition.GetPersonAsync(added.AddedPerson.PersonID, CancellationToken.None)).LastName);
        Assert.IsType<PersonAlreadyExistException>(again.Exception);
    }
}
