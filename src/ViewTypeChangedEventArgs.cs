/*
 * Event data naming the view that was switched to; View is fixed by the constructor.
 */
using System;

namespace WpfPdfReader
{
    /// <summary>
    /// 视图切换事件参数
    /// </summary>
    public class ViewTypeChangedEventArgs : EventArgs
    {
        public ViewType View { get; private set; }

        public ViewTypeChangedEventArgs(ViewType view)
        {
            this.View = view;
        }
    }
}
