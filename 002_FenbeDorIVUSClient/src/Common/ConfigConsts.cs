/*
 * Shared static settings: the running product revision and the response code that marks a
 * successful request.
 */
using FenbeDor.IVUS.Core;

namespace FenbeDor.IVUS.Client.Common
{
    public class ConfigConsts
    {
        public static RevisionEnum Revision;

        /// <summary>
        /// 请求成功的Code值
        /// </summary>
        public const string RequestSuccessCode = "000000";
    }
}
