// Replacement for UnityGameFramework's event args, written from the properties their handlers read.
using GameFramework.Event;

namespace UnityGameFramework.Runtime
{
    public sealed class OpenUIFormSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// Only the form is carried; UnityGameFramework's event also gives the open duration and
        /// the caller's user data.
        /// </summary>
        public UIForm UIForm { get; internal set; }

        public override void Clear()
        {
            UIForm = null;
        }
    }

    public sealed class CloseUIFormCompleteEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(CloseUIFormCompleteEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// UnityGameFramework's close event gives the form's serial id, asset name, group and user
        /// data rather than the form itself.
        /// </summary>
        public UIForm UIForm { get; internal set; }

        public override void Clear()
        {
            UIForm = null;
        }
    }

    // Base of the read-data events: the asset read, the error for failures and the caller's user data.
    public abstract class ReadDataEventArgs : GameEventArgs
    {
        internal string AssetName { get; set; }

        internal string Error { get; set; }

        public object UserData { get; internal set; }

        public override void Clear()
        {
            AssetName = null;
            Error = null;
            UserData = null;
        }
    }

    public sealed class LoadConfigSuccessEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string ConfigAssetName
        {
            get { return AssetName; }
        }
    }

    public sealed class LoadConfigFailureEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigFailureEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string ConfigAssetName
        {
            get { return AssetName; }
        }

        public string ErrorMessage
        {
            get { return Error; }
        }
    }

    public sealed class LoadDataTableSuccessEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string DataTableAssetName
        {
            get { return AssetName; }
        }
    }

    public sealed class LoadDataTableFailureEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableFailureEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string DataTableAssetName
        {
            get { return AssetName; }
        }

        public string ErrorMessage
        {
            get { return Error; }
        }
    }

    public sealed class LoadDictionarySuccessEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionarySuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string DictionaryAssetName
        {
            get { return AssetName; }
        }
    }

    public sealed class LoadDictionaryFailureEventArgs : ReadDataEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionaryFailureEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string DictionaryAssetName
        {
            get { return AssetName; }
        }

        public string ErrorMessage
        {
            get { return Error; }
        }
    }

    // Base of the resource update events: the asset path of the file being downloaded.
    public abstract class ResourceUpdateEventArgs : GameEventArgs
    {
        public string Name { get; internal set; }

        public override void Clear()
        {
            Name = null;
        }
    }

    public sealed class ResourceUpdateStartEventArgs : ResourceUpdateEventArgs
    {
        public static readonly int EventId = typeof(ResourceUpdateStartEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }
    }

    public sealed class ResourceUpdateChangedEventArgs : ResourceUpdateEventArgs
    {
        public static readonly int EventId = typeof(ResourceUpdateChangedEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        /// <summary>
        /// The download path, URI and compressed length of UnityGameFramework's changed event are
        /// not carried here.
        /// </summary>
        public int CurrentLength { get; internal set; }

        public override void Clear()
        {
            base.Clear();
            CurrentLength = 0;
        }
    }

    public sealed class ResourceUpdateSuccessEventArgs : ResourceUpdateEventArgs
    {
        public static readonly int EventId = typeof(ResourceUpdateSuccessEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public int CompressedLength { get; internal set; }

        public override void Clear()
        {
            base.Clear();
            CompressedLength = 0;
        }
    }

    public sealed class ResourceUpdateFailureEventArgs : ResourceUpdateEventArgs
    {
        public static readonly int EventId = typeof(ResourceUpdateFailureEventArgs).GetHashCode();

        public override int Id
        {
            get { return EventId; }
        }

        public string DownloadUri { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public int RetryCount { get; internal set; }

        public int TotalRetryCount { get; internal set; }

        public override void Clear()
        {
            base.Clear();
            DownloadUri = null;
            ErrorMessage = null;
            RetryCount = 0;
            TotalRetryCount = 0;
        }
    }
}
