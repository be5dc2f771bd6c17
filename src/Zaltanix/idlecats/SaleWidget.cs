/*
 * Displays a sale item's icon, rarity, name and description by copying each value straight into
 * its UI element, and shows or hides itself by toggling its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace zaltanix.idlecats
{
    public class SaleWidget : MonoBehaviour
    {
        public Image icon;
        public TextMeshProUGUI rarityLabel;
        public TextMeshProUGUI nameLabel;
        public TextMeshProUGUI descriptionLabel;

        public void SetIcon(Sprite newIcon)
        {
            icon.sprite = newIcon;
        }

        public void SetRarity(string rarity)
        {
            rarityLabel.text = rarity;
        }

        public void SetName(string name)
        {
            nameLabel.text = name;
        }

        public void SetDescription(string description)
        {
            descriptionLabel.text = description;
        }

        public void Show()
        {
            // Show and Hide only toggle activity, so values set earlier stay on the labels between
            // calls.
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
