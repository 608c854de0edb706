/*
 * Base for UI forms. When a form is created, every child Text, inactive ones included, takes the
 * font given to SetMainFont. AddMsgEvent runs on each open and RemoveMsgEvent on each close;
 * subclasses override them so their message subscriptions last only while the form is open.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace Main
{
    /// <summary>
    /// 界面基类：打开时注册消息，关闭时注销。
    /// </summary>
    public class UGuiForm : UIFormLogic
    {
        private static Font s_MainFont;

        /// <summary>
        /// 是否播放打开动画
        /// </summary>
        protected bool m_IsAni = true;

        /// <summary>
        /// The font every form's Texts take when the form is first created.
        /// </summary>
        public static void SetMainFont(Font mainFont)
        {
            s_MainFont = mainFont;
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // With no font set, the texts keep the fonts they already have.
            if (s_MainFont == null)
            {
                return;
            }
            foreach (Text text in GetComponentsInChildren<Text>(true))
            {
                text.font = s_MainFont;
            }
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            AddMsgEvent();
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            // Handlers are removed before base.OnClose, the reverse of opening, where AddMsgEvent
            // follows base.OnOpen.
            RemoveMsgEvent();
            base.OnClose(isShutdown, userData);
        }

        protected virtual void AddMsgEvent()
        {
        }

        protected virtual void RemoveMsgEvent()
        {
        }
    }
}
