// Replacement for UnityGameFramework's resource component (editor, package and updatable modes), written from its callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameFramework;
using GameFramework.Event;
using GameFramework.Resource;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityGameFramework.Runtime
{
    public sealed class ResourceComponent : MonoBehaviour
    {
        private const int ChunkLength = 4;
        /// <summary>
        /// Fixed here; UnityGameFramework takes the retry limit from the component's update retry
        /// count setting.
        /// </summary>
        private const int TotalRetryCount = 2;

        private readonly List<KeyValuePair<float, Action>> m_Loads = new List<KeyValuePair<float, Action>>();
        private readonly List<Download> m_Downloads = new List<Download>();
        private Dictionary<string, ResourceGroup> m_ResourceGroups;

        public ResourceMode ResourceMode { get; set; } = ResourceMode.Package;

        // The update server's folder: version.txt (group<TAB>asset path a line) and the files at their asset paths.
        public string UpdatePrefixUri { get; set; }

        public void LoadAsset(string assetName, LoadAssetCallbacks loadAssetCallbacks)
        {
            LoadAsset(assetName, 0, loadAssetCallbacks);
        }

        public void LoadAsset(string assetName, int priority, LoadAssetCallbacks loadAssetCallbacks)
        {
            float startTime = Time.time;
            // The priority is ignored: loads run in request order a frame later, where
            // UnityGameFramework orders its load tasks by priority.
            m_Loads.Add(new KeyValuePair<float, Action>(startTime, () =>
            {
                // Updatable mode reads the downloaded copy when there is one, else the built-in one.
                string path = assetName;
                if (ResourceMode == ResourceMode.Updatable && File.Exists(ResourceGroup.Target(assetName)))
                {
                    path = ResourceGroup.Target(assetName);
                }

                // Every mode loads through AssetDatabase, which exists only in the editor;
                // UnityGameFramework's package and updatable modes load from asset bundles.
                Object asset = AssetDatabase.LoadAssetAtPath<Object>(path);
                if (asset != null)
                {
                    loadAssetCallbacks.LoadAssetSuccessCallback(assetName, asset, Time.time - startTime, null);
                    return;
                }

                string errorMessage = Utility.Text.Format("Asset '{0}' does not exist.", path);
                if (loadAssetCallbacks.LoadAssetFailureCallback == null)
                {
                    Log.Error(errorMessage);
                    return;
                }

                loadAssetCallbacks.LoadAssetFailureCallback(assetName, LoadResourceStatus.NotExist, errorMessage, null);
            }));
        }

        public IResourceGroup GetResourceGroup(string resourceGroupName)
        {
            ResourceGroups.TryGetValue(resourceGroupName, out ResourceGroup resourceGroup);
            return resourceGroup;
        }

        public void UpdateResources(string resourceGroupName, Action<IResourceGroup, bool> updateResourcesCompleteCallback)
        {
            // An unknown group name throws KeyNotFoundException, and the resource mode is not
            // checked; UnityGameFramework throws its own exception for both.
            ResourceGroup group = ResourceGroups[resourceGroupName];
            m_Downloads.Add(new Download
            {
                Group = group,
                Callback = updateResourcesCompleteCallback,
                Files = new Queue<string>(group.Files.Where(file => !group.IsReady(file)))
            });
        }

        // Reads a text or bytes asset for Config, Localization and DataTable, then fires their success or failure event.
        internal static void ReadData<TSuccess, TFailure>(string assetName, object userData, Action<TextAsset> read)
            where TSuccess : ReadDataEventArgs, new()
            where TFailure : ReadDataEventArgs, new()
        {
            FindObjectOfType<ResourceComponent>().LoadAsset(assetName, new LoadAssetCallbacks(
                (name, asset, duration, data) =>
                {
                    try
                    {
                        read((TextAsset)asset);
                    }
                    catch (Exception exception)
                    {
                        FireReadData<TFailure>(assetName, exception.Message, userData);
                        return;
                    }

                    FireReadData<TSuccess>(assetName, null, userData);
                },
                (name, status, errorMessage, data) => FireReadData<TFailure>(assetName, errorMessage, userData)));
        }

        private static void FireReadData<T>(string assetName, string errorMessage, object userData) where T : ReadDataEventArgs, new()
        {
            T e = ReferencePool.Acquire<T>();
            e.AssetName = assetName;
            e.Error = errorMessage;
            e.UserData = userData;
            GameFrameworkEntry.GetModule<EventManager>().Fire(null, e);
        }

        private Dictionary<string, ResourceGroup> ResourceGroups
        {
            get
            {
                if (m_ResourceGroups == null)
                {
                    m_ResourceGroups = new Dictionary<string, ResourceGroup>();
                    foreach (string line in File.ReadAllLines(Path.Combine(UpdatePrefixUri, "version.txt")))
                    {
                        string[] columns = line.Split('\t');
                        if (line.StartsWith("#") || columns.Length < 2)
                        {
                            continue;
                        }

                        if (!m_ResourceGroups.TryGetValue(columns[0].Trim(), out ResourceGroup group))
                        {
                            group = new ResourceGroup(columns[0].Trim(), UpdatePrefixUri);
                            m_ResourceGroups.Add(group.Name, group);
                        }

                        group.Files.Add(columns[1].Trim());
                    }
                }

                return m_ResourceGroups;
            }
        }

        private void Update()
        {
            // Loads requested before this frame; those requested in it, callbacks included, wait for the next one.
            KeyValuePair<float, Action>[] loads = m_Loads.Where(load => load.Key < Time.time).ToArray();
            m_Loads.RemoveAll(load => load.Key < Time.time);
            foreach (KeyValuePair<float, Action> load in loads)
            {
                load.Value();
            }

            foreach (Download download in m_Downloads.ToArray())
            {
                if (Step(download))
                {
                    m_Downloads.Remove(download);
                }
            }
        }

        // One frame of a group download: start (or retry) a file, or copy a chunk of it. True once called back.
        private bool Step(Download download)
        {
            if (download.Data == null)
            {
                // Called back a frame after the last event, so its handlers have run first.
                if (download.Files.Count == 0 || download.RetryCount > TotalRetryCount)
                {
                    download.Callback(download.Group, download.Files.Count == 0);
                    return true;
                }

                string file = download.Files.Peek();
                Fire<ResourceUpdateStartEventArgs>(file);
                try
                {
                    // The file is read whole from UpdatePrefixUri as a local path, where
                    // UnityGameFramework downloads it over the network in the background.
                    download.Data = File.ReadAllBytes(download.Group.Source(file));
                    Directory.CreateDirectory(Path.GetDirectoryName(ResourceGroup.Target(file)));
                    File.WriteAllBytes(ResourceGroup.Target(file), Array.Empty<byte>());
                    download.Length = 0;
                }
                catch (Exception exception)
                {
                    download.Data = null;
                    ResourceUpdateFailureEventArgs failure = Fire<ResourceUpdateFailureEventArgs>(file);
                    failure.DownloadUri = download.Group.Source(file);
                    failure.ErrorMessage = exception.Message;
                    failure.RetryCount = download.RetryCount++;
                    failure.TotalRetryCount = TotalRetryCount;
                }

                return false;
            }

            string name = download.Files.Peek();
            int count = Math.Min(ChunkLength, download.Data.Length - download.Length);
            using (FileStream stream = new FileStream(ResourceGroup.Target(name), FileMode.Append))
            {
                stream.Write(download.Data, download.Length, count);
            }

            download.Length += count;
            Fire<ResourceUpdateChangedEventArgs>(name).CurrentLength = download.Length;
            if (download.Length == download.Data.Length)
            {
                // Files are copied uncompressed, so the compressed length is just the bytes
                // copied.
                Fire<ResourceUpdateSuccessEventArgs>(name).CompressedLength = download.Length;
                download.Files.Dequeue();
                download.Data = null;
                download.RetryCount = 0;
            }

            return false;
        }

        // Queued, so the caller may still fill in the other properties.
        private T Fire<T>(string name) where T : ResourceUpdateEventArgs, new()
        {
            T e = ReferencePool.Acquire<T>();
            e.Name = name;
            GameFrameworkEntry.GetModule<EventManager>().Fire(this, e);
            return e;
        }

        private sealed class Download
        {
            public ResourceGroup Group;
            public Action<IResourceGroup, bool> Callback;
            public Queue<string> Files;
            public byte[] Data;
            public int Length;
            public int RetryCount;
        }

        private sealed class ResourceGroup : IResourceGroup
        {
            private readonly string m_Directory;

            public ResourceGroup(string name, string directory)
            {
                Name = name;
                m_Directory = directory;
            }

            public readonly List<string> Files = new List<string>();

            public string Name { get; }

            public bool Ready
            {
                get { return ReadyCount == TotalCount; }
            }

            public int TotalCount
            {
                get { return Files.Count; }
            }

            public int ReadyCount
            {
                get { return Files.Count(IsReady); }
            }

            public long TotalCompressedLength
            {
                get { return Files.Sum(file => Math.Max(0, Length(file))); }
            }

            public long ReadyCompressedLength
            {
                get { return Files.Where(IsReady).Sum(Length); }
            }

            public static string Target(string file)
            {
                return Path.Combine(Application.persistentDataPath, file);
            }

            public string Source(string file)
            {
                return Path.Combine(m_Directory, file);
            }

            // A file is ready when its downloaded copy has the length of the one on the server.
            public bool IsReady(string file)
            {
                long length = Length(file);
                // Only the length is compared; UnityGameFramework also checks the hash code of the
                // file.
                return length >= 0 && File.Exists(Target(file)) && new FileInfo(Target(file)).Length == length;
            }

            private long Length(string file)
            {
                return File.Exists(Source(file)) ? new FileInfo(Source(file)).Length : -1;
            }
        }
    }
}
