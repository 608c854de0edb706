/*
 * Generic base for manager components that should exist once. Instance finds an existing T in the
 * scene, or creates a GameObject named after T under a shared "SingleMono" root, and then calls
 * Initialize. Subclasses such as the room and user data managers override Dispose for their own
 * teardown.
 */
using System;
using GameFramework.Event;
using Main;
using UnityEngine;

namespace Hall.Hotfix
{
    /// <summary>
    /// 泛型单例基类
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [DisallowMultipleComponent]
    public abstract class SingleMono<T> : MonoBehaviour where T : SingleMono<T>
    {

        private static T _instance;
        
        private static  GameObject m_root;
        /// <summary>
        ///  Root节点
        /// </summary>
        protected static GameObject root
        {
            get
            {
                // The root is built on first use and parented under "Game Framework/Builtin/Object
                // Pool". That object must already exist, because Find returns null otherwise.
                if (m_root == null)
                {
                    m_root = GameObject.Find("Game Framework/Builtin/Object Pool/SingleMono")??new GameObject("SingleMono");
                    m_root.transform.SetParent(GameObject.Find("Game Framework/Builtin/Object Pool").transform);
                }
                return  m_root;
            }
        }
        

        /// <summary>
        /// 单例实例
        /// </summary>
        public static T Instance
        {
            get
            {
                // 判断_instance对象是否已经存在
                if (_instance == null)
                {
                    // 用反射获取泛型T的类型，其实这个T就是继承这个SingleMono<T>
                    Type type = typeof(T);
                    // 动态的获取SingleMono<T>的子类对象
                    _instance = FindObjectOfType(type) as T;
                    // 判断 _instance实例对象子类对象转换是否成功，如果为Null，直接创建一个新的对象
                    if (_instance == null)
                    {
                        GameObject obj = new GameObject(type.Name);
                        _instance = obj.AddComponent<T>();
                        obj.transform.SetParent(root.transform);
                    }

                   // Initialize runs each time the cached instance turns out to be null. Unity's
                   // equality treats a destroyed component as null, so after destruction the next
                   // access looks up or creates an instance and initializes it again.
                   _instance.Initialize();
                }
                return _instance;
            }
        }

       

        private void Awake()
        {
            // 如果_instance不为空，说明这是第二次创建SingleMono对象
            if (_instance != null && _instance != this)
            {
                // Only the extra component is destroyed; its GameObject stays.
                Destroy(this);
            }
        }

        /// <summary>
        /// 激活管理器时调用初使化函数,此函数可以多次调用
        /// </summary>
        protected virtual void Initialize()
        {
            
        }

        /// <summary>
        /// 关闭管理器时调用
        /// </summary>
        public virtual void Dispose()
        {
            
        }
    }
}
