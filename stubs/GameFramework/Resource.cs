// Replacement for GameFramework's resource types, written from their callers.
using System;

namespace GameFramework.Resource
{
    public enum ResourceMode
    {
        Package,
        Updatable
    }

    public enum LoadResourceStatus
    {
        NotExist
    }

    public interface IResourceGroup
    {
        string Name { get; }

        bool Ready { get; }

        int TotalCount { get; }

        int ReadyCount { get; }

        long TotalCompressedLength { get; }

        long ReadyCompressedLength { get; }
    }

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(Action<string, object, float, object> loadAssetSuccessCallback)
            : this(loadAssetSuccessCallback, null)
        {
        }

        public LoadAssetCallbacks(Action<string, object, float, object> loadAssetSuccessCallback, Action<string, LoadResourceStatus, string, object> loadAssetFailureCallback)
        {
            // A null success callback is stored as is here, whereas GameFramework's
            // LoadAssetCallbacks throws a GameFrameworkException for it.
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
        }

        public Action<string, object, float, object> LoadAssetSuccessCallback { get; }

        public Action<string, LoadResourceStatus, string, object> LoadAssetFailureCallback { get; }
    }
}
