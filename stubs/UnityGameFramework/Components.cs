// Replacement for UnityGameFramework's base, event, FSM, object pool and setting components, written from their callers.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.ObjectPool;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class BaseComponent : MonoBehaviour
    {
        public bool EditorResourceMode { get; set; } = true;

        private void Update()
        {
            // Scaled delta time goes in both arguments; UnityGameFramework passes the unscaled
            // delta time as the second.
            GameFrameworkEntry.Update(Time.deltaTime, Time.deltaTime);
        }

        private void OnDestroy()
        {
            GameFrameworkEntry.Shutdown();
        }
    }

    public sealed class EventComponent : MonoBehaviour
    {
        public bool Check(int id, EventHandler<GameEventArgs> handler)
        {
            return GameFrameworkEntry.GetModule<EventManager>().Check(id, handler);
        }

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            GameFrameworkEntry.GetModule<EventManager>().Subscribe(id, handler);
        }

        public void Unsubscribe(int id, EventHandler<GameEventArgs> handler)
        {
            GameFrameworkEntry.GetModule<EventManager>().Unsubscribe(id, handler);
        }

        // Queued: the handlers run on the next frame, then the args go back to the reference pool.
        public void Fire(object sender, GameEventArgs e)
        {
            GameFrameworkEntry.GetModule<EventManager>().Fire(sender, e);
        }
    }

    public sealed class FsmComponent : MonoBehaviour
    {
        public bool DestroyFsm<T>() where T : class
        {
            return GameFrameworkEntry.GetModule<IFsmManager>().DestroyFsm<T>();
        }
    }

    public sealed class ObjectPoolComponent : MonoBehaviour
    {
        private readonly Dictionary<Type, object> m_ObjectPools = new Dictionary<Type, object>();

        public ObjectPool<T> GetObjectPool<T>() where T : ObjectBase
        {
            // A missing pool is created on first request; UnityGameFramework returns null until a
            // pool has been created.
            if (!m_ObjectPools.TryGetValue(typeof(T), out object pool))
            {
                pool = new ObjectPool<T>();
                m_ObjectPools.Add(typeof(T), pool);
            }

            return (ObjectPool<T>)pool;
        }
    }

    public sealed class SettingComponent : MonoBehaviour
    {
        public int GetInt(string settingName, int defaultValue)
        {
            return PlayerPrefs.GetInt(settingName, defaultValue);
        }
    }
}
