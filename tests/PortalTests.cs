using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;

namespace LibraryPortal.Tests;

public class PortalTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Every registered test user gets this password.
    /// </summary>
    private const string Password = "matkhau!1";
    private const string NewPassword = "matkhau!2";
    private readonly WebApplicationFactory<Program> _factory;

    public PortalTests(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
    }

    [Fact]
    public async Task RegisteredReaderLogsInAndHomePageNamesThem()
    {
        var client = CreateClient();
        var userName = NewUserName();
        await RegisterAsync(client, userName);
        var response = await LoginAsync(client, userName, Password);
        // Success goes to the root even though returnUrl=login is posted.
        Assert.Equal("/", response.Headers.Location.OriginalString);
        Assert.Contains($"Xin chào, {userName}!", await ReadAsync(client, "/"));
    }

    [Fact]
    public async Task RememberMeFillsLoginFormFromItsCookies()
    {
        var client = CreateClient();
        var userName = NewUserName();
        await RegisterAsync(client, userName);
        var response = await LoginAsync(client, userName, Password, "RememberMe=true");
        // Even with RememberMe, no Set-Cookie header may carry the password Base64-encoded.
        Assert.DoesNotContain(response.Headers.GetValues("Set-Cookie"), x => x.Contains(Base64(Password)));
        var page = await ReadAsync(client, "/login");
        Assert.Contains($"value=\"{userName}\"", page);
        Assert.Contains("checked", page);
        Assert.Contains("Đăng nhập bằng Google", page);
        // A hand-made password cookie on a fresh client must not echo the plain password into the
        // page.
        var request = new HttpRequestMessage(HttpMethod.Get, "/login");
        request.Headers.Add("Cookie", $"password={Base64(Password)}");
        Assert.DoesNotContain(Password, await (await CreateClient().SendAsync(request)).Content.ReadAsStringAsync());
    }

    /// <summary>
    /// Both returnUrl forms must land on /login, and an empty token fails even with the right
    /// password.
    /// </summary>
    [Theory]
    [InlineData("sai!matkhau", "returnUrl=login", "Tên tài khoản hoặc mật khẩu không chính xác!")]
    [InlineData("sai!matkhau", "returnUrl=/login", "Tên tài khoản hoặc mật khẩu không chính xác!")]
    [InlineData(Password, "gRecaptchaResponse=", "Xác thực reCAPTCHA không thành công!")]
    public async Task FailedLoginComesBackToLoginWithItsStatus(string password, string field, string message)
    {
        var client = CreateClient();
        var userName = NewUserName();
        await RegisterAsync(client, userName);
        var response = await LoginAsync(client, userName, password, field);
        Assert.Equal("/login", response.Headers.Location.OriginalString);
        Assert.Contains(message, await ReadAsync(client, "/login"));
    }

    [Fact]
    public async Task RegisterFormListsReaderGroups()
    {
        var page = await ReadAsync(CreateClient(), "/register");
        Assert.Contains("|SV|Sinh viên\" selected=\"selected\">Sinh viên", page);
        Assert.Contains(">Giảng viên<", page);
    }

    [Fact]
    public async Task RegisteringLandsOnNotificationPage()
    {
        var client = CreateClient();
        var response = await RegisterAsync(client, NewUserName());
        Assert.StartsWith("/notification?", response.Headers.Location.OriginalString);
        Assert.Contains("Đăng ký thành công!", await ReadAsync(client, response.Headers.Location.OriginalString));
    }

    [Theory]
    [InlineData("PhoneNumber=0900000001", "Số điện thoại đã được sử dụng.")]
    [InlineData("Email=dung@thuvien.vn", "Email đã được sử dụng.")]
    [InlineData("PhoneNumber=", "Số điện thoại không được để trống!")]
    [InlineData("GroupSelected=sai", "Có lỗi xảy ra: ")]
    [InlineData("gRecaptchaResponse=", "Xác thực reCAPTCHA không thành công!")]
    public async Task FailedRegistrationComesBackWithItsMessage(string field, string message)
    {
        var client = CreateClient();
        // This first registration claims the phone and email that the duplicate cases then reuse.
        await RegisterAsync(client, NewUserName(), "PhoneNumber=0900000001", "Email=dung@thuvien.vn");
        var response = await RegisterAsync(client, NewUserName(), field);
        Assert.Contains(message, await ReadAsync(client, response.Headers.Location.OriginalString));
    }

    [Fact]
    public async Task ChangePasswordPageSendsVisitorsToLogin()
    {
        var response = await CreateClient().GetAsync("/change-password");
        // AbsolutePath throws on a relative URI, so this expects an absolute Location; it drops
        // host and query.
        Assert.Equal("/login", response.Headers.Location.AbsolutePath);
    }

    [Fact]
    public async Task SignedInReaderChangesPassword()
    {
        var (client, userName) = await SignedInClientAsync();
        Assert.Contains("Mật khẩu mới", await ReadAsync(client, "/change-password"));
        var response = await ChangePasswordAsync(client, Password);
        Assert.Contains("Đổi mật khẩu thành công!", await ReadAsync(client, response.Headers.Location.OriginalString));
        // The old password must now fail and the new one succeed.
        Assert.Equal("/login", (await LoginAsync(client, userName, Password)).Headers.Location.OriginalString);
        Assert.Equal("/", (await LoginAsync(client, userName, NewPassword)).Headers.Location.OriginalString);
    }

    [Fact]
    public async Task WrongCurrentPasswordComesBackWithItsMessage()
    {
        var (client, _) = await SignedInClientAsync();
        var response = await ChangePasswordAsync(client, "sai!matkhau");
        Assert.Contains("Mật khẩu hiện tại không chính xác!", await ReadAsync(client, response.Headers.Location.OriginalString));
    }

    /// <summary>
    /// Registers and signs in a new user, leaving the auth cookie in the client.
    /// </summary>
    private async Task<(HttpClient, string)> SignedInClientAsync()
    {
        var client = CreateClient();
        var userName = NewUserName();
        await RegisterAsync(client, userName);
        await LoginAsync(client, userName, Password);
        return (client, userName);
    }

    private static Task<HttpResponseMessage> ChangePasswordAsync(HttpClient client, string password)
    {
        return PostAsync(client, "/LibraryAuthentication/ChangePassword", $"Password={password}", $"NewPassword={NewPassword}", $"PasswordConfirm={NewPassword}");
    }

    /// <summary>
    /// Redirects are not followed so tests can assert Location. Each client keeps its own cookies.
    /// </summary>
    private HttpClient CreateClient() => _factory.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// "u" plus 9 hex digits, such as u3f2a9c1b0, which also serve as phone number and email local
    /// part.
    /// </summary>
    private static string NewUserName() => "u" + Guid.NewGuid().ToString("N")[..9];

    private static Task<HttpResponseMessage> PostAsync(HttpClient client, string url, params string[] fields)
    {
        // Fields are reversed before DistinctBy keeps the first of each key, so the last value
        // given wins. For example, PhoneNumber=x followed by PhoneNumber=y posts y. Split stops at
        // the first '=', so values may contain '='.
        var form = fields.Reverse().Select(x => x.Split('=', 2)).DistinctBy(x => x[0]).ToDictionary(x => x[0], x => x[1]);
        return client.PostAsync(url, new FormUrlEncodedContent(form));
    }

    private static string Base64(string value) => Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value));

    /// <summary>
    /// Decodes HTML entities so assertions match plain text, quotes and accented letters.
    /// </summary>
    private static async Task<string> ReadAsync(HttpClient client, string url) => WebUtility.HtmlDecode(await client.GetStringAsync(url));

    private static Task<HttpResponseMessage> LoginAsync(HttpClient client, string userName, string password, params string[] fields)
    {
        // Defaults to a non-empty reCAPTCHA token and returnUrl=login; extra fields override them.
        return PostAsync(client, "/LibraryAuthentication/Login", new[] { $"Username={userName}", $"Password={password}", "returnUrl=login", "gRecaptchaResponse=token" }.Concat(fields).ToArray());
    }

    private static Task<HttpResponseMessage> RegisterAsync(HttpClient client, string userName, params string[] fields)
    {
        // The phone number defaults to the user name to keep each registration unique.
        // GroupSelected joins a fresh Guid, SV and a label with '|'.
        return PostAsync(client, "/LibraryAuthentication/Register", new[] { $"UserName={userName}", "Name=Bạn đọc", $"Email={userName}@thuvien.vn", $"PhoneNumber={userName}", $"Password={Password}", $"PasswordConfirm={Password}", $"GroupSelected={Guid.NewGuid()}|SV|Sinh viên", "gRecaptchaResponse=token" }.Concat(fields).ToArray());
    }
}
