// Replacement for UnityGameFramework's UI component, UI forms and form logic, written from their callers.
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework;
using GameFramework.Event;
using GameFramework.ObjectPool;
using GameFramework.Resource;
using GameFramework.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityGameFramework.Runtime
{
    public sealed class UIComponent : MonoBehaviour
    {
        private readonly List<UIGroup> m_UIGroups = new List<UIGroup>();
        private readonly HashSet<int> m_LoadingSerialIds = new HashSet<int>();
        private int m_Serial;

        private static ObjectPool<UIManager.UIFormInstanceObject> InstancePool
        {
            get { return FindObjectOfType<ObjectPoolComponent>().GetObjectPool<UIManager.UIFormInstanceObject>(); }
        }

        // Groups are kept in depth order, so forms of deeper groups are listed later.
        public bool AddUIGroup(string uiGroupName, int depth)
        {
            if (GetUIGroup(uiGroupName) != null)
            {
                return false;
            }

            GameObject root = new GameObject("UI Group - " + uiGroupName);
            root.transform.SetParent(transform, false);
            m_UIGroups.Insert(m_UIGroups.Count(group => group.Depth <= depth), new UIGroup(uiGroupName, depth, root.transform));
            return true;
        }

        public IUIGroup GetUIGroup(string uiGroupName)
        {
            return m_UIGroups.Find(group => group.Name == uiGroupName);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, null, null);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, object userData)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, userData, null);
        }

        public int OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData)
        {
            // pauseCoveredUIForm is ignored here, and this stub never pauses or refreshes covered
            // forms; UnityGameFramework keeps the flag so that the group can pause forms it
            // covers.
            return OpenUIForm(uiFormAssetName, uiGroupName, userData, null);
        }

        // The callback runs once that form has opened.
        public int OpenUIForm(string uiFormAssetName, string uiGroupName, Action<IUIForm> openUIFormCallback)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, null, openUIFormCallback);
        }

        // A free pooled instance of the asset opens at once; otherwise the prefab loads and opens on a later frame.
        private int OpenUIForm(string uiFormAssetName, string uiGroupName, object userData, Action<IUIForm> openUIFormCallback)
        {
            UIGroup uiGroup = (UIGroup)GetUIGroup(uiGroupName) ?? throw new ArgumentException("No UI group '" + uiGroupName + "'.");
            int serialId = ++m_Serial;
            UIManager.UIFormInstanceObject instanceObject = InstancePool.Spawn(uiFormAssetName);
            if (instanceObject != null)
            {
                Open(((GameObject)instanceObject.Target).transform.GetComponent<UIForm>(), serialId, uiFormAssetName, uiGroup, userData, false, openUIFormCallback);
                return serialId;
            }

            m_LoadingSerialIds.Add(serialId);
            FindObjectOfType<ResourceComponent>().LoadAsset(uiFormAssetName, new LoadAssetCallbacks(
                (assetName, asset, duration, data) =>
                {
                    // A form closed while it was loading is not created.
                    if (!m_LoadingSerialIds.Remove(serialId))
                    {
                        return;
                    }

                    GameObject instance = (GameObject)Object.Instantiate((GameObject)asset);
                    UIForm uiForm = instance.AddComponent<UIForm>();
                    uiForm.Logic = instance.transform.GetComponent<UIFormLogic>();
                    uiForm.Logic.UIForm = uiForm;
                    InstancePool.Register(new UIManager.UIFormInstanceObject(uiFormAssetName, instance, target => Destroy((GameObject)target)), true);
                    Open(uiForm, serialId, uiFormAssetName, uiGroup, userData, true, openUIFormCallback);
                },
                (assetName, status, errorMessage, data) =>
                {
                    // A failed load is only logged here; UnityGameFramework fires an open-failure
                    // event instead and throws when nothing handles it.
                    m_LoadingSerialIds.Remove(serialId);
                    Log.Error("Can not open UI form '{0}': {1}", assetName, errorMessage);
                }));
            return serialId;
        }

        private void Open(UIForm uiForm, int serialId, string uiFormAssetName, UIGroup uiGroup, object userData, bool isNewInstance, Action<IUIForm> openUIFormCallback)
        {
            uiForm.SerialId = serialId;
            uiForm.UIFormAssetName = uiFormAssetName;
            uiForm.UIGroup = uiGroup;
            uiForm.transform.SetParent(uiGroup.Root, false);
            uiForm.gameObject.SetActive(true);
            uiGroup.UIForms.Add(uiForm);
            if (isNewInstance)
            {
                uiForm.Logic.OnInit(userData);
            }

            uiForm.OnOpen(userData);
            OpenUIFormSuccessEventArgs e = ReferencePool.Acquire<OpenUIFormSuccessEventArgs>();
            e.UIForm = uiForm;
            GameFrameworkEntry.GetModule<EventManager>().Fire(this, e);
            openUIFormCallback?.Invoke(uiForm);
        }

        public void CloseUIForm(int serialId)
        {
            // An id that is neither loading nor open does nothing here, since the null form is
            // dropped by the check below; UnityGameFramework throws for such an id.
            if (!m_LoadingSerialIds.Remove(serialId))
            {
                CloseUIForm(GetUIForm(serialId), null);
            }
        }

        public void CloseUIForm(UIForm uiForm)
        {
            CloseUIForm(uiForm, null);
        }

        // The instance goes inactive and back to the object pool; a form that is not open is left alone.
        public void CloseUIForm(UIForm uiForm, object userData)
        {
            // A null form or one not in its group is ignored here, where UnityGameFramework
            // throws.
            if (uiForm == null || !((UIGroup)uiForm.UIGroup).UIForms.Remove(uiForm))
            {
                return;
            }

            uiForm.OnClose(false, userData);
            uiForm.gameObject.SetActive(false);
            InstancePool.Unspawn(uiForm.gameObject);
            CloseUIFormCompleteEventArgs e = ReferencePool.Acquire<CloseUIFormCompleteEventArgs>();
            e.UIForm = uiForm;
            GameFrameworkEntry.GetModule<EventManager>().Fire(this, e);
        }

        public void CloseAllLoadedUIForms()
        {
            foreach (UIForm uiForm in GetAllLoadedUIForms())
            {
                CloseUIForm(uiForm, null);
            }
        }

        public UIForm[] GetAllLoadedUIForms()
        {
            return m_UIGroups.SelectMany(group => group.UIForms).ToArray();
        }

        public UIForm GetUIForm(int serialId)
        {
            return GetAllLoadedUIForms().FirstOrDefault(uiForm => uiForm.SerialId == serialId);
        }

        public UIForm GetUIForm(string uiFormAssetName)
        {
            return GetAllLoadedUIForms().FirstOrDefault(uiForm => uiForm.UIFormAssetName == uiFormAssetName);
        }

        private sealed class UIGroup : IUIGroup
        {
            public UIGroup(string name, int depth, Transform root)
            {
                Name = name;
                Depth = depth;
                Root = root;
            }

            public readonly List<UIForm> UIForms = new List<UIForm>();

            public string Name { get; }

            public int Depth { get; }

            public Transform Root { get; }

            public IUIForm GetUIForm(string uiFormAssetName)
            {
                return UIForms.Find(uiForm => uiForm.UIFormAssetName == uiFormAssetName);
            }
        }
    }

    public sealed class UIForm : MonoBehaviour, IUIForm
    {
        public int SerialId { get; internal set; }

        public string UIFormAssetName { get; internal set; }

        public IUIGroup UIGroup { get; internal set; }

        public UIFormLogic Logic { get; internal set; }

        public object Handle
        {
            get { return gameObject; }
        }

        public void OnOpen(object userData)
        {
            Logic.OnOpen(userData);
        }

        public void OnClose(bool isShutdown, object userData)
        {
            Logic.OnClose(isShutdown, userData);
        }
    }

    public abstract class UIFormLogic : MonoBehaviour
    {
        public UIForm UIForm { get; internal set; }

        protected internal virtual void OnInit(object userData)
        {
        }

        protected internal virtual void OnOpen(object userData)
        {
        }

        protected internal virtual void OnClose(bool isShutdown, object userData)
        {
        }
    }
}
