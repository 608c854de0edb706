/*
 * Prepares a game for play. CheckResourceModel resolves the IGameEntry for the name under "bundle"
 * and stores it under "entry" for ProcedureGame. In editor resource mode or package mode it
 * preloads the entry's assets at once. Otherwise it collects the entry's resource groups that are
 * not ready and hands them to ProcedureDownload under the interface type-name key while showing
 * the loading form, or it preloads when none are missing. An unknown group name sends the player
 * back to ProcedureHall. Each asset answer, success or failure, counts toward resourceCount, and
 * OnUpdate switches to ProcedureGame once all have answered.
 */
using Hall.Hotfix.Game;
using UnityGameFramework.Runtime;
using GameFramework.Procedure;
using System.Collections.Generic;
using GameFramework.Fsm;
using GameFramework.Resource;
using GameFramework;

namespace Hall.Hotfix
{
    public class ProcedureLoading : ProcedureBase
    {
        int resourceCount;
        int loadSuccessCount;
        bool loadComplete;
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            // Both flags reset on each entry; resourceCount is set later by loadResources.
            loadComplete = false;
            loadSuccessCount = 0;
            base.OnEnter(procedureOwner);
            CheckResourceModel(procedureOwner);
        }

        private void CheckResourceModel(IFsm<IProcedureManager> procedureOwner)
        {
            // The ?. gives a null name when no "bundle" entry exists.
            string bundleName = procedureOwner.GetData<VarString>("bundle")?.Value;
            IGameEntry igs = EntryManager.Ins.GetEntry(bundleName);
            VarObject entry = new VarObject();
            entry.Value = igs;
            procedureOwner.SetData<VarObject>("entry", entry);

            // In these modes no group check or download takes place.
            if (Main.GameEntry.Base.EditorResourceMode || Main.GameEntry.Resource.ResourceMode == ResourceMode.Package)
            {
                loadResources(igs.GetName(), igs.GetAssets());
            }
            else
            {
                string[] groups = igs.GetResourceGroups();
                List<IResourceGroup> resList = new List<IResourceGroup>();
                for (int i = 0; i < groups.Length; i++)
                {
                    IResourceGroup group = Main.GameEntry.Resource.GetResourceGroup(groups[i]);
                    if (group == null)
                    {
                        // An unknown group name can't be downloaded, so the player goes back to the
                        // hall.
                        ChangeState<ProcedureHall>(procedureOwner);
                        return;
                    }
                    
                    // Ready groups are skipped; only groups that still need bytes are passed on.
                    if (!group.Ready)
                    {
                        resList.Add(group);
                    }
                }
                //没有下载的资源
                if (resList.Count > 0)
                {
                    VarObject res = new VarObject();
                    res.Value = resList;
                    // ProcedureDownload reads this list under the same key and then removes the
                    // key.
                    procedureOwner.SetData<VarObject>(typeof(IResourceGroup).ToString(), res);

                    ChangeState<ProcedureDownload>(procedureOwner);
                    // An already loaded loading form is closed and reopened with the Show request
                    // instead of a second form being opened.
                    UnityGameFramework.Runtime.UIForm loadingForm = Main.GameEntry.UI.GetUIForm(UIViewNameDef.Loading);
                    if (loadingForm != null)
                    {
                        loadingForm.OnClose(false, null);
                        loadingForm.OnOpen(UpdateResourceForm_TYPE_Request.Show);
                    }
                    else
                    {
                        Main.GameEntry.UI.OpenUIForm(UIViewNameDef.Loading, "Top", false, UpdateResourceForm_TYPE_Request.Show);
                    }

                }
                else
                {
                    loadResources(igs.GetName(), igs.GetAssets());
                }            
            }
        }

        //预加载资源
        public void loadResources(string name, string[] assets)
        {
            // Completion happens when every asset has answered. A failed load is logged and counted
            // too, so one missing asset never holds the loading.
            resourceCount = assets.Length;
            // With no assets no callback would ever arrive, so completion is set directly.
            if(resourceCount <= 0)
            {
                Complete();
                return;
            }

            for (int i = 0; i < assets.Length; i++)
            {
                Main.GameEntry.Resource.LoadAsset(assets[i], new LoadAssetCallbacks(LoadAssetSuccess,LoadAssetFailure));
            }
        }

        private void LoadAssetFailure(string assetName, LoadResourceStatus status, string errorMessage, object userdata)
        {
            Log.Error("asset {0} load error: {1}", assetName, errorMessage);
            // A failure is passed on as a success with a null asset, so it advances the same
            // counter.
            LoadAssetSuccess(assetName, null, 0f, userdata);
        }

        private void LoadAssetSuccess(string assetName, object asset, float duration, object userData)
        {
            loadSuccessCount++;
            // Example: with 3 assets, the third answer makes loadSuccessCount 3 and completes.
            if (resourceCount != 0 && loadSuccessCount == resourceCount)
            {
                Complete();
            }

        }

        private void Complete()
        {
            // Only a flag; the state change waits for OnUpdate.
            loadComplete = true;
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            loadSuccessCount = 0;
            resourceCount = 0;
            loadComplete = false;
            // Removing "bundle" keeps a stale name from being reused; the hall, login and download
            // procedures each write a new one before entering again.
            procedureOwner.RemoveData("bundle");
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (loadComplete)
            {           
                ChangeState<ProcedureGame>(procedureOwner);
            }
        }
    }
}
