/*
 * Startup procedure that loads config, data tables, preload assets and the language dictionary,
 * then moves to ProcedureLogin. Each load adds its asset name to m_LoadedFlag as false, and a
 * matching success event or asset callback sets it true. OnUpdate polls the map every frame and
 * switches state only when every entry is true. The load events are global, so each handler
 * ignores loads whose UserData is not this procedure.
 */
using System.Collections.Generic;
using System;
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using UnityGameFramework.Runtime;
using GameFramework.DataTable;
using GameFramework.Localization;
using GameFramework.Procedure;
using GameFramework.Resource;
using Main;
using Main.Hotfix;
using UnityEngine;
using GameEntry = Main.GameEntry;
namespace Hall.Hotfix
{
    public class ProcedurePreload :ProcedureBase
    {
        private Dictionary<string, bool> m_LoadedFlag = new Dictionary<string, bool>();
        private Coroutine reconnectCoroutine = null;
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            Input.multiTouchEnabled = false;

            // Cleared on every entry because the load methods add keys with Dictionary.Add, which
            // throws on a key that is already present.
            m_LoadedFlag.Clear();

            // Subscribing before any load starts ensures that no completion event arrives before
            // its handler exists.
            SubscribeEvent();

            PreloadResources();
        }

        private void SubscribeEvent()
        {
            GameEntry.Event.Subscribe(LoadConfigSuccessEventArgs.EventId, OnLoadConfigSuccess);
            GameEntry.Event.Subscribe(LoadConfigFailureEventArgs.EventId, OnLoadConfigFailure);
            GameEntry.Event.Subscribe(LoadDataTableSuccessEventArgs.EventId, OnLoadDataTableSuccess);
            GameEntry.Event.Subscribe(LoadDataTableFailureEventArgs.EventId, OnLoadDataTableFailure);
            GameEntry.Event.Subscribe(LoadDictionarySuccessEventArgs.EventId, OnLoadDictionarySuccess);
            GameEntry.Event.Subscribe(LoadDictionaryFailureEventArgs.EventId, OnLoadDictionaryFailure);
        }


        /// <summary>
        /// Only the event handlers are released here; m_LoadedFlag stays as it is and is cleared on
        /// the next entry.
        /// </summary>
        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            GameEntry.Event.Unsubscribe(LoadConfigSuccessEventArgs.EventId, OnLoadConfigSuccess);
            GameEntry.Event.Unsubscribe(LoadConfigFailureEventArgs.EventId, OnLoadConfigFailure);
            GameEntry.Event.Unsubscribe(LoadDataTableSuccessEventArgs.EventId, OnLoadDataTableSuccess);
            GameEntry.Event.Unsubscribe(LoadDataTableFailureEventArgs.EventId, OnLoadDataTableFailure);
            GameEntry.Event.Unsubscribe(LoadDictionarySuccessEventArgs.EventId, OnLoadDictionarySuccess);
            GameEntry.Event.Unsubscribe(LoadDictionaryFailureEventArgs.EventId, OnLoadDictionaryFailure);

            base.OnLeave(procedureOwner, isShutdown);
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);

            // The config key is added in OnEnter before the first update, so the map is never
            // empty here; an empty map would let the procedure switch at once.
            foreach (var flag in m_LoadedFlag)
            {
                if (!flag.Value)
                {
                    return;
                }
            }

            ChangeState<ProcedureLogin>(procedureOwner);

        }

        private void PreloadResources()
        {
            LoadConfig("DefaultConfig");



            foreach (string dataTableName in DataTableNames)
            {
                LoadDataTable(dataTableName);
            }

            // Each lambda captures its own resourceName. Success and failure both set the flag, so
            // a missing asset does not block the switch to login.
            foreach (var resourceName in preloadResources)
            {
                m_LoadedFlag.Add(resourceName, false);
                GameEntry.Resource.LoadAsset(resourceName, new LoadAssetCallbacks(
                       (string assetName, object asset, float duration, object userData) =>
                           {
                               m_LoadedFlag[resourceName] = true;
                           }, (string assetName, LoadResourceStatus status, string errorMessage, object userData) =>
                               {
                                   m_LoadedFlag[resourceName] = true;
                               }));
            }

            SetLanguage();
           LoadDictionary("Language"); 
        }

        private void SetLanguage()
        {
            // Reads the saved setting and gets Unspecified when it is absent. Both Chinese
            // variants map to Simplified, and any other value, Unspecified included, maps to
            // English.
            int languageId = GameEntry.Setting.GetInt("GameLanguage", (int)Language.Unspecified);
            switch (languageId)
            {
                case (int)Language.ChineseSimplified:
                case (int)Language.ChineseTraditional:
                    GameEntry.Localization.Language = Language.ChineseSimplified;
                    break;
                case (int)Language.English:
                    GameEntry.Localization.Language = Language.English;
                    break;
                default:
                    GameEntry.Localization.Language = Language.English;
                    break;
            }
        }

        private void LoadConfig(string configName)
        {
            string ConfigAssetName = AssetUtility.GetConfigAsset(configName, false);
            // Each asset name must be unique across config, tables, dictionary and resources,
            // because a repeated name makes Dictionary.Add throw.
            m_LoadedFlag.Add(ConfigAssetName, false);
            GameEntry.Config.ReadData(ConfigAssetName, this);
        }

        private void LoadDataTable(string dataTableName)
        {
            string DataTableAssetName = Main.Hotfix.AssetUtility.GetDataTableAsset(dataTableName, false);
            m_LoadedFlag.Add(DataTableAssetName, false);
            Main.GameEntry.DataTable.LoadDataTable(dataTableName, DataTableAssetName, this);
        }

        private void LoadDictionary(string dictionaryName)
        {
            string DictionaryAssetName = AssetUtility.GetDictionaryAsset(dictionaryName, false);
            m_LoadedFlag.Add(DictionaryAssetName, false);
            GameEntry.Localization.ReadData(DictionaryAssetName, this);
        }

        private void LoadFont(string fontName)
        {
            // Font flags use a key with a "Font." prefix. A failed load only logs, so this flag
            // stays false and holds the procedure in place.
            m_LoadedFlag.Add(Utility.Text.Format("Font.{0}", fontName), false);

            GameEntry.Resource.LoadAsset(Main.Hotfix.AssetUtility.GetFontAsset(fontName), 50, new LoadAssetCallbacks(
                (assetName, asset, duration, userData) =>
                {
                    m_LoadedFlag[Utility.Text.Format("Font.{0}", fontName)] = true;
                    Main.UGuiForm.SetMainFont((Font)asset);
                },
                (assetName, status, errorMessage, userData) =>
                {
                    Log.Error("Can not load font '{0}' from '{1}' with error message '{2}'.", fontName, assetName, errorMessage);
                }));
        }


        private void OnLoadConfigSuccess(object sender, GameEventArgs e)
        {
            LoadConfigSuccessEventArgs ne = (LoadConfigSuccessEventArgs)e;
            // Checks UserData so that loads started by other owners, which raise the same events,
            // do not set this procedure's flags.
            if (ne.UserData != this)
            {
                return;
            }

            m_LoadedFlag[ne.ConfigAssetName] = true;
     
        }

        private void OnLoadConfigFailure(object sender, GameEventArgs e)
        {
            LoadConfigFailureEventArgs ne = (LoadConfigFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            // A failure only logs. The flag stays false, so OnUpdate keeps waiting and the
            // procedure does not reach login.
            Log.Error("Can not load config '{0}' from '{1}' with error message '{2}'.", ne.ConfigAssetName, ne.ConfigAssetName, ne.ErrorMessage);
        }

        private void OnLoadDataTableSuccess(object sender, GameEventArgs e)
        {
            LoadDataTableSuccessEventArgs ne = (LoadDataTableSuccessEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            m_LoadedFlag[ne.DataTableAssetName] = true;
        }

        private void OnLoadDataTableFailure(object sender, GameEventArgs e)
        {
            LoadDataTableFailureEventArgs ne = (LoadDataTableFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            // As with config, a failed table leaves its flag false and blocks the switch.
            Log.Error("Can not load data table '{0}' from '{1}' with error message '{2}'.", ne.DataTableAssetName, ne.DataTableAssetName, ne.ErrorMessage);
        }

        private void OnLoadDictionarySuccess(object sender, GameEventArgs e)
        {
            LoadDictionarySuccessEventArgs ne = (LoadDictionarySuccessEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            m_LoadedFlag[ne.DictionaryAssetName] = true;
        }

        private void OnLoadDictionaryFailure(object sender, GameEventArgs e)
        {
            LoadDictionaryFailureEventArgs ne = (LoadDictionaryFailureEventArgs)e;
            if (ne.UserData != this)
            {
                return;
            }

            // A failed dictionary also leaves its flag false and blocks the switch.
            Log.Error("Can not load dictionary '{0}' from '{1}' with error message '{2}'.", ne.DictionaryAssetName, ne.DictionaryAssetName, ne.ErrorMessage);
        }
        /// <summary>
        /// Both lists are empty, so the wait covers only the DefaultConfig and Language loads.
        /// </summary>
        public static readonly string[] DataTableNames = new string[]{
        };
        string[] preloadResources =
        {
        };
    }
}
