// Stand-in for the backend's sign-in service and database: accounts, the devices and their authorisations,
// SMS codes, uploaded files, meetings and the version/licence service, all kept in memory.
using System.Security.Cryptography;
using System.Text;

namespace FenbeDor.StubServer.Api;

public class ApiStore(ILogger<ApiStore> logger)
{
    public class Account
    {
        public long UserId { get; set; }
        public string Phone { get; set; }
        public string PasswordSign { get; set; }
        public string TimIdentifier { get; set; }
        public string NickName { get; set; }
        public string Avatar { get; set; }
        public int? UserType { get; set; }
        public long? DeptId { get; set; }
        public string Remark { get; set; }
    }

    public record Device(long DeviceId, string Name, string Code, string VerifyCode, long UserId, long? AuthedUserId);

    public class Meetup
    {
        public long Id { get; set; }
        public long RoomId { get; set; }
        public long UserId { get; set; }
        public Device Device { get; set; }
        public DateTime Start { get; set; }
        public DateTime? End { get; set; }
        public int TotalTime { get; set; }
    }

    /// <summary>Newest version the service holds; a code below MinVersionCode must update.</summary>
    public const int NewestVersionCode = 2, MinVersionCode = 1;
    public const string NewestVersionName = "1.0.2";

    public List<Account> Accounts { get; } =
    [
        new() { UserId = 1, Phone = "13800000000", PasswordSign = Sign("123456"), TimIdentifier = "doctor_1", NickName = "张医生", UserType = 1, DeptId = 1 },
        new() { UserId = 11, TimIdentifier = "device_101", NickName = "IVUS-1", UserType = 2 },
        new() { UserId = 12, TimIdentifier = "device_102", NickName = "IVUS-2", UserType = 2 },
        new() { UserId = 13, TimIdentifier = "device_103", NickName = "IVUS-3", UserType = 2 },
    ];

    public List<Device> Devices { get; } =
    [
        new(101, "IVUS-1", "100001", "1111", 11, 1),
        new(102, "IVUS-2", "100002", "2222", 12, 1),
        new(103, "IVUS-3", "100003", "3333", 13, null),
    ];

    public List<Meetup> Meetups { get; } = [];
    public Dictionary<string, long> Tokens { get; } = [];
    /// <summary>Last SMS code sent to each phone (the stand-in's SMS gateway also logs it).</summary>
    public Dictionary<string, string> SmsCodes { get; } = [];
    public Dictionary<string, (byte[] Data, string ContentType)> Files { get; } = [];

    public static string Sign(string password) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(password)));

    static object Ok(object data) => new { StatusCode = "000000", StatusMessage = "成功", Data = data };
    static object Fail(string message, string code = "100001") => new { StatusCode = code, StatusMessage = message };
    static readonly object Unauthorized = Fail("未登录或登录已过期", "100401");

    Account ByPhone(string phone) => Accounts.FirstOrDefault(a => a.Phone != null && a.Phone == phone);
    Account Me(string token) => token != null && Tokens.TryGetValue(token, out var id) ? Accounts.First(a => a.UserId == id) : null;
    static object Info(Account a) => new { a.UserId, a.TimIdentifier, a.NickName, Mobile = a.Phone, a.Avatar, a.UserType, a.DeptId, a.Remark };

    object DeviceJson(Device d)
    {
        var u = Accounts.First(a => a.UserId == d.UserId);
        return new { d.DeviceId, d.UserId, d.Name, d.Code, User = new { u.UserId, u.TimIdentifier, u.NickName } };
    }

    object NewToken(Account a)
    {
        var token = Guid.NewGuid().ToString("N");
        Tokens[token] = a.UserId;
        return Ok(token);
    }

    /// <summary>A code is good for one use.</summary>
    bool TakeSms(string phone, string code) => code != null && SmsCodes.TryGetValue(phone ?? "", out var sent) && sent == code && SmsCodes.Remove(phone);

    public object Login(string phone, string passwordSign)
    {
        var a = ByPhone(phone);
        if (a == null) return Fail("用户不存在");
        return string.Equals(a.PasswordSign, passwordSign, StringComparison.OrdinalIgnoreCase) ? NewToken(a) : Fail("密码错误");
    }

    public object LoginBySms(string phone, string smsCode) => TakeSms(phone, smsCode) ? NewToken(ByPhone(phone)) : Fail("验证码错误");

    public object SendSms(string phone)
    {
        if (ByPhone(phone) == null) return Fail("该手机号未注册");
        var code = Random.Shared.Next(100000, 1000000).ToString();
        SmsCodes[phone] = code;
        logger.LogInformation("SMS code for {Phone}: {Code}", phone, code);
        return Ok(true);
    }

    public object ForgetPassword(string phone, string smsCode, string passwordSign)
    {
        if (!TakeSms(phone, smsCode)) return Fail("验证码错误");
        ByPhone(phone).PasswordSign = passwordSign;
        return Ok(true);
    }

    public object Self(string token) => Me(token) is { } a ? Ok(Info(a)) : Unauthorized;

    public object UserSign(string token, string identifier, int sdkAppId)
    {
        var a = Me(token);
        if (a == null) return Unauthorized;
        if (a.TimIdentifier != identifier) return Fail("只能获取本人的签名");
        var expire = DateTimeOffset.UtcNow.AddDays(7).ToUnixTimeSeconds();
        return Ok(new { SdkAppId = sdkAppId, UserSign = Convert.ToBase64String(Encoding.UTF8.GetBytes($"{identifier}:{sdkAppId}:{expire}")) });
    }

    public object Upload(string token, string mode, string fileName, string contentType, byte[] data, string baseUrl)
    {
        if (Me(token) == null) return Unauthorized;
        var name = $"{mode?.ToLowerInvariant()}_{Guid.NewGuid():N}{Path.GetExtension(fileName)}";
        Files[name] = (data, contentType ?? "application/octet-stream");
        return Ok(new { Url = $"{baseUrl}/files/{name}" });
    }

    public object Modify(string token, ApiBody b)
    {
        var a = Me(token);
        if (a == null) return Unauthorized;
        if (b.UserId != a.UserId) return Fail("只能修改本人信息");
        (a.NickName, a.UserType, a.DeptId, a.Remark, a.Avatar) = (b.NickName, b.UserType, b.DeptId, b.Remark, b.Avatar);
        return Ok(Info(a));
    }

    public object DeviceInfo(string token, long deviceId)
    {
        if (Me(token) == null) return Unauthorized;
        return Devices.FirstOrDefault(d => d.DeviceId == deviceId) is { } d ? Ok(DeviceJson(d)) : Fail("设备不存在");
    }

    public object AuthedDevices(string token, long userId) =>
        Me(token) == null ? Unauthorized : Ok(new { Devices = Devices.Where(d => d.AuthedUserId == userId).Select(DeviceJson) });

    public object CheckCode(string token, string code)
    {
        if (Me(token) == null) return Unauthorized;
        return Devices.Any(d => d.Code == code) ? Ok(true) : Fail("设备码不存在");
    }

    public object CheckAuthed(string token, string code)
    {
        var a = Me(token);
        if (a == null) return Unauthorized;
        var d = Devices.FirstOrDefault(d => d.Code == code);
        if (d == null) return Fail("设备码不存在");
        return d.AuthedUserId == a.UserId ? Ok(true) : Fail("您没有该设备的授权");
    }

    public object CheckPwd(string token, string code, string verifyCode)
    {
        if (Me(token) == null) return Unauthorized;
        var d = Devices.FirstOrDefault(d => d.Code == code);
        if (d == null) return Fail("设备码不存在");
        return d.VerifyCode == verifyCode ? Ok(new { d.DeviceId }) : Fail("验证码错误");
    }

    public object CreateRoom(string token, long deviceUserId, long roomId, long deviceId)
    {
        var a = Me(token);
        if (a == null) return Unauthorized;
        var d = Devices.FirstOrDefault(d => d.DeviceId == deviceId && d.UserId == deviceUserId);
        if (d == null) return Fail("设备不存在");
        var m = new Meetup { Id = Meetups.Count + 1, RoomId = roomId, UserId = a.UserId, Device = d, Start = DateTime.Now };
        Meetups.Add(m);
        return Ok(new { MeetupId = m.Id });
    }

    public object JoinRoom(string token, long roomId)
    {
        if (Me(token) == null) return Unauthorized;
        return Meetups.FirstOrDefault(m => m.RoomId == roomId && m.End == null) is { } m ? Ok(new { MeetupId = m.Id }) : Fail("房间不存在或已结束");
    }

    /// <summary>Closes a meeting; totalTime null takes the time since it started.</summary>
    public object CloseMeet(string token, long meetupId, int? totalTime)
    {
        if (Me(token) == null) return Unauthorized;
        var m = Meetups.FirstOrDefault(m => m.Id == meetupId && m.End == null);
        if (m == null) return Fail("会议不存在或已结束");
        m.End = DateTime.Now;
        m.TotalTime = totalTime ?? (int)(m.End.Value - m.Start).TotalSeconds;
        return Ok(true);
    }

    public object Records(string token, int skip, int max)
    {
        var a = Me(token);
        if (a == null) return Unauthorized;
        var items = Meetups.Where(m => m.UserId == a.UserId && m.End != null).OrderByDescending(m => m.End).Skip(skip).Take(max)
            .Select(m => new { MeetupId = m.Id, m.RoomId, m.Device.DeviceId, DeviceName = m.Device.Name, DeviceCode = m.Device.Code, StartTime = m.Start, EndTime = m.End, m.TotalTime });
        return Ok(new { Items = items });
    }

    /// <summary>Status: 0 latest, 1 must update, 2 may update.</summary>
    public object CheckVersion(int code) => Ok(new
    {
        Status = code >= NewestVersionCode ? 0 : code < MinVersionCode ? 1 : 2,
        Name = NewestVersionName,
        Content = "修复已知问题"
    });

    /// <summary>The licence check always refuses.</summary>
    public object AppAuth() => Ok(new { AppAuth = false, LogoAuth = false });
}
