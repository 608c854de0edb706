/*
 * Keeps USocket channels by name and, in each Update, lets every channel run its queued socket
 * results on the main thread; destroying the component closes all of them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Main
{
    /// <summary>
    /// 管理按名称创建的 Socket 通道，并在主线程上分发它们的事件。
    /// </summary>
    public class USocketComponent : MonoBehaviour
    {
        private readonly Dictionary<string, USocket> m_Channels = new Dictionary<string, USocket>();

        /// <summary>
        /// A channel of the same name is closed and replaced, so an old connection never lingers.
        /// </summary>
        public USocket CreateUSocketChannel(string name)
        {
            DestroyUSocketChannel(name);
            USocket socket = new USocket(name);
            m_Channels.Add(name, socket);
            return socket;
        }

        public void DestroyUSocketChannel(string name)
        {
            // An unknown name is ignored.
            if (m_Channels.TryGetValue(name, out USocket socket))
            {
                socket.OnDestroy();
                m_Channels.Remove(name);
            }
        }

        private void Update()
        {
            // A copy is iterated because a callback run by DispatchEvents may create or destroy
            // channels, which would change the dictionary during the loop.
            foreach (USocket socket in new List<USocket>(m_Channels.Values))
            {
                socket.DispatchEvents();
            }
        }

        private void OnDestroy()
        {
            foreach (USocket socket in m_Channels.Values)
            {
                socket.OnDestroy();
            }
            m_Channels.Clear();
        }
    }
}
