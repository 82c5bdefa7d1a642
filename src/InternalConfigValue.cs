using BepInEx;
using Configgy;
using UnityEngine;

namespace Follower
{
    /// <summary>
    /// Configuration element that holds its value internally without showing it in the menu.
    /// Does not create new elements. Does not refresh anything when the value changes.
    /// </summary>
    /// <typeparam name="T">value type</typeparam>
    public class InternalConfigValue<T> : ConfigValueElement<T>
    {
        public InternalConfigValue(T defaultValue) : base(defaultValue) { }

        /// <summary>
        /// Left empty so no control is added to the settings menu; the value is still kept in the
        /// mod's configuration through the base class.
        /// </summary>
        protected override void BuildElementCore(ConfiggableAttribute attribute, RectTransform rect) { }
        /// <summary>
        /// Empty because there is no on-screen control to update when the value changes.
        /// </summary>
        protected override void RefreshElementValueCore() { }
    }
}
