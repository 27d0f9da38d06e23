/*
 * A global UnityEvent that styled components subscribe to, so that one InvokeOnStyleChanged call
 * makes every registered component restyle itself.
 */
#pragma warning disable 0649

using UnityEngine.Events;

namespace Brimedor.Style
{
    using UnityEngine;

    public static class StyleManager
    {
        public const string OnStyleChanged = "OnStyleChanged";

        [Tooltip("This event is invoked every time a style is changed.")]
        public static UnityEvent StyleChanged = new UnityEvent();

        public static void InvokeOnStyleChanged()
        {
            if (StyleChanged != null)
            {
                StyleChanged.Invoke();
            }
        }

        /// <summary>
        /// Removing before adding leaves a component with a single listener however often it
        /// registers. The immediate OnStyleChanged call styles the component at registration
        /// instead of waiting for the next event.
        /// </summary>
        public static void AddOnStyleChangedEvent(IStyled styled)
        {
            StyleChanged.RemoveListener(styled.OnStyleChanged);
            StyleChanged.AddListener(styled.OnStyleChanged);
            styled.OnStyleChanged();
        }
    }
}
