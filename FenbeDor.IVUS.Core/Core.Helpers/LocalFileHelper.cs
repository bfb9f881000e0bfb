namespace FenbeDor.IVUS.Core.Helpers
{
    /// <summary>
    /// 本地文本文件读写
    /// </summary>
    public static class LocalFileHelper
    {
        /// <summary>
        /// 读取文本；文件不存在时返回空字符串
        /// </summary>
        public static string ReadFile(string path)
        {
            // A missing file and an empty file both read as "".
            return File.Exists(path) ? File.ReadAllText(path) : "";
        }

        /// <summary>
        /// 保存文本（覆盖）
        /// </summary>
        public static void Save(string path, string content)
        {
            // Creates or overwrites the file, and the folder must already exist.
            File.WriteAllText(path, content);
        }
    }
}
