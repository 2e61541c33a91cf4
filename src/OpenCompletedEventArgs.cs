/*
 * Event data that carries the name of the file whose opening finished; FileName can be set only
 * through the constructor.
 */
using System;

namespace WpfPdfReader
{
    /// <summary>
    /// 文件打开完成事件参数
    /// </summary>
    public class OpenCompletedEventArgs : EventArgs
    {
        public string FileName { get; private set; }

        public OpenCompletedEventArgs(string fileName)
        {
            this.FileName = fileName;
        }
    }
}
