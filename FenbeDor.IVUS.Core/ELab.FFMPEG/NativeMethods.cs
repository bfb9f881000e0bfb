namespace ELab.FFMPEG
{
    public static class NativeMethods
    {
        /// <summary>
        /// 从 source 复制 length 字节到 destination（可重叠）
        /// </summary>
        public static unsafe void RtlMoveMemory(IntPtr destination, IntPtr source, uint length)
        {
            Buffer.MemoryCopy((void*)source, (void*)destination, length, length);
        }
    }
}
