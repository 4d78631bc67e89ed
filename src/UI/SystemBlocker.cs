/*
 * A UIControler subclass adding only an empty nested parameter type, no behavior.
 */
using UnityEngine;

namespace UI
{
    /// <summary>
    /// 屏蔽控制器用来屏蔽某些不必要的用户操作。屏蔽了UI，也屏蔽了输入
    /// </summary>
    public class SystemBlocker : UIControler
    {
        public class SystemBlockerParameter : UIControler.UIParameter
        {
        }
    }
}
