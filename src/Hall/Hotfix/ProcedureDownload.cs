/*
 * Downloads, one after another, the resource groups that ProcedureLoading stored in the procedure
 * data, and reports byte progress while it runs. OnEnter takes the group list, sums the compressed
 * bytes still missing into needUpdate and starts the first group. OnUpdateResourcesComplete then
 * drops each finished group and starts the next. The four resource update events keep one
 * UpdateLengthData entry per resource in m_UpdateLengthData, and each change recomputes progress
 * through RefreshProgress. After the last group, its name is stored under "bundle" and OnUpdate
 * switches back to ProcedureLoading, which reads that name again.
 */
using UnityGameFramework.Runtime;
using GameFramework;
using GameFramework.Procedure;
using System.Collections.Generic;
using GameFramework.Resource;
using GameFramework.Fsm;
using GameFramework.Event;
using System.Linq;

namespace Hall.Hotfix
{
    public class ProcedureDownload : ProcedureBase
    {
        /// <summary>
        /// Set by OnUpdateResourcesComplete once no group is left. OnUpdate acts on it, so the
        /// state change happens in the procedure update and not inside the download callback.
        /// </summary>
        bool downloadComplete;
        bool enterHall;

        List<IResourceGroup> resourceGroups;
        int updateSuccessCount;

        long needUpdate;
        long updateCount;
        IFsm<IProcedureManager> m_procedureOwner;

        /// <summary>
        /// This weight is not read.
        /// </summary>
        readonly float downloadWeight = 0.6f;

        /// <summary>
        /// One entry per resource whose start event arrived, holding the bytes counted for it so
        /// far. RefreshProgress sums these lengths, and OnLeave clears the list.
        /// </summary>
        readonly List<Main.ProcedureResourcesUpdate.UpdateLengthData> m_UpdateLengthData = new List<Main.ProcedureResourcesUpdate.UpdateLengthData>();
        

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            enterHall = false;
            downloadComplete = false;
            m_procedureOwner = procedureOwner;
            updateSuccessCount = 0;

            Main.GameEntry.Event.Subscribe(ResourceUpdateStartEventArgs.EventId, OnResourceUpdateStart);
            Main.GameEntry.Event.Subscribe(ResourceUpdateChangedEventArgs.EventId, OnResourceUpdateChanged);
            Main.GameEntry.Event.Subscribe(ResourceUpdateSuccessEventArgs.EventId, OnResourceUpdateSuccess);
            Main.GameEntry.Event.Subscribe(ResourceUpdateFailureEventArgs.EventId, OnResourceUpdateFailure);

            // The cast needs a List<IResourceGroup> under the key made from the interface's full
            // type name, the same key ProcedureLoading writes. The list object is kept and shrinks
            // as groups finish.
            resourceGroups = (List<IResourceGroup>)procedureOwner.GetData<VarObject>(typeof(IResourceGroup).ToString()).Value;

            needUpdate = 0; 
            updateCount = 0;
            // Counts only what is still missing. Example: group A with 500 total and 200 ready
            // compressed bytes, plus group B with 300 total and 0 ready, give needUpdate 600, the
            // denominator in RefreshProgress.
            resourceGroups.ForEach((group) => { needUpdate += group.TotalCompressedLength - group.ReadyCompressedLength;
                updateCount += group.TotalCount - group.ReadyCount;
            });

            // Only the first group starts here. Each later one is started from
            // OnUpdateResourcesComplete, so groups download in list order.
            Main.GameEntry.Resource.UpdateResources(this.resourceGroups[0].Name, this.OnUpdateResourcesComplete);
            procedureOwner.RemoveData(typeof(IResourceGroup).ToString());
        }

        private void OnResourceUpdateFailure(object sender, GameEventArgs e)
        {
            ResourceUpdateFailureEventArgs ne = (ResourceUpdateFailureEventArgs)e;
            // Earlier attempts are retried without a log; only the last allowed attempt is logged.
            if (ne.RetryCount >= ne.TotalRetryCount)
            {
                Log.Error("Update resource '{0}' failure from '{1}' with error message '{2}', retry count '{3}'.", ne.Name, ne.DownloadUri, ne.ErrorMessage, ne.RetryCount.ToString());
            }

            for (int i = 0; i < m_UpdateLengthData.Count; i++)
            {
                // Dropping the entry takes its bytes out of the sum, so the reported progress can
                // fall after a failure.
                if (m_UpdateLengthData[i].Name == ne.Name)
                {
                    m_UpdateLengthData.Remove(m_UpdateLengthData[i]);
                    RefreshProgress();
                    break;
                }
            }
           
        }

        private void OnResourceUpdateSuccess(object sender, GameEventArgs e)
        {
            ResourceUpdateSuccessEventArgs ne = (ResourceUpdateSuccessEventArgs)e;
            for (int i = 0; i < m_UpdateLengthData.Count; i++)
            {
                if(m_UpdateLengthData[i].Name == ne.Name)
                {
                    // The finished size replaces the partial length, so the resource counts in
                    // full.
                    m_UpdateLengthData[i].Length = ne.CompressedLength;
                    updateSuccessCount++;

                    RefreshProgress();
                    break;
                }
            }
        }


        private void OnResourceUpdateChanged(object sender, GameEventArgs e)
        {
            ResourceUpdateChangedEventArgs ne = (ResourceUpdateChangedEventArgs)e;
            for (int i = 0; i < m_UpdateLengthData.Count; i++)
            {
                if (m_UpdateLengthData[i].Name == ne.Name)
                {
                    // CurrentLength is the running byte count of this resource, so the entry is
                    // overwritten, not added to.
                    m_UpdateLengthData[i].Length = ne.CurrentLength;
                    RefreshProgress();
                    break;
                }
                    
            }
        }

        private void OnResourceUpdateStart(object sender, GameEventArgs e)
        {
            ResourceUpdateStartEventArgs ne = (ResourceUpdateStartEventArgs)e;
            for (int i = 0; i < m_UpdateLengthData.Count; i++)
            {
                // A second start for the same name, such as a retry, resets its count to zero
                // instead of adding a duplicate entry.
                if (m_UpdateLengthData[i].Name == ne.Name)
                {
                    m_UpdateLengthData[i].Length = 0;
                    RefreshProgress();
                    return;
                }
            }
            // Only adds the entry; progress is not recomputed until its first change or success
            // event.
            m_UpdateLengthData.Add(new Main.ProcedureResourcesUpdate.UpdateLengthData(ne.Name));
            
        }

        private void OnUpdateResourcesComplete(IResourceGroup resourceGroup, bool result)
        {
            if (result)
            {
                // Removing the finished group leaves the next one at index 0.
                this.resourceGroups.Remove(resourceGroup);
                if (this.resourceGroups.Count <= 0)
                {
                    VarString bundle = new VarString();
                    bundle.Value = resourceGroup.Name.ToString();
                    // The last finished group's name becomes the bundle name that ProcedureLoading
                    // reads on its next entry.
                    m_procedureOwner.SetData<VarString>("bundle", bundle);
                    this.downloadComplete = true;
                }
                else
                {
                    Main.GameEntry.Resource.UpdateResources(this.resourceGroups[0].Name, this.OnUpdateResourcesComplete);
                }
            }
            else
            {
                // On failure no further group starts and downloadComplete stays false, so the
                // procedure stays in this state.
                Log.Error("Update resources {0} complete with errors.", resourceGroup.Name);
            }
        }

      
        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            Variable varHall = procedureOwner.GetData("procedure");
            if (varHall != null)
            {
                string hallProcedureStr = (string)varHall.GetValue();
                if (hallProcedureStr != null && hallProcedureStr == "hall")
                {
                    procedureOwner.RemoveData("procedure");
                }
            }
            base.OnLeave(procedureOwner, isShutdown);
            Main.GameEntry.Event.Unsubscribe(ResourceUpdateStartEventArgs.EventId, OnResourceUpdateStart);
            Main.GameEntry.Event.Unsubscribe(ResourceUpdateChangedEventArgs.EventId, OnResourceUpdateChanged);
            Main.GameEntry.Event.Unsubscribe(ResourceUpdateSuccessEventArgs.EventId, OnResourceUpdateSuccess);
            Main.GameEntry.Event.Unsubscribe(ResourceUpdateFailureEventArgs.EventId, OnResourceUpdateFailure);
            // Resetting here means the next entry starts with an empty length list and a new group
            // list.
            resourceGroups = null;
            m_UpdateLengthData.Clear();
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            if (this.downloadComplete)
            {
                this.ChangeState<ProcedureLoading>(procedureOwner);
            }
            else if (enterHall)
            {
                enterHall = false;
                VarObject hall = new VarObject();
                hall.Value = "hall";
                procedureOwner.SetData<VarObject>("procedure", hall);
                ChangeState<ProcedureHall>(procedureOwner);
            }
        }

        
        void RefreshProgress()
        {
            long currentDownloadSize = 0;
            for (int i = 0; i < m_UpdateLengthData.Count; i++)
            {
                currentDownloadSize += m_UpdateLengthData[i].Length;
            }
            // Example: entries at 150 and 300 bytes with needUpdate 600 give 0.75. If needUpdate
            // is 0, the float division gives NaN or infinity rather than an exception.
            float downloadProgress = (float)currentDownloadSize / needUpdate;
            Main.GameEntry.Event.Fire(null, DownLoadEventArgs.Create(downloadProgress));
        }
    }
}
