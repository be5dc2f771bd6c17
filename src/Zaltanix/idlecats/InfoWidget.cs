/*
 * A menu whose click blocker turns on when its in-animation starts and off when its out-animation
 * starts. Clicking the blocker calls the inherited Hide. Neither hook does anything when no
 * blocker is assigned.
 */
using TMPro;
using UnityEngine;

namespace zaltanix.idlecats{
    
    public class InfoWidget : IdleCatsBasicMenu{

        public TextMeshProUGUI label;
        public GameObject clickBlocker;

       public void OnInAnimationStart(){
            if(clickBlocker != null){
                clickBlocker.SetActive(true);
            }
        }

        public void OnOutAnimationStart(){
            if(clickBlocker != null){
                clickBlocker.SetActive(false);
            }
        }

        public void OnClickBlockerClick () {
            Hide();
        }
    }
}
