/*
 * Holds one dialog object and destroys it on request; the field is then cleared, so later calls do
 * nothing.
 */
using UnityEngine;

namespace Main
{
    /// <summary>
    /// 内置数据：启动场景交给它的对话框，热更启动后销毁。
    /// </summary>
    public class BuiltinDataComponent : MonoBehaviour
    {
        [SerializeField]
        public GameObject Dialog;

        public void DestroyDialog()
        {
            if (Dialog != null)
            {
                Destroy(Dialog);
                Dialog = null;
            }
        }
    }
}
