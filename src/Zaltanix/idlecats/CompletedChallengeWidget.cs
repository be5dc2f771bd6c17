/*
 * Shows a finished challenge as a scroller cell with a numbered challenge title and the emblem for
 * its tier. The owner calls SetQuestStaticModel before Show, and OnDisable clears it again.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace zaltanix.idlecats
{
	public class CompletedChallengeWidget : MonoBehaviour, IEnhancedScrollerCellView
	{
		public TextMeshProUGUI nameLabel;
		public Image rankIcon;

		[Inject] 
		private IAssetProvider _assetProvider;
		
		public string cellIdentifier
		{
			get
			{
				// The setter discards any value, so the identifier stays fixed.
				return "COMPLETED";
			}

			set {}
		}
		
		public int cellIndex { get; set; }
		public int dataIndex { get; set; }
		public bool active { get; set; }
		public bool isInjected { get; set; }
		
		public QuestStaticModel questStaticModel { get; private set; }

		public void SetQuestStaticModel(QuestStaticModel newQuestStaticModel)
		{
			questStaticModel = newQuestStaticModel;
		}
		
		public void Show()
		{
			gameObject.SetActive(true);

			string[] idParts = questStaticModel.id.Split('_');
			string challengeIndex = string.Empty;
			if (idParts.Length >= 2)
			{
				int index = -1;
				// The second part of the id is read as a zero-based index and shown one higher, so
				// "CHALLENGE_2_1" is titled with 3; if there are fewer than two parts or the part
				// does not parse, the title ends in a space with no number.
				if (int.TryParse(idParts[1], out index) && index > -1)
				{
					index++;
					challengeIndex = index.ToString();
				}
			}
			nameLabel.text = Language.Get("CHALLENGE_0_1", "CHALLENGES") + " " + challengeIndex;

			rankIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>($"icon_emblem_{questStaticModel.group_tier}");
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
		
		private void OnDisable()
		{
			questStaticModel = null;
		}

		public void RefreshCellView()
		{
		}
	}
}
