using UnityEngine;

namespace MaterialUI
{
    /// <summary>
    /// Observe() is the Framework artillery attribute which represents a specialized Assertion to be
    /// evaluated against the Unity Inspector tool.
    /// 
    /// Properties attached to this Observe attribute will be scanned by the Inspector and will 
    /// emit a message in the event that the Observed condition does not meet specifications.
    /// 
    /// Expectations are simply a system.Func() which returns a bool.
    /// </summary>
    public class ObserveAttribute : PropertyAttribute
    {
        /// <summary>
        /// These are callback names in the order given. With no arguments, params yields an empty
        /// array, not null.
        /// </summary>
        public string[] callbackNames;
        public ObserveAttribute(params string[] callbackNames)
        {
            this.callbackNames = callbackNames;
        }
    }
}
