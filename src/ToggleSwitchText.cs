/*
 * Shows OnText while the toggle is on and OffText while it is off.
 */
using UnityEngine;
using UnityEngine.UI;
    
public class ToggleSwitchText : MonoBehaviour
    {
        [SerializeField]
        private Toggle Toggle;

        [SerializeField]
        private Text OnText;
        
        [SerializeField]
        private Text OffText;

        void Awake()
        {
            Toggle?.onValueChanged.AddListener(ToggleValueOnChange);
            // Applies the current state once at Awake, because the listener only runs on later
            // changes.
            ToggleValueOnChange(Toggle.isOn);
        }

        private void ToggleValueOnChange(bool b)
        {
            OnText.gameObject.SetActive(b);
            OffText.gameObject.SetActive(!b);
        }
}
