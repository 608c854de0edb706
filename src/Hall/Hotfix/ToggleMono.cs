/*
 * Shows OnText while the Toggle is on and OffText while it is off, by listening to the toggle's
 * value changes and matching its current state once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hall.Hotfix
{
    public class ToggleMono : MonoBehaviour
    {
        [SerializeField] private Toggle Toggle;
        [SerializeField] private Text OnText;
        [SerializeField] private Text OffText;

        private void Awake()
        {
            Toggle?.onValueChanged.AddListener(b =>
            {
                OnText.gameObject.SetActive(b);
                OffText.gameObject.SetActive(!b);
            });
            
            // The listener only runs on later changes, so the initial state is applied here.
            OnText.gameObject.SetActive(Toggle.isOn);
            OffText.gameObject.SetActive(!Toggle.isOn);
        }

        private void SetToggleText(bool b)
        {
            OnText.gameObject.SetActive(b);
            OffText.gameObject.SetActive(!b);
        }
    }
}
