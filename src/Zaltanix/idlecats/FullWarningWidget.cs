/*
 * Shows and hides a warning icon button, and reports each click to one registered callback. The
 * callback receives the widget itself, so a shared handler can tell widgets apart, for example by
 * typeIndex. Show and Hide do nothing when isShown already matches. ForceHide skips that check, so
 * it also deactivates an object that starts active while isShown still holds its default false.
 */
using UnityEngine;
using UnityEngine.UI;

namespace zaltanix.idlecats{

    public class FullWarningWidget : BasicButton{
        public delegate void OnFullWarningWidgetClick(FullWarningWidget fullWarningWidget);

        public int typeIndex;
        public Image warningIcon;

        public bool isShown {get; private set;}

        private OnFullWarningWidgetClick _clickCallback;

        public void SetClickCallback(OnFullWarningWidgetClick newClickCallback){
            _clickCallback = newClickCallback;
        }

        public void Show(){
            if(isShown){
                return;
            }
            isShown = true;
            gameObject.SetActive(true);
        }

        public void Hide(){
            if(!isShown){
                return;
            }
            ForceHide();
        }
        
        public void ForceHide () {
            isShown = false;
            gameObject.SetActive(false);
        }

        public void OnFullWarningWidgetButtonClick () {
            // With no callback registered, the click is dropped.
            if(_clickCallback != null){
                _clickCallback(this);
            }
        }
    }
}
