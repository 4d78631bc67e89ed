using System.Collections.Generic;

namespace UI
{
    /// <summary>
    /// The toast arguments as callers in namespace UI name them; they are the ToastArgs that
    /// StandardToast reads.
    /// </summary>
    public class ToastArgs : global::ToastArgs
    {
        public ToastArgs(ToastData data, Dictionary<string, string> para) : base(data, para)
        {
        }
    }
}
