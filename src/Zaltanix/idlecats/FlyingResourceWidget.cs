/*
 * Animates a pooled reward icon from a world position to the main menu element that matches its
 * type over one second with DOTween, playing spawn and finish effects and sounds. When it arrives
 * it unlocks the gold or gems counter that the claiming code had locked, then returns itself to
 * the widget pool. The booster type unlocks nothing.
 */
using Zaltanix.Core.Game.Utils;
using DG.Tweening;
using UnityEngine;
using Zenject;
using zaltanix.ui;

namespace zaltanix.idlecats
{
	public class FlyingResourceWidget : MonoBehaviour
	{
		public enum eType : int
		{
			GOLD = 0,
			GEMS = 1,
			BOOSTER = 2,
		}

		public eType type;

		public string spawnFxName;
		public ParticleSystem trailFx;
		public string finishFxName;
		
		[Inject] 
		private MusicSystem _musicSystem;
		
		[Inject] 
		private MenuProvider _menuProvider;

		public void Init(Vector3 origin)
		{
			//fx to spawn resource
			if (!string.IsNullOrEmpty(spawnFxName))
			{
				UIPooledParticle spawnFx = WidgetPool.instance.getObject(spawnFxName).GetComponent<UIPooledParticle>();
				spawnFx.transform.position = origin;
				spawnFx.effect.Play();
			}

			_musicSystem.PlayUISound("ui_win_resource");
			
			RectTransform rectTransform = GetComponent<RectTransform>();
			rectTransform.position = origin;

			trailFx.Play();

			MainMenu mainMenu = _menuProvider.GetMenuNow<MainMenu>("MainMenu");
			// Stays at zero if the type matches none of the cases.
			Vector3 target = Vector3.zero;
			switch (type)
			{
				case eType.GOLD:
					target = mainMenu.moneyLabel.transform.position;
					break;
				case eType.GEMS:
					target = mainMenu.gemsLabel.transform.position;
					break;
				case eType.BOOSTER:
					target = mainMenu.boosterInventoryButton.transform.position;
					break;
			}

			// The target and menu are captured by the completion callback, so the finish effect
			// plays where the flight ended.
			rectTransform.DOMove(target, 1f).OnComplete(() =>
			{
				UIPooledParticle finishFx = WidgetPool.instance.getObject(finishFxName).GetComponent<UIPooledParticle>();
				finishFx.transform.position = target;
				finishFx.effect.Play();
				
				_musicSystem.PlayUISound("ui_count_resource");
				
				switch (type)
				{
					case eType.GOLD:
						mainMenu.UnlockMoney();
						break;
					case eType.GEMS:
						mainMenu.UnlockGems();
						break;
				}
				
				// Returning the object to the pool ends this use; the next use needs a new Init
				// call.
				WidgetPool.instance.unloadObject(gameObject);
			});
		}
	}
}
