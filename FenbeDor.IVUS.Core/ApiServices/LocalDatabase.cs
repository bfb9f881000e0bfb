using LiteDB;
using Microsoft.Extensions.Configuration;

namespace FenbeDor.IVUS.ApiServices
{
    /// <summary>
    /// 本地存储（LiteDB，单例），文件放在配置的数据目录，默认为客户端的数据目录
    /// </summary>
    public class LocalDatabase : IDisposable
    {
        /// <summary>数据目录的配置项</summary>
        public const string DataFolderKey = "ApiOptions:DataFolder";

        public LiteDatabase Database { get; }

        public LocalDatabase(IConfiguration configuration)
        {
            // Only a missing setting falls back; an empty value is used as given.
            var folder = configuration[DataFolderKey]
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "fenbedor");
            Directory.CreateDirectory(folder);
            // The file stays open until Dispose, which the container calls for this singleton.
            Database = new LiteDatabase(Path.Combine(folder, "local.db"));
        }

        public void Dispose() => Database.Dispose();
    }
}
