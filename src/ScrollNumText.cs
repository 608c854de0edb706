/*
 * Animates a Text from one number to another with two decimals, putting a string before the number
 * (ScrollNum) or after it (ScrollNumEnd). Calls queue instead of interrupting: each new tween
 * first waits for what remains of the previous one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ScrollNumText : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private Text numText;

    #endregion


    /// <summary>
    /// The latest sequence. A started sequence takes no more tweens, so every call puts its tween in a
    /// new sequence that first waits for what is left of this one.
    /// </summary>
    private Sequence scrollSequence;
    void Awake()
    {
        scrollSequence = DOTween.Sequence();
        // Autokill is off so this first, empty sequence can still report Duration and Elapsed to
        // the first call.
        scrollSequence.SetAutoKill(false);

        if (numText == null)
        {
            numText = transform.GetComponent<Text>();
        }
    }

    public void ScrollNum(float startNum, float endNum, float time = 1.0f, string format = "")
    {
        if (numText == null) return;
        if (startNum == endNum)
        {
            numText.text = string.Format("{0}{1}", format, endNum);
            return;
        }
        
        // Example: a previous 1 s scroll that is 0.3 s in leaves 0.7, so this tween starts after a
        // 0.7 s wait.
        scrollSequence = DOTween.Sequence().AppendInterval(scrollSequence.Duration() - scrollSequence.Elapsed());
        scrollSequence.Append(DOTween.To((value) =>
         {
             var t = value.ToString("F2");
             numText.text = string.Format("{0}{1}", format, t);
         }, startNum, endNum, time));
    }

    public void ScrollNumEnd(float startNum, float endNum, float time = 1.0f, string format = "")
    {
        if (numText == null) return;
        if (startNum == endNum)
        {
            // Here the string follows the number, so 12.5 with "%" shows 12.5%.
            numText.text = string.Format("{0}{1}", endNum, format);
            return;
        }

        scrollSequence = DOTween.Sequence().AppendInterval(scrollSequence.Duration() - scrollSequence.Elapsed());
        scrollSequence.Append(DOTween.To((value) =>
        {
            var t = value.ToString("F2");
            numText.text = string.Format("{0}{1}", t, format);
        }, startNum, endNum, time));
    }
}
