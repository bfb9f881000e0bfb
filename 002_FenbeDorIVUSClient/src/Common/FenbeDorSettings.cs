/*
 * Persists the login account, password and remember-password flag for the current Windows user.
 * Config lazily loads the one shared instance: it reads the file, Base64-decodes it to JSON and
 * deserializes it, or creates and saves a default when the file is absent or deserializes to null.
 * Save always writes Config, not the instance it is called on. The password is further encrypted
 * with DPAPI for the current user.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace FenbeDor.IVUS.Client.Common
{
    public class FenbeDorSettings
    {
        /// <summary>
        /// Must match BasePublicPath plus "\\fenbedor"; Save does not create the folder, so SetPath
        /// has to run first.
        /// </summary>
        private static string _path = (Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\fenbedor\\Setting.dll");
        private static FenbeDorSettings? _config;

        public string Account { get; set;}

        [JsonIgnore]
        public string Password { get; set; }

        /// <summary>
        /// Json.NET serializes this private property under the name Password, so the file keeps
        /// that key but holds ciphertext. The public Password itself is ignored by the serializer.
        /// </summary>
        [JsonProperty(nameof(Password))]
        private string ProtectedPassword
        {
            get => ProtectValue(Password);
            set => Password = UnprotectValue(value);
        }

        private static string ProtectValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            var data = ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        private static string UnprotectValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                var data = ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser);
                return Encoding.UTF8.GetString(data);
            }
            catch (FormatException)
            {
                // Values that are not Base64, or cannot be decrypted for this user, come back
                // unchanged. A file holding a plain-text password therefore still loads, and that
                // password is encrypted on the next Save.
                return value;
            }
            catch (CryptographicException)
            {
                return value;
            }
        }

        public bool IsSavePwd { get; set; }

        public static FenbeDorSettings Config
        {
            get
            {
                if (_config == null)
                {
                    if (!File.Exists(_path))
                    {
                        FenbeDorSettings config = new FenbeDorSettings();
                        // _config is set before Save because Save reads Config. Without this, Save
                        // would re-enter the getter, find no file and recurse.
                        _config = config;
                        config.Save();
                        return config;
                    }

                    var json=File.ReadAllText(_path);
                    // Encoding.Default is used here and in Save alike, so the file reads back
                    // correctly only under the same encoding.
                    json = System.Text.Encoding.Default.GetString(Convert.FromBase64String(json));
                    var result = JsonConvert.DeserializeObject<FenbeDorSettings>(json);
                    if (result== null)
                    {
                        result = new FenbeDorSettings();
                        // Assigned before Save, as above, so Save writes the new object.
                        _config = result;
                        result.Save();
                    }
                    _config = result;
                    return result;

                }
                return _config;
            }
        }

        public bool Save()
        {
            var json = JsonConvert.SerializeObject(Config);
            json = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(json));
            byte[] byteData = System.Text.Encoding.Default.GetBytes(json);
            try
            {
                string path= Path.GetDirectoryName(_path);

                //存在则创建文件
                using FileStream fs = File.Create(_path);
                //写入数据
                fs.Write(byteData, 0, byteData.Length);

                //关闭流
                fs.Close();
                // Any failure, such as a missing folder, returns false instead of throwing.
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
    }
}
