// Stand-in of the MaterialUI plug-in: ScreenView, DialogManager with its alert and progress dialogs,
// MaterialRadio, MaterialButton and GetAddComponent, with the members the scripts use. The host reads
// DialogManager.Open and presses the alerts' buttons. Not the plug-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MaterialUI
{
    public static class GameObjectExtensions
    {
        public static T GetAddComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        }
    }

    /// <summary>Its child objects are the screens; the active one is shown.</summary>
    public class ScreenView : MonoBehaviour
    {
        readonly Stack<GameObject> history = new Stack<GameObject>();

        IEnumerable<GameObject> Screens
        {
            get { return Enumerable.Range(0, transform.childCount).Select(i => transform.GetChild(i).gameObject); }
        }

        GameObject Current { get { return Screens.FirstOrDefault(s => s.activeSelf); } }

        public void Transition(string screenName)
        {
            var current = Current;
            var target = Screens.FirstOrDefault(s => s.name == screenName);
            if (target == null || target == current) return;
            target.SetActive(true);
            if (current == null) return;
            history.Push(current);
            current.SetActive(false);
        }

        public void Back()
        {
            if (history.Count == 0) return;
            var previous = history.Pop();
            var current = Current;
            previous.SetActive(true);
            if (current != null) current.SetActive(false);
        }
    }

    public static class DialogManager
    {
        internal static readonly List<object> open = new List<object>();

        /// <summary>The open dialogs, oldest first (DialogAlert and DialogProgress).</summary>
        public static IReadOnlyList<object> Open { get { return open; } }

        public static DialogAlert ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText,
            string titleText = null, object icon = null, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
        {
            var alert = CreateAlert();
            alert.Initialize(bodyText, onAffirmativeButtonClicked, affirmativeButtonText, titleText, icon, onDismissiveButtonClicked, dismissiveButtonText);
            alert.ShowModal();
            return alert;
        }

        /// <summary>
        /// Only bodyText is kept: titleText, icon and startStationaryAtMin are ignored and no
        /// indicator runs, whereas the plug-in shows the title and icon and animates the circle.
        /// </summary>
        public static DialogProgress ShowProgressCircular(string bodyText, string titleText = null, object icon = null, bool startStationaryAtMin = false)
        {
            var progress = new DialogProgress { bodyText = bodyText };
            open.Add(progress);
            return progress;
        }

        public static DialogAlert CreateAlert() { return new DialogAlert(); }
    }

    public class DialogAlert
    {
        public string bodyText { get; private set; }
        public string affirmativeButtonText { get; private set; }
        public string dismissiveButtonText { get; private set; }
        Action onAffirmative, onDismissive;

        /// <summary>
        /// titleText and icon are not kept anywhere, so nothing about the alert's header can be
        /// read back; the plug-in shows them at the top of the dialog.
        /// </summary>
        public void Initialize(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText,
            string titleText = null, object icon = null, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
        {
            this.bodyText = bodyText;
            this.affirmativeButtonText = affirmativeButtonText;
            this.dismissiveButtonText = dismissiveButtonText;
            onAffirmative = onAffirmativeButtonClicked;
            onDismissive = onDismissiveButtonClicked;
        }

        public void ShowModal() { DialogManager.open.Add(this); }

        public void Hide() { DialogManager.open.Remove(this); }

        /// <summary>Closes the dialog, then runs the button's action.</summary>
        public void AffirmativeButtonClicked()
        {
            Hide();
            if (onAffirmative != null) onAffirmative();
        }

        public void DismissiveButtonClicked()
        {
            Hide();
            if (onDismissive != null) onDismissive();
        }
    }

    public class DialogProgress
    {
        public string bodyText { get; internal set; }

        public void Hide() { DialogManager.open.Remove(this); }
    }

    public class MaterialRadio : MonoBehaviour
    {
        public bool isOn { get; private set; }
        public void TurnOn() { isOn = true; }
        public void TurnOff() { isOn = false; }
    }

    public class MaterialButton : MonoBehaviour
    {
        public Color iconColor { get; set; }
        public Color textColor { get; set; }
    }
}
