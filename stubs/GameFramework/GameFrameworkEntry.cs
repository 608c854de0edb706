// Replacement for GameFramework's module registry, reference pool, text utility and variables, written from their callers.
using System;
using System.Collections.Generic;

namespace GameFramework
{
    public abstract class GameFrameworkModule
    {
        internal virtual int Priority
        {
            get { return 0; }
        }

        internal virtual void Update(float elapseSeconds, float realElapseSeconds)
        {
        }

        internal virtual void Shutdown()
        {
        }
    }

    public static class GameFrameworkEntry
    {
        private static readonly List<GameFrameworkModule> s_Modules = new List<GameFrameworkModule>();

        /// <summary>
        /// A class type is accepted here and created directly; GameFramework's GetModule requires
        /// an interface type and throws otherwise.
        /// </summary>
        public static T GetModule<T>() where T : class
        {
            Type type = typeof(T);
            foreach (GameFrameworkModule module in s_Modules)
            {
                if (module is T found)
                {
                    return found;
                }
            }

            // An interface IXxxManager is served by the class XxxManager beside it.
            if (type.IsInterface)
            {
                type = type.Assembly.GetType(type.Namespace + "." + type.Name.Substring(1), true);
            }

            GameFrameworkModule created = (GameFrameworkModule)Activator.CreateInstance(type, true);
            int index = 0;
            while (index < s_Modules.Count && s_Modules[index].Priority >= created.Priority)
            {
                index++;
            }

            s_Modules.Insert(index, created);
            return (T)(object)created;
        }

        public static void Update(float elapseSeconds, float realElapseSeconds)
        {
            foreach (GameFrameworkModule module in s_Modules.ToArray())
            {
                module.Update(elapseSeconds, realElapseSeconds);
            }
        }

        public static void Shutdown()
        {
            // Modules stay reachable while they shut down, since leaving states calls back into them.
            for (int i = s_Modules.Count - 1; i >= 0; i--)
            {
                s_Modules[i].Shutdown();
            }

            // This leaves ReferencePool's pooled objects in place, unlike GameFramework's
            // Shutdown, which clears them as well.
            s_Modules.Clear();
        }
    }

    public interface IReference
    {
        void Clear();
    }

    public static class ReferencePool
    {
        private static readonly Dictionary<Type, Queue<IReference>> s_Pools = new Dictionary<Type, Queue<IReference>>();

        public static T Acquire<T>() where T : class, IReference, new()
        {
            lock (s_Pools)
            {
                if (s_Pools.TryGetValue(typeof(T), out Queue<IReference> pool) && pool.Count > 0)
                {
                    return (T)pool.Dequeue();
                }
            }

            return new T();
        }

        public static void Release(IReference reference)
        {
            reference.Clear();
            lock (s_Pools)
            {
                if (!s_Pools.TryGetValue(reference.GetType(), out Queue<IReference> pool))
                {
                    pool = new Queue<IReference>();
                    s_Pools.Add(reference.GetType(), pool);
                }

                pool.Enqueue(reference);
            }
        }
    }

    public static class Utility
    {
        public static class Text
        {
            public static string Format(string format, params object[] args)
            {
                return string.Format(format, args);
            }
        }
    }

    public abstract class Variable
    {
        public abstract object GetValue();
    }

    public abstract class Variable<T> : Variable
    {
        public T Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }
    }
}
