/*
 * Central file locations, plus the section and key names used in setting.ini. Per-user data lives
 * under a fenbedor folder in the roaming application data directory, while setting.ini and ffmpeg
 * sit beside the executable. SetPath creates the two writable folders and must run before anything
 * writes there.
 */
using System;
using FenbeDor.IVUS.Core.Helpers;

namespace FenbeDor.IVUS.Client.Common
{
    public class ConfigPath
    {
        public static string BasePublicPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\fenbedor";
        public static string HistoryFilePath =BasePublicPath + "\\HistoryLogins.dll";
        public static string INIPath = AppDomain.CurrentDomain.BaseDirectory + "setting.ini";
        public static string INI_Section = "App";
        public static string INI_Audio_Speak = "AudioSpeak";
        public static string INI_Audio_Mic = "AudioMic";
        /// <summary>
        /// Built from the current working directory, not the executable directory, so it points
        /// elsewhere if the process starts from another folder.
        /// </summary>
        public static string ThumbtackImagePath = Environment.CurrentDirectory + "\\images";
        public static string FFmpegPath = AppDomain.CurrentDomain.BaseDirectory + "/ffmpeg";


        public static string INI_Control_Section = "Control";
        public static string INI_Control_RateX = "ControlRateX";
        public static string INI_Control_RateY = "ControlRateY";
        public static string INI_Control_Wheel = "ControlWheel";
        public static string INI_Control_TimeInterval = "ControlTimeInterval";
        public static void SetPath()
        {
            if (!System.IO.Directory.Exists(BasePublicPath))
            {
                System.IO.Directory.CreateDirectory(BasePublicPath);
                // Access rules are applied only when a folder is newly created; a folder that
                // already exists keeps its permissions.
                FileAccessHelper.AddSecurityControllFolder(BasePublicPath);
            }
            if (!System.IO.Directory.Exists(ThumbtackImagePath))
            {
                System.IO.Directory.CreateDirectory(ThumbtackImagePath);
                FileAccessHelper.AddSecurityControllFolder(ThumbtackImagePath);
            }
        }
    }
}
