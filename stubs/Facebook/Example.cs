// Stand-in for the Facebook SDK example scaffolding (Facebook.Unity.Example): ConsoleBase, MenuBase and Constants.
// No IMGUI is drawn: the host presses a menu button by its label with Press and fills a text field with Type.
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example
{
    public static class Constants
    {
        public static bool IsMobile => Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public class ConsoleBase : MonoBehaviour
    {
        public string LastResponse { get; protected set; } = string.Empty;
        public string Status { get; protected set; } = "Ready";
    }

    public abstract class MenuBase : ConsoleBase
    {
        string pressed;
        readonly Dictionary<string, string> typed = new Dictionary<string, string>();

        protected abstract void GetGui();

        public void Press(string label) { pressed = label; try { GetGui(); } finally { pressed = null; } }
        public void Type(string label, string text) => typed[label] = text;

        protected bool Button(string label) => label == pressed;

        protected void LabelAndTextField(string label, ref string text)
        {
            if (typed.TryGetValue(label, out var t)) text = t;
        }

        protected void HandleResult(IResult result)
        {
            if (result == null) { LastResponse = "Null Response"; Status = "Error"; }
            else if (!string.IsNullOrEmpty(result.Error)) { LastResponse = result.Error; Status = "Error"; }
            else if (result.Cancelled) { LastResponse = result.RawResult; Status = "Cancelled"; }
            else { LastResponse = result.RawResult; Status = "Success"; }
            Debug.Log(Status + " - " + LastResponse);
        }
    }
}
