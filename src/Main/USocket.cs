/*
 * One TCP connection that sends and receives length-prefixed frames and reports results through
 * four callbacks. Connect replaces any earlier socket and starts a background task that waits for
 * the connection up to a timeout, then reads frames until the stream ends or fails. Every result
 * is wrapped by Post, tagged with the socket it came from, and queued. Close sets m_Socket to null
 * and empties the queue, so results of a closed or replaced socket are skipped when dispatched.
 * Callbacks are read only when queued work runs, so InsertEventCallBack just has to come before
 * DispatchEvents.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Main
{
    /// <summary>
    /// TCP 通道：连接、收发帧（int32 长度、uint16 mid、uint16 sid、负载，小端）。
    /// Socket work runs on other threads; its results wait in a queue until DispatchEvents runs them on the main
    /// thread.
    /// </summary>
    public class USocket
    {
        /// <summary>
        /// 连接超时（毫秒）
        /// </summary>
        private const int ConnectTimeOut = 5000;

        /// <summary>
        /// Four bytes of payload length, then two bytes of mid and two of sid.
        /// </summary>
        private const int HeaderLength = 8;

        public string name;

        /// <summary>
        /// Set to the connect result when that result is dispatched, and back to NotConnected by
        /// Close.
        /// </summary>
        public SocketError socketState = SocketError.NotConnected;

        private Socket m_Socket;
        /// <summary>
        /// Copied into the netid of every received buffer.
        /// </summary>
        private int m_NetId;
        private Action<SocketError> m_ConnectState;
        private Action<string> m_Exception;
        private Action m_TimeOut;
        private Action<CSBuffer> m_Receive;
        /// <summary>
        /// Filled by socket tasks and drained by DispatchEvents; a concurrent queue lets both sides
        /// use it without a lock.
        /// </summary>
        private readonly ConcurrentQueue<Action> m_Events = new ConcurrentQueue<Action>();

        public USocket(string name)
        {
            this.name = name;
        }

        public void InsertEventCallBack(Action<SocketError> connectState, Action<string> exception, Action timeOut, Action<CSBuffer> receive)
        {
            m_ConnectState = connectState;
            m_Exception = exception;
            m_TimeOut = timeOut;
            m_Receive = receive;
        }

        public void Connect(string ip, int port, int netid)
        {
            // Closing first empties the queue and changes m_Socket, so any result still coming
            // from the old socket fails the check in Post.
            Close();
            m_NetId = netid;
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            m_Socket = socket;
            Task.Run(() => ConnectAsync(socket, ip, port));
        }

        private async Task ConnectAsync(Socket socket, string ip, int port)
        {
            Task connect = socket.ConnectAsync(ip, port);
            // The connect races a delay of ConnectTimeOut milliseconds; if the delay wins, the
            // attempt counts as a timeout.
            if (await Task.WhenAny(connect, Task.Delay(ConnectTimeOut)) != connect)
            {
                // The abandoned connect can still fault once the socket is closed; this
                // continuation reads that exception so it is observed.
                _ = connect.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted);
                socket.Close();
                Post(socket, () => m_TimeOut?.Invoke());
                return;
            }
            SocketError result = SocketError.Success;
            try
            {
                // Awaiting the finished task rethrows its failure, so its socket error code can be
                // read.
                await connect;
            }
            catch (SocketException e)
            {
                result = e.SocketErrorCode;
            }
            catch (Exception)
            {
                result = SocketError.SocketError;
            }
            Post(socket, () =>
            {
                socketState = result;
                m_ConnectState?.Invoke(result);
            });
            // The connect result is queued before any received frame, so the connect callback
            // always runs first.
            if (result == SocketError.Success)
            {
                await ReceiveAsync(socket);
            }
        }

        private async Task ReceiveAsync(Socket socket)
        {
            string error;
            try
            {
                using NetworkStream stream = new NetworkStream(socket, false);
                // One header array is reused for every frame, but each payload gets its own array,
                // because the posted action reads it later on the dispatching thread.
                byte[] header = new byte[HeaderLength];
                while (true)
                {
                    await ReadFullAsync(stream, header);
                    // The first four header bytes give the payload size, e.g. 0C 00 00 00 is 12. A
                    // size of zero gives an empty message, and a negative size throws, which ends
                    // the connection through Fail.
                    byte[] payload = new byte[BinaryPrimitives.ReadInt32LittleEndian(header)];
                    await ReadFullAsync(stream, payload);
                    ushort mid = BinaryPrimitives.ReadUInt16LittleEndian(header.AsSpan(4));
                    ushort sid = BinaryPrimitives.ReadUInt16LittleEndian(header.AsSpan(6));
                    // The CSBuffer is taken from the pool only when the action runs; nothing here
                    // disposes it, so returning it is left to the receive callback.
                    Post(socket, () =>
                    {
                        CSBuffer buffer = CSBuffer.New();
                        buffer.mid = mid;
                        buffer.sid = sid;
                        buffer.netid = m_NetId;
                        buffer.SetPayload(payload);
                        m_Receive?.Invoke(buffer);
                    });
                }
            }
            catch (EndOfStreamException)
            {
                error = "connection closed by peer";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            // Every exit from the loop ends here, including errors caused by our own Close; those
            // are dropped by Post because m_Socket has changed.
            Post(socket, () => Fail(error));
        }

        private static async Task ReadFullAsync(Stream stream, byte[] buffer)
        {
            // A read may return fewer bytes than asked, so this loops until the array is full; a
            // zero return means the stream has ended.
            for (int read = 0, count; read < buffer.Length; read += count)
            {
                count = await stream.ReadAsync(buffer, read, buffer.Length - read);
                if (count == 0)
                {
                    throw new EndOfStreamException();
                }
            }
        }

        public void Send(CSBuffer buffer)
        {
            // The whole frame is built before sending, e.g. a 3-byte payload gives an 11-byte
            // frame.
            byte[] frame = new byte[HeaderLength + buffer.Length];
            BinaryPrimitives.WriteInt32LittleEndian(frame, buffer.Length);
            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(4), buffer.mid);
            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(6), buffer.sid);
            buffer.CopyPayloadTo(frame, HeaderLength);
            // The buffer goes back to the pool here, so the caller must not use it after Send.
            buffer.Dispose();
            // m_Socket is read once so the send and any error refer to the same socket; with no
            // socket the frame is dropped without notice, and the send blocks the calling thread.
            Socket socket = m_Socket;
            try
            {
                socket?.Send(frame);
            }
            catch (Exception e)
            {
                // The failure is posted rather than handled here, so Fail and the exception
                // callback run on the dispatching thread.
                Post(socket, () => Fail(e.Message));
            }
        }

        /// <summary>
        /// Runs the queued socket results on the calling (main) thread.
        /// </summary>
        public void DispatchEvents()
        {
            while (m_Events.TryDequeue(out Action action))
            {
                // Actions queued during this loop also run before it returns, but an action that
                // ends in Close empties the queue and so ends the loop.
                action();
            }
        }

        /// <summary>
        /// Closes the connection on purpose: no further callbacks are raised for it.
        /// </summary>
        public void OnDestroy()
        {
            Close();
        }

        private void Fail(string message)
        {
            // Closing before the callback means the handler sees a closed channel and can call
            // Connect again.
            Close();
            m_Exception?.Invoke(message);
        }

        private void Close()
        {
            socketState = SocketError.NotConnected;
            m_Socket?.Close();
            m_Socket = null;
            // Clearing drops results already waiting; the socket check in Post drops those that
            // arrive later.
            m_Events.Clear();
        }

        /// <summary>
        /// Results of a socket that has since been closed or replaced are dropped.
        /// </summary>
        private void Post(Socket socket, Action action)
        {
            m_Events.Enqueue(() =>
            {
                if (socket == m_Socket)
                {
                    action();
                }
            });
        }
    }
}
