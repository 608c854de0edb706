// Replacement for UnityGameFramework's Log and its VarString and VarObject variables, written from their callers.
using GameFramework;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public static class Log
    {
        public static void Warning(string format, params object[] args)
        {
            Debug.LogWarning(Text(format, args));
        }

        public static void Error(string format, params object[] args)
        {
            Debug.LogError(Text(format, args));
        }

        // A message without args is written as it is, braces included.
        private static string Text(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : Utility.Text.Format(format, args);
        }
    }

    public sealed class VarString : Variable<string>
    {
    }

    public sealed class VarObject : Variable<object>
    {
    }
}
