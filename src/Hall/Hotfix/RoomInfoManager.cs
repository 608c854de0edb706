/*
 * Keeps the room list for each game as the hall server sends it. After Init, every room-info
 * message is decoded into a RoomInfo and added under its game id, and each game's list is kept
 * ordered by a room level taken from the server name. Logging out disposes the manager, which
 * drops its subscriptions but keeps the stored rooms until Clear is called.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using Main;
using UnityEngine;

namespace Hall.Hotfix
{
    /// <summary>
    /// 房间管理器
    /// </summary>
    public class RoomInfoManager:SingleMono<RoomInfoManager>
    {
        //根据游戏获取房间
        private Dictionary<int,List<RoomInfo>> m_RoomInfoDic = new Dictionary<int, List<RoomInfo>>();
        
        private bool m_isinit;

        /// <summary>
        /// Returns the stored list itself, so changes made by the caller affect the manager's data;
        /// an unknown game id gives null.
        /// </summary>
        public List<RoomInfo> GetRoomInfoByGameId(int gameid)
        {
            if (m_RoomInfoDic.ContainsKey(gameid))
            {
                return m_RoomInfoDic[gameid];
            }

            return null;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init()
        {
            // The flag keeps repeated Init calls from subscribing the same handlers twice, and
            // Dispose resets it so the next Init subscribes again.
            if(m_isinit)
                return;
            m_isinit = true;
            Subscribe();
        }

        /// <summary>
        /// 订阅事件
        /// </summary>
        private void Subscribe()
        {
            
            EventManager.Instance.Subscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID,UNetWorkEventDef.SID_SC_ROOM_INFO,GameNetIdDef.HallNetId),SCRoomInfoCallBack);
            GameEntry.Event.Subscribe(LoginOutEventArgs.EventId,LoginOut);
            
        }
        /// <summary>
        /// 取消订阅
        /// </summary>
        private void UnSubscribe()
        {
            EventManager.Instance.UnSubscribe(Utils.ReturnMsgEventId(UNetWorkEventDef.MID_LOGIN_ID,UNetWorkEventDef.SID_SC_ROOM_INFO,GameNetIdDef.HallNetId),SCRoomInfoCallBack);
            GameEntry.Event.Unsubscribe(LoginOutEventArgs.EventId,LoginOut);
        }

        private void SCRoomInfoCallBack(CSBuffer buffer)
        {
            RoomInfo info =new RoomInfo();
            // Fields are read in wire order. Each string is preceded by its ushort length, which
            // the inner call reads before ReadString.
            info.GameId = buffer.ReadUshort();
            info.ServerAddr = buffer.ReadString(buffer.ReadUshort());
            info.ServerPort = buffer.ReadUshort();
            info.LessGold = buffer.ReadInt32();
            info.OnLineCount = buffer.ReadInt();
            info.ServerName = buffer.ReadString(buffer.ReadUshort());
            info.Description = buffer.ReadString(buffer.ReadUshort());
            info.CellScore = buffer.ReadInt();
            info.MaxScore = buffer.ReadInt();
            // A game's first room starts a one-element list without sorting; each later room is
            // added and the whole list is sorted again.
            if (m_RoomInfoDic.ContainsKey(info.GameId))
            {
               m_RoomInfoDic[info.GameId].Add(info);
               m_RoomInfoDic[info.GameId].Sort(SortOn);
            }
            else
            {
               m_RoomInfoDic.Add(info.GameId,new List<RoomInfo>(){info});
               // The enter-game event fires only when the first room for game id 2 arrives. Later
               // rooms of that game do not fire it again until Clear empties the map.
               if (info.GameId == 2)
               {
                   GameEntry.Event.Fire(null,EnterGameEventArgs.Create("TeenPatti"));
               }
              
            }
        }

        /// <summary>
        /// 排序方式
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns></returns>
        private int SortOn(RoomInfo a,RoomInfo b)
        {
            return GetRoomLevel(a).CompareTo(GetRoomLevel(b));
        }

        /// <summary>
        /// 房间等级
        /// </summary>
        private int GetRoomLevel(RoomInfo info)
        {
            // The keywords are checked in this order, so a name containing two of them gets the
            // first match. For the names "中级场", "低级场" and "高级场" the levels are 2, 0 and 3, which
            // sorts them as 低级, 中级, 高级. List.Sort is not stable, so rooms with equal levels may
            // change order.
            if (info.ServerName.Contains("低级"))
            {
                return 0;
            }
            else if (info.ServerName.Contains("初级"))
            {
                return 1;
            }
            else if(info.ServerName.Contains("中级"))
            {
                return 2;
            }
            return 3;
        }

        private void LoginOut(object sender, GameEventArgs args)
        {
            Dispose();
        }

        /// <summary>
        /// 系统清掉
        /// </summary>
        public  override void Dispose()
        {
            m_isinit = false;
            UnSubscribe();

        }
        /// <summary>
        /// 游戏内操作
        /// </summary>
        public void Clear()
        {
            m_RoomInfoDic.Clear();
        }
    }
}
