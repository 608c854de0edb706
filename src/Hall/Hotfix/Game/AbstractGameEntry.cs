/*
 * Base class for one game inside the hall. Start subscribes to UI-open and disconnect events,
 * shows or resets the loading form, creates the UI group and opens the main view, keeping its
 * serial id. When that exact form reports it opened, OnOpenUIFormSuccess points the game network
 * at the room server picked by GameId and gameModel.RoomIndex and starts it; ConnectSuccess then
 * sends the room login. A drop on the game socket fires a leave event, and Leave reverses Start by
 * unsubscribing, disconnecting, disposing the model and closing each open view form. gameModel
 * must be assigned before the main form finishes opening.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using Main;
using Main.Hotfix;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameEntry = Main.GameEntry;

namespace Hall.Hotfix.Game
{
    public abstract class AbstractGameEntry : IGameEntry
    {
        /// <summary>
        /// Game name assigned by EntryManager.GetEntry; returned by GetName and used as the single
        /// default resource group.
        /// </summary>
        public string bundle = "";
        public GameModel gameModel;
        public int GameId;
        private string groupName = "Game";
        /// <summary>
        /// Serial id returned by OpenUIForm in Start, compared in OnOpenUIFormSuccess so that other
        /// forms opening do not start the connection.
        /// </summary>
        private int m_mainSerid;
        /// <summary>
        /// Assets keyed by path; cleared by CloseMainView, not by Leave.
        /// </summary>
        private readonly Dictionary<string, object> preloadRes = new ();
        public string scenceName = string.Empty;

        public abstract string[] GetAssets();

        public abstract string GetViewPath();

        public abstract string[] GetAllViewPaths();

        public virtual string[] GetResourceGroups()
        {
            return new[] { bundle };
        }

        public virtual void Start(object data)
        {
            GameEntry.Event.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);

            GameEntry.Event.Subscribe(DisNetWorkEventArgs.EventId, UNetworkException);

            var loadingView = GameEntry.UI.GetUIForm(UIViewNameDef.Loading);
            if (loadingView == null)
            {
                GameEntry.UI.OpenUIForm(UIViewNameDef.Loading, "Top");
            }
            else
            {
                // An existing loading form is closed and reopened in place rather than opened a
                // second time.
                loadingView.OnClose(false, null);
                loadingView.OnOpen(null);
            }

            GameEntry.UI.AddUIGroup(groupName, 2);

            m_mainSerid = GameEntry.UI.OpenUIForm(GetViewPath(), groupName, "enterGame");
        }

        public virtual void UNetworkException(object sender, GameEventArgs args)
        {
            var ne = (DisNetWorkEventArgs)args;
            if (ne.NetName == USocketNameDef.Game)
            {
                GameEntry.Event.Fire(this, LeaveGameEventArgs.Create(""));
                SingleMono<TipsManager>.Instance.ShowTips(GameEntry.Localization.GetString("NetWorkConnectFailed"));
            }
        }

        public virtual void ConnectSuccess()
        {
            gameModel.SendMsgLoginRoom();
            GameEntry.Event.Fire(this, LoadingValueEventArgs.Create());
        }

        public string GetName()
        {
            return bundle;
        }

        public virtual void CloseMainView()
        {
            GameEntry.UI.DestroyUIForm(GetViewPath(), null);
            preloadRes.Clear();
        }

        public void SaveAsset(string assetPath, object asset)
        {
            preloadRes[assetPath] = asset;
        }

        public object GetAsset(string assetPath)
        {
            // Throws KeyNotFoundException if the path was never saved with SaveAsset.
            return preloadRes[assetPath];
        }

        public virtual void Leave()
        {
            GameEntry.Event.Unsubscribe(DisNetWorkEventArgs.EventId, UNetworkException);

            GameEntry.Event.Unsubscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);

            GameUNetWorkManager.Instance.DoDisConnect();
            gameModel?.Dispose();
            gameModel = null;

            // Forms that are not currently open return null and are skipped.
            for (var i = 0; i < GetAllViewPaths().Length; i++)
            {
                var uiForm = GameEntry.UI.GetUIForm(GetAllViewPaths()[i]);
                if (uiForm != null)
                {
                    GameEntry.UI.CloseUIForm(uiForm.SerialId);
                }
            }
        }

        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            var ne = e as OpenUIFormSuccessEventArgs;
            // Only the main view's event matters; this handler sees every form opened while it is
            // subscribed.
            if (ne.UIForm == GameEntry.UI.GetUIForm(m_mainSerid))
            {
                var roomInfos = SingleMono<RoomInfoManager>.Instance.GetRoomInfoByGameId(GameId);
                GameUNetWorkManager.Instance.SetIpAndPort(roomInfos[gameModel.RoomIndex].ServerAddr,
                    roomInfos[gameModel.RoomIndex].ServerPort, ConnectSuccess);
                GameUNetWorkManager.Instance.InitManager();
                gameModel?.Init();
            }
        }
    }
}
