/*
 * Byte lengths for network fields, plus an internal interface for a network connection's init,
 * connect, send and disconnect calls.
 */
using System;
using Main;

namespace Hall.Hotfix
{
    /// <summary>
    /// 网络数据长度
    /// </summary>
    public enum DataSize
    {
        /// <summary>
        /// json etc.
        /// </summary>
        Str = -1,
        /// <summary>
        /// int[]
        /// </summary>
        ArrayInt32 = -2,
        /// <summary>
        /// short[]
        /// </summary>
        ArrayInt16 = -3,
        /// <summary>
        /// string[]
        /// </summary>
        ArrayString = -4,

        /// <summary>
        /// Several names share a value (Int16 and UInt16 are 2; UInt32, Int32 and Int are 4), so
        /// they are aliases and Enum.ToString on 4 may return any of them; the negative members are
        /// markers distinct from every byte count.
        /// </summary>
        Null = 0,
        Byte = 1,
        Int16 = 2,
        UInt16 = 2,
        UInt32 = 4,
        UInt64 = 8,
        Int32 = 4,
        Int = 4,
        String6 = 6,
        String7 = 7,
        String20 = 20,
        String12 = 12,
        String32 = 32,
        String33 = 33,
        String34 = 34,
        String50 = 50,
        String62 = 62,
        String64 = 64,
        /// <summary>
        /// 不确定长度的时候
        /// </summary>
        String100 = 100,
        String = 512,

        /// <summary>
        /// 长度根据Android上移动MM要求设置 
        /// </summary>
        StringAppStore = 4000,

        SystemTime = 16
    }

    internal interface IUNetWork
    {
        void Init();
        void Connect();
        void DisConnect();
        void Send(CSBuffer buffer);
    }
}
