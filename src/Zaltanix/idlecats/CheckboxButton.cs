using UnityEngine;

namespace zaltanix.idlecats
{
    /// <summary>A button with a check mark: Select shows the mark, Deselect hides it.</summary>
    public class CheckboxButton : BasicButton
    {
        public GameObject checkMark;

        public bool isSelected { get; private set; }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Select()
        {
            isSelected = true;
            checkMark.SetActive(true);
        }

        public void Deselect()
        {
            isSelected = false;
            checkMark.SetActive(false);
        }
    }
}
