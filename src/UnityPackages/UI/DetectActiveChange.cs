using UnityEngine;

namespace UnityPackages.UI
{
    public class DetectActiveChange : MonoBehaviour
    {
        /// <summary>
        /// Is invoked whenever this object is set active.
        /// </summary>
        public event WasSetActiveFlex OnSetActiveFlex;
        /// <summary>
        /// Is invoked whenever this object is set active.
        /// </summary>
        public event WasSetActiveLayout OnSetActiveLayout;
        /// <summary>
        /// Is invoked whenever this object is set inactive.
        /// </summary>
        public event WasSetInactiveFlex OnSetInactiveFlex;
        /// <summary>
        /// Is invoked whenever this object is set inactive.
        /// </summary>
        public event WasSetInactiveLayout OnSetInactiveLayout;

        public delegate void WasSetActiveFlex();
        public delegate void WasSetActiveLayout();
        public delegate void WasSetInactiveFlex();
        public delegate void WasSetInactiveLayout();

        /// <summary>
        /// This also runs when a parent becomes active or the component is enabled. In both cases
        /// activeSelf is true, so the events fire. Flex handlers run before Layout handlers.
        /// </summary>
        private void OnEnable()
        {
            if (gameObject.activeSelf)
            {
                OnSetActiveFlex?.Invoke();
                OnSetActiveLayout?.Invoke();
            }
        }

        /// <summary>
        /// Fires only when this object itself is deactivated. Deactivating a parent, disabling the
        /// component, or destroying an active object leaves activeSelf true, so nothing fires.
        /// </summary>
        private void OnDisable()
        {
            if (!gameObject.activeSelf)
            {
                OnSetInactiveFlex?.Invoke();
                OnSetInactiveLayout?.Invoke();
            }
        }
    }
}
