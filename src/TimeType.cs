/*
 * Selects a time format; members are 0 to 3 in order.
 */
using GameFramework.Event;
using Main;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Button = UnityEngine.UI.Button;

public enum TimeType
{
    ymd,
    ymdhms,
    hms,
    dhms,
}
