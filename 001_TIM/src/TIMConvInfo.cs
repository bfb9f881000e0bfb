using Newtonsoft.Json;

namespace TIM
{
    //会话事件
    public enum TIMConvEvent
    {
        //会话新增,例如收到一条新消息,产生一个新的会话是事件触发
        [System.ComponentModel.Description("会话新增,例如收到一条新消息,产生一个新的会话是事件触发")]
        kTIMConvEvent_Add = 0,
        //会话删除,例如自己删除某会话时会触发
        [System.ComponentModel.Description("会话删除,例如自己删除某会话时会触发")]
        kTIMConvEvent_Del = 1,
        //会话更新,会话内消息的未读计数变化和收到新消息时触发
        [System.ComponentModel.Description("会话更新,会话内消息的未读计数变化和收到新消息时触发")]
        kTIMConvEvent_Update = 2,
    }

    //下载类型
    public enum TIMDownloadType
    {
        // 视频封面
        [System.ComponentModel.Description("视频缩略图")]
        kTIMDownload_VideoThumb = 0,
        /// <summary>
        /// The numbering follows the download type values used by the messaging SDK.
        /// </summary>
        [System.ComponentModel.Description("文件")]
        kTIMDownload_File = 1,
        [System.ComponentModel.Description("视频")]
        kTIMDownload_Video = 2,
        [System.ComponentModel.Description("声音")]
        kTIMDownload_Sound = 3,
    }

    public enum TIMConvType
    {
        //无效会话
        [System.ComponentModel.Description("无效会话")]
        kTIMConv_Invalid = 0,
        //个人会话
        [System.ComponentModel.Description("个人会话")]
        kTIMConv_C2C = 1,
        //群组会话
        [System.ComponentModel.Description("群组会话")]
        kTIMConv_Group = 2,
        //系统会话
        [System.ComponentModel.Description("系统会话")]
        kTIMConv_System = 3,
    }
}
