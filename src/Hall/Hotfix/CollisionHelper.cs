/*
 * Forwards Unity 2D collision messages to handlers set from outside. When another collider starts
 * or keeps touching this object, that collider's GameObject goes to the enter or stay handler, and
 * with no handler set the message is ignored.
 */
using UnityEngine;
using System;

namespace Hall.Hotfix
{
    /// <summary>
    /// 碰撞测试
    /// </summary>
    public class CollisionHelper : MonoBehaviour
    {
        /// <summary>
        /// 碰撞事件委托
        /// </summary>
        private Action<GameObject> m_OnTriggerEnter;
        private Action<GameObject> m_OnTriggerStay;

        /// <summary>
        /// 添加碰撞处理事件
        /// </summary>
        /// <param name="actionEnter"></param>
        /// <param name="actionStay"></param>
        public void InertAction(Action<GameObject> actionEnter = null, Action<GameObject> actionStay = null)
        {
            m_OnTriggerEnter = actionEnter;
            m_OnTriggerStay = actionStay;
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            if (collision != null)
            {
                m_OnTriggerEnter?.Invoke(collision.gameObject);
            }
        }

        private void OnCollisionStay2D(Collision2D collision)
        {
            if (collision != null)
            {
                m_OnTriggerStay?.Invoke(collision.gameObject);
            }
        }
    }
}
