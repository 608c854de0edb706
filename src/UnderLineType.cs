/*
 * Selects underline position: Bottom is 0, Center is 1.
 */
using GameFramework.Event;
using Main;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Button = UnityEngine.UI.Button;

public enum UnderLineType
{
    Bottom,
    Center,
}
