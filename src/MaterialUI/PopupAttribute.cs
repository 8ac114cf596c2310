using System.Collections.Generic;
using UnityEngine;

namespace MaterialUI
{
    /// <summary>
    /// Popup() is the Framework artillery attribute which represents a Selction list which is 
    /// rendered in the Unity Inspector panel. 
    /// 
    /// The List contains elements of similar types, not nessesarily the exact same type. Therefore
    /// lists of Different Material Headers, Shadow Types, and other MaterialUI enumerated types 
    /// are accepted and rendered accordingly. 
    /// 
    /// In most cases, this attribute will be attached to variables which represent that respective
    /// list type.
    /// </summary>
    public class PopupAttribute : PropertyAttribute
    {
        /// <summary>
        /// These are the options shown, in the order given. Being object[], the entries may mix
        /// enum and other types. With no arguments, this is an empty array.
        /// </summary>
        public object[] list;

        public PopupAttribute(params object[] list)
        {
            this.list = list;
        }
    }
}
