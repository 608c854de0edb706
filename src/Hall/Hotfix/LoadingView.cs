/*
 * Runs a loading-screen form that shows progress on a slider and a number text. Opening resets
 * both to zero; when there is no userData, it starts a two-second tween that climbs to 99.
 * Download progress events set the real value instead. A loading-value event closes the form
 * through the UI manager, and SlidComplete sets the display to full.
 */
using System;
using DG.Tweening;
using Main;
using Main.Hotfix;
using UnityEngine;
using UnityEngine.UI;
using Canvas = UnityEngine.Canvas;

namespace Hall.Hotfix
{
    
    public class LoadingView : UGuiForm
    {
        [SerializeField]
        public Slider slider;

        [SerializeField]
        protected Text numTxt;
        
        private float loadingTime=2f;
        
        protected override void OnInit(object userData)
        {
            m_IsAni = false;
            base.OnInit(userData);
            // Puts the canvas on the "Line" sorting layer so the form draws by that layer's order.
            // The layer must exist in the project's sorting layers.
            transform.GetComponent<Canvas>().sortingLayerName = "Line";
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            slider.value = 0;
            numTxt.text = "0";
            if (userData == null)
            {
                StartSlid();
            }
        }

        protected override void AddMsgEvent()
        {
            base.AddMsgEvent();
            GameEntry.Event.Subscribe(LoadingValueEventArgs.EventId, CloseEventCallback);
            GameEntry.Event.Subscribe(DownLoadEventArgs.EventId, SetProgressValue);
        }
        
        
        protected override void RemoveMsgEvent()
        {
            base.RemoveMsgEvent();
            GameEntry.Event.Unsubscribe(LoadingValueEventArgs.EventId, CloseEventCallback);
            GameEntry.Event.Unsubscribe(DownLoadEventArgs.EventId, SetProgressValue);
        }
        
        
        #region MsgEventCallBack
   

        public void SetProgressValue(object sender, GameFramework.Event.GameEventArgs args)
        {
            DownLoadEventArgs e = args as DownLoadEventArgs;
            if (e != null)
            {
                slider.value = e.Progress;
                // Progress is a 0 to 1 fraction. For example, 0.423 shows 43%, because Ceil rounds
                // up.
                numTxt.text = $"{Mathf.Ceil(e.Progress*100)}%";
            }
           
        }

    
        #endregion
        
        #region

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
        }

        #endregion


        void CloseEventCallback(object sender, GameFramework.Event.GameEventArgs e)
        {
            GameEntry.UI.CloseUIForm(UIForm.SerialId);
        }
        
        

        public void StartSlid()
        {
            // The tween runs from 0 to 99 over loadingTime. The text shows the raw float and the
            // slider divides it by 100, so the slider stops at 0.99 until SlidComplete sets it to
            // 1.
            DOTween.To((value)=>
            {
                numTxt.text = value.ToString();
                slider.value = value / 100;
            } , 0, 99, loadingTime).OnComplete(() =>
            {
                
            });
        }


        public virtual void SlidComplete()
        {
            slider.value = 1;
            numTxt.text = "100";
        }

    }
}
