/*
 * UI form that writes a tip string into its Text, and skips the write when that Text is unassigned
 * or destroyed.
 */
using GameFramework;
using Main;
using Main.Hotfix;
using UnityEngine;
using UnityEngine.UI;

namespace Hall.Hotfix
{
    public class TipTextView : UGuiForm
    {
        public Text msgText;


    public void ShowTips(string msg)
        {
            if (msgText)
            {
                msgText.text = msg;
            }
        }

      
    }
}
