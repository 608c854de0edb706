// Stand-in for the Unity player's screen and pointer: prints the open forms as text and clicks a button by name.
using System.IO;
using System.Linq;
using GameFramework;
using GameFramework.Procedure;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace Player
{
    public static class PlayerScreen
    {
        /// <summary>
        /// The current procedure, each open form with its group and serial id, and under each the active Texts,
        /// Sliders and Toggles with their values.
        /// </summary>
        public static void Print(TextWriter writer)
        {
            ProcedureBase procedure = GameFrameworkEntry.GetModule<IProcedureManager>().CurrentProcedure;
            writer.WriteLine("procedure: " + (procedure == null ? "none" : procedure.GetType().Name));
            foreach (UIForm form in Main.GameEntry.UI.GetAllLoadedUIForms())
            {
                writer.WriteLine("form: {0} group={1} serial={2}", form.UIFormAssetName, form.UIGroup.Name, form.SerialId);
                foreach (Text text in form.GetComponentsInChildren<Text>(false))
                {
                    writer.WriteLine("  text {0}: {1}", text.name, text.text);
                }
                foreach (Slider slider in form.GetComponentsInChildren<Slider>(false))
                {
                    writer.WriteLine("  slider {0}: {1}", slider.name, slider.value);
                }
                foreach (Toggle toggle in form.GetComponentsInChildren<Toggle>(false))
                {
                    writer.WriteLine("  toggle {0}: {1}", toggle.name, toggle.isOn);
                }
            }
        }

        /// <summary>
        /// Pointer down, up and click on the first active button of that name in an open form.
        /// </summary>
        public static bool Click(string name)
        {
            Button button = Main.GameEntry.UI.GetAllLoadedUIForms()
                .SelectMany(form => form.GetComponentsInChildren<Button>(false))
                .FirstOrDefault(b => b.name == name);
            if (button == null)
            {
                return false;
            }
            PointerEventData eventData = new PointerEventData(null);
            button.OnPointerDown(eventData);
            button.OnPointerUp(eventData);
            button.OnPointerClick(eventData);
            return true;
        }
    }
}
