using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;

namespace LibraryPortal.Tests;

public class PortalTests : IClassFixture<WebApplicationFactory<Program>>
{
    private const string Password = "matkhau!1";
    private readonly WebApplicationFactory<Program> _factory;

    public PortalTests(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
    }

    [Fact]
    public async Task RegisterWithoutRecaptchaTokenGoesBackToLogin()
    {
        var response = await RegisterAsync(CreateClient(), NewUserName(), "gRecaptchaResponse=");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.Equal("/login", response.Headers.Location.OriginalString);
    }

    private HttpClient CreateClient() => _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    private static string NewUserName() => "u" + Guid.NewGuid().ToString("N")[..9];

    private static Task<HttpResponseMessage> PostAsync(HttpClient client, string url, params string[] fields)
    {
        var form = fields.Reverse().Select(x => x.Split('=', 2)).DistinctBy(x => x[0]).ToDictionary(x => x[0], x => x[1]);
        return client.PostAsync(url, new FormUrlEncodedContent(form));
    }

    private static Task<HttpResponseMessage> RegisterAsync(HttpClient client, string userName, params string[] fields)
    {
        return PostAsync(client, "/LibraryAuthentication/Register", new[] { $"UserName={userName}", "Name=Bạn đọc", $"Email={userName}@thuvien.vn", $"PhoneNumber={userName}", $"Password={Password}", $"PasswordConfirm={Password}", $"GroupSelected={Guid.NewGuid()}|SV|Sinh viên", "gRecaptchaResponse=token" }.Concat(fields).ToArray());
    }
}
