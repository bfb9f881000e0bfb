using System;

namespace TIM
{
    //录音完成回调
    public interface ISoundRecordCallback
    {
        //音频文件路径 （音频文件的编码格式：amr      采样率：16K     语音长度：1-60s）
        //音频文件大小 （单位为 Byte，不能超过 20 MB）
        //音频文件时长（单位为秒，不能超过 60s）
        void OnStopRecordingCallabck(String fileName, long size, Int32 fileTime);
    }
}
