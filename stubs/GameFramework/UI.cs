// Replacement for GameFramework's UI types and object pool, written from their callers.
using System;
using System.Collections.Generic;
using GameFramework.ObjectPool;

namespace GameFramework.UI
{
    public interface IUIForm
    {
    }

    public interface IUIGroup
    {
        string Name { get; }

        IUIForm GetUIForm(string uiFormAssetName);
    }

    public static class UIManager
    {
        // A form instance kept in the object pool; releasing it hands the instance to the engine side.
        public sealed class UIFormInstanceObject : ObjectBase
        {
            private readonly Action<object> m_Release;

            public UIFormInstanceObject(string name, object target, Action<object> release)
                : base(name, target)
            {
                m_Release = release;
            }

            protected internal override void Release()
            {
                m_Release(Target);
            }
        }
    }
}

namespace GameFramework.ObjectPool
{
    public abstract class ObjectBase
    {
        protected ObjectBase(string name, object target)
        {
            Name = name;
            Target = target;
        }

        internal string Name { get; }

        public object Target { get; }

        internal bool InUse { get; set; }

        protected internal abstract void Release();
    }

    public sealed class ObjectPool<T> where T : ObjectBase
    {
        private readonly List<T> m_Objects = new List<T>();

        public void Register(T obj, bool spawned)
        {
            obj.InUse = spawned;
            m_Objects.Add(obj);
        }

        public T Spawn(string name)
        {
            T obj = m_Objects.Find(o => !o.InUse && o.Name == name);
            if (obj != null)
            {
                obj.InUse = true;
            }

            return obj;
        }

        public void Unspawn(object target)
        {
            T obj = m_Objects.Find(o => o.Target == target);
            // A target not in the pool is silently ignored here, whereas GameFramework's object
            // pool throws for it.
            if (obj != null)
            {
                obj.InUse = false;
            }
        }

        public bool ReleaseObject(object target)
        {
            T obj = m_Objects.Find(o => o.Target == target);
            // Only a missing or in-use object blocks release here; GameFramework also refuses
            // locked objects and ones whose custom release flag is false.
            if (obj == null || obj.InUse)
            {
                return false;
            }

            m_Objects.Remove(obj);
            obj.Release();
            return true;
        }
    }
}
