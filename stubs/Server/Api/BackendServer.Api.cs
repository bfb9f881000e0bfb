// Stand-in for the backend's REST API: the routes FenbeDor.IVUS.ApiServices calls, answered by ApiStore.
using FenbeDor.StubServer.Api;

namespace FenbeDor.StubServer;

/// <summary>Body of the POST routes (each route reads the members it needs).</summary>
public record ApiBody(string Phone, string Password, string SmsCode, long? UserId, string NickName, int? UserType, long? DeptId,
    string Remark, string Avatar, string Code, string VerifyCode, long DeviceUserId, long RoomId, long DeviceId, long MeetupId, int TotalTime);

public static partial class BackendServer
{
    static partial void AddApi(IServiceCollection services) => services.AddSingleton<ApiStore>();

    static string Token(HttpRequest r) => r.Headers.Authorization.ToString() is var h && h.StartsWith("Bearer ") ? h[7..] : null;

    static partial void MapApi(WebApplication app)
    {
        var s = app.Services.GetRequiredService<ApiStore>();
        var gate = new SemaphoreSlim(1);
        // 一次处理一个请求，内存数据无需另加锁
        var api = app.MapGroup("/api").AddEndpointFilter(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try { return await next(ctx); } finally { gate.Release(); }
        });
        api.MapPost("/user/login", (ApiBody b) => s.Login(b.Phone, b.Password));
        api.MapPost("/user/login-sms", (ApiBody b) => s.LoginBySms(b.Phone, b.SmsCode));
        api.MapPost("/user/sms", (ApiBody b) => s.SendSms(b.Phone));
        api.MapPost("/user/forget-password", (ApiBody b) => s.ForgetPassword(b.Phone, b.SmsCode, b.Password));
        api.MapGet("/user/self", (HttpRequest r) => s.Self(Token(r)));
        api.MapGet("/user/sign", (HttpRequest r, string identifier, int sdkAppId) => s.UserSign(Token(r), identifier, sdkAppId));
        api.MapPost("/user/modify", (HttpRequest r, ApiBody b) => s.Modify(Token(r), b));
        api.MapPost("/file/upload", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            var file = form.Files["file"];
            using var data = new MemoryStream();
            await file.CopyToAsync(data);
            return s.Upload(Token(r), form["mode"], file.FileName, file.ContentType, data.ToArray(), $"{r.Scheme}://{r.Host}");
        });
        app.MapGet("/files/{name}", (string name) =>
            s.Files.TryGetValue(name, out var f) ? Results.File(f.Data, f.ContentType) : Results.NotFound());
        api.MapGet("/device/{id:long}", (HttpRequest r, long id) => s.DeviceInfo(Token(r), id));
        api.MapGet("/device/authed", (HttpRequest r, long userId) => s.AuthedDevices(Token(r), userId));
        api.MapGet("/device/check-code", (HttpRequest r, string code) => s.CheckCode(Token(r), code));
        api.MapGet("/device/check-authed", (HttpRequest r, string code) => s.CheckAuthed(Token(r), code));
        api.MapPost("/device/check-pwd", (HttpRequest r, ApiBody b) => s.CheckPwd(Token(r), b.Code, b.VerifyCode));
        api.MapPost("/conduit/create", (HttpRequest r, ApiBody b) => s.CreateRoom(Token(r), b.DeviceUserId, b.RoomId, b.DeviceId));
        api.MapPost("/conduit/join", (HttpRequest r, ApiBody b) => s.JoinRoom(Token(r), b.RoomId));
        api.MapPost("/conduit/destroy", (HttpRequest r, ApiBody b) => s.CloseMeet(Token(r), b.MeetupId, null));
        api.MapPost("/conduit/close-error", (HttpRequest r, ApiBody b) => s.CloseMeet(Token(r), b.MeetupId, b.TotalTime));
        api.MapGet("/conduit/records", (HttpRequest r, int skip, int max) => s.Records(Token(r), skip, max));
        api.MapGet("/version/check", (int code) => s.CheckVersion(code));
        api.MapPost("/version/app-auth", () => s.AppAuth());
    }
}
