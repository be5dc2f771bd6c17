/*
 * Shows a text in the menu and hides it again three seconds later.
 */
using System.Collections;
using TMPro;
using UnityEngine;

namespace zaltanix.idlecats{
    
    public class QuestInfoWidget : IdleCatsBasicMenu{

        public TextMeshProUGUI label;
        private Coroutine _waitAndHideCoroutine;

        public void ShowInfo(string text){
            label.text = text;

            // A new text restarts the timer, so an earlier timer cannot hide the new text early.
            if(_waitAndHideCoroutine != null){
                StopCoroutine(_waitAndHideCoroutine);
                _waitAndHideCoroutine = null;
            }
            Show();

            // Coroutines need an active object, so if Show leaves the widget inactive in the
            // hierarchy, it is hidden at once.
            if(gameObject.activeInHierarchy){
                _waitAndHideCoroutine = StartCoroutine(WaitAndHide());
            }else{
                Hide();
            }
        }

        private IEnumerator WaitAndHide(){
            yield return new WaitForSeconds(3f);
            Hide();
        }
    }
}
