/*
 * Pins the Scrollbar on the same GameObject to a fixed handle size, setting it again on Awake, on
 * every value change and each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorreMex.Framework.GUITools
{
    public class ScrollbarHandleSizeHack : MonoBehaviour
    {
        public float m_ForcedSize;
        Scrollbar m_Scrollbar;

        public void Awake()
        {
            m_Scrollbar = GetComponent<Scrollbar>();
            m_Scrollbar.onValueChanged.AddListener(OnValueChanged);
            OnValueChanged(0);
        }

        public void OnEnable()
        {
            OnValueChanged(0);
        }

        void OnValueChanged(float f)
        {
            m_Scrollbar.size = m_ForcedSize;
        }
    }
}
