/*
 * A clickable checkbox whose checked state is simply whether the check image is enabled; each
 * pointer click flips it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

    public class CheckBoxButton : MonoBehaviour, IPointerClickHandler {
    
        [SerializeField]
        private Image  checkImage;

        public bool Active {
            get { return checkImage.enabled; }
            set { checkImage.enabled = value; }
        }

        public void OnPointerClick(PointerEventData data)
        {
            Active = !Active;
        }
    }
