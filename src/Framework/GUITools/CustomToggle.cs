/*
 * Toggle that keeps a target GameObject active exactly while it is on, and fires an extra event on
 * clicks that leave it on.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace DorreMex.Framework.GUITools
{
    public class CustomToggle : Toggle
    {
        public GameObject TargetObject;

        [SerializeField]
        public UnityEvent onClickEvent;
        
        protected override void Awake()
        {
            TargetObject.SetActive(isOn);
            onValueChanged.AddListener(EnableObject);
        }

        public override void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // The base click runs first, so isOn already holds the new state.
            base.OnPointerClick(eventData);
            if(isOn)
                onClickEvent.Invoke();
        }

        void EnableObject(bool val)
        {
            TargetObject.SetActive(val);
        }
    }
}
