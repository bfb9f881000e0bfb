using System.Security.AccessControl;
using System.Security.Principal;

namespace FenbeDor.IVUS.Core.Helpers
{
    /// <summary>
    /// 文件夹访问权限
    /// </summary>
    public static class FileAccessHelper
    {
        /// <summary>
        /// 给本机用户（Users 组）该文件夹的完全控制权限；非 Windows 上设为所有人可读写执行
        /// </summary>
        public static void AddSecurityControllFolder(string folderPath)
        {
            // On non-Windows this sets the mode of the folder itself only, and the contents
            // already inside are not changed.
            if (!OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(folderPath, (UnixFileMode)0x1FF); // 0777
                return;
            }
            var dir = new DirectoryInfo(folderPath);
            var acl = dir.GetAccessControl();
            // ContainerInherit with ObjectInherit makes new subfolders and files inherit the rule.
            // AddAccessRule adds to the existing rules rather than replacing them.
            acl.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                FileSystemRights.FullControl, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None, AccessControlType.Allow));
            // Nothing on the folder changes until the modified ACL is written back here.
            dir.SetAccessControl(acl);
        }
    }
}
