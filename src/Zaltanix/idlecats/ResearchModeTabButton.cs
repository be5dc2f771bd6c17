namespace zaltanix.idlecats
{
    /// <summary>A tab of the research popup's modes (how many levels a click buys); its index is the mode.</summary>
    public class ResearchModeTabButton : RadioButton
    {
        public UnityEngine.GameObject selectedFrame;

        public void Show()
        {
            gameObject.SetActive(true);
        }

        private void Update()
        {
            if (selectedFrame != null && selectedFrame.activeSelf != isSelected)
            {
                selectedFrame.SetActive(isSelected);
            }
        }
    }
}
