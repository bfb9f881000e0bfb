using System.IO;
using System.Text;

namespace FenbeDor.IVUS.Client.Common
{
    /// <summary>
    /// INI 文件读写
    /// </summary>
    public static class INIHelper
    {
        /// <summary>
        /// 读取键值，文件、节或键不存在时返回空字符串
        /// </summary>
        public static string Read(string section, string key, string iniFilePath)
        {
            if (!File.Exists(iniFilePath))
                return string.Empty;

            var inSection = false;
            // Lines before the first header belong to no section and never match.
            foreach (var raw in File.ReadAllLines(iniFilePath, Encoding.UTF8))
            {
                var line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Section names compare trimmed and case-insensitively, so "[ Main ]" matches
                    // "main".
                    inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase);
                    continue;
                }
                var index = line.IndexOf('=');
                // index > 0 skips lines that start with '='; the first matching key wins and its
                // value is trimmed.
                if (inSection && index > 0 && string.Equals(line.Substring(0, index).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(index + 1).Trim();
            }
            return string.Empty;
        }

        /// <summary>
        /// 写入键值，没有的节和键会被添加
        /// </summary>
        public static void Write(string section, string key, string value, string iniFilePath)
        {
            var lines = File.Exists(iniFilePath) ? File.ReadAllLines(iniFilePath, Encoding.UTF8).ToList() : new List<string>();
            // Here the header must be exactly [section] once trimmed, so inner spaces lead to a
            // new section being added.
            var sectionIndex = lines.FindIndex(l => string.Equals(l.Trim(), $"[{section}]", StringComparison.OrdinalIgnoreCase));
            if (sectionIndex < 0)
            {
                lines.Add($"[{section}]");
                lines.Add($"{key}={value}");
            }
            else
            {
                // The section ends at the next line starting with '['. Example: [A], x=1, [B]
                // gives end 2 and searches only index 1.
                var end = lines.FindIndex(sectionIndex + 1, l => l.Trim().StartsWith("["));
                if (end < 0) end = lines.Count;
                var keyIndex = lines.FindIndex(sectionIndex + 1, end - sectionIndex - 1,
                    l => l.Contains('=') && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
                // A new key goes just before the next header, keeping it inside this section.
                if (keyIndex < 0)
                    lines.Insert(end, $"{key}={value}");
                else
                    lines[keyIndex] = $"{key}={value}";
            }
            // The folder is created first because the file may be new; the whole file is rewritten
            // as UTF-8.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(iniFilePath)));
            File.WriteAllLines(iniFilePath, lines, Encoding.UTF8);
        }
    }
}
