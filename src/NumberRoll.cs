using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rolls between two stacked Texts. This object's Text shows the old number, and its first child
/// shows the new one and moves with it.
/// </summary>
public class NumberRoll : MonoBehaviour
{
    private Text currentText;
    private Text nextText;

    public float spacing = 50;  //一个位置的距离
    public float speed = 0.5f;  //滚动到下一个位置的速度

    /// <summary>
    /// Sentinel that no real number matches, so the first animated call always rolls.
    /// </summary>
    private int curNum = int.MinValue;  //当前的数字

    /// <summary>
    /// Negative means idle and Update returns early. Zero or more is the elapsed roll time.
    /// </summary>
    float timer = -1f;  //控制当前滚动的时间

    void Awake()
    {
        //获取2个滚动的对象；
        currentText = transform.GetComponent<Text>();
        nextText = transform.GetChild(0).GetComponent<Text>();
    }

    /// <summary>
    /// 设置数字
    /// </summary>
    /// <param name="number">需要设置的数字</param>
    /// <param name="ani">是否有动画</param>
    public void setValue(int number, bool ani = false)
    {
        if (ani)
        {
            if (number == curNum)
            {
                return;
            }
            currentText.text = curNum.ToString();
            nextText.text = number.ToString();
            currentText.transform.SetLocalPositionY(0);
            timer = 0;
        }
        else
        {
            // A non-animated set snaps back to 0 and stops any roll in progress.
            currentText.text = number.ToString();
            currentText.transform.SetLocalPositionY(0);
            timer = -1;
        }

        curNum = number;
    }

    void Update()
    {
        if (timer < 0)
        {
            return;
        }
              

        timer += Time.deltaTime;

        float pos = 0;

        // speed is the duration in seconds of one step. With speed 0.5 and spacing 50,
        // currentText is at y -25 after 0.25 s and stops at -50.
        if(timer >= speed)
        {
            timer = -1;
            pos = spacing;
        }
        else
        {
            pos = (timer / speed) * spacing;
        }

        currentText.transform.SetLocalPositionY(-pos);
    }
}
