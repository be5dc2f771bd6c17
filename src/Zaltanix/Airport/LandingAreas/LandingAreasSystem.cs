/*
 * Decides which landing area slots are unlocked and at what level they are shown, then pushes that
 * state to each slot's controller. The unlocked count comes from the model's vehicles, one area
 * per two vehicles, and the level comes from the model's level. AssociateWith stores the model and
 * refreshes at once, so Model must be set before any method that reads it. A separate world order
 * of indexes is used only to pick sidewalk corners.
 */
using zaltanix.idlecats;
using System;
using UnityEngine;

namespace Zaltanix.Airport.LandingAreas
{
	/// <summary>
	/// Landing areas can only be unlocked by operating transports.
	/// </summary>
	public class LandingAreasSystem : MonoBehaviour
	{
		[SerializeField] private LandingAreaController[] _landingAreaControllers;

		/// <summary>
		/// Lists slot indexes in their left-to-right order in the world. The position in this
		/// array, not the index value, decides which slots are neighbours.
		/// </summary>
		[SerializeField] private int[] _worldOrderedIndexes;

		[SerializeField] private LevelSetup[] _levels;

		protected FarmModel Model { get; private set; }

		[Serializable]
		public struct LevelSetup
		{
			public int Level;

			public string LandingAreaPrefabPath;

			public string PlanePrefabPath;
		}

		/// <summary>
		/// Returns the first setup whose Level matches. When none matches, the default has Level 0
		/// and null paths.
		/// </summary>
		private LevelSetup FindLevelSetup(int level)
		{
			foreach (var setup in _levels)
			{
				if (setup.Level == level) return setup;
			}

			return default;
		}

		// Computed properties

		public int LandingAreasLevel => GetLandingAreaLevel(Model);

		public int UnlockedLandingAreasAmount => CalculateUnlockedLandingAreas(Model);

		public int MaxLandingAreas => CalculateMaxLandingAreas(Model);

		public void AssociateWith(FarmModel model)
        {
			Model = model;

			Refresh();
		}

		public LandingAreaController FindLandingArea(int index)
		{
			if (index < 0) return null;
			if (index >= _landingAreaControllers.Length) return null;
			return _landingAreaControllers[index];
		}

		// Static

		public static int CalculateUnlockedLandingAreas(FarmModel model)
		{
			var vehiclesAmount = model.GetNumVehicles();
            // Each landing area serves two vehicles, rounded up: 3 vehicles give ceil(1.5) = 2
            // areas, and 0 vehicles give 0.
            return Mathf.CeilToInt(vehiclesAmount / 2f);
		}

		public static int CalculateMaxLandingAreas(FarmModel model)
        {
			return Mathf.CeilToInt(model.GetMaxVehicles() / 2f);
        }

		/// <summary>
		/// An index is unlocked only if it lies in [0, max) and below the unlocked count. With a
		/// maximum of 4 and 2 unlocked, index 1 is unlocked and index 2 is not.
		/// </summary>
		public static bool IsLandingAreaUnlocked(FarmModel model, int landingAreaIndex)
		{
			if (landingAreaIndex < 0) return false;

			var maxLandingAreas = CalculateMaxLandingAreas(model);
			if (landingAreaIndex >= maxLandingAreas) return false;

			var unlockedLandingAreas = CalculateUnlockedLandingAreas(model);

			return landingAreaIndex < unlockedLandingAreas;
		}

		public static int GetLandingAreaLevel(FarmModel model)
		{
			return model.dynamicModel.level;
		}
        
		// Methods

		public void Refresh()
        {
            var level = GetLandingAreaLevel(Model);

			Debug.Log($"#Landing Areas# Refreshing for level {level+1}");

			for (int i = 0; i < _landingAreaControllers.Length; i++)
			{
				var controller = FindLandingArea(i);
				if (controller == null) continue;

				// Show the landing area visual as unlocked.
				var isUnlocked = IsLandingAreaUnlocked(Model, i);
                if (isUnlocked)
                {
					ShowAsUnlocked(controller, level);
				}
				else
                {
					ShowAsLocked(controller);
                }

				// Check if must show the neighbour corners.
                var hasLeft = HasLeftNeighbour(i);
                var hasRight = HasRightNeighbour(i);

				Debug.Log("#Landing Areas# Landing Area " + (i + 1) + ": " + isUnlocked + $". Left: {hasLeft} Right: {hasRight}");

				// Only the right neighbour chooses the corner piece; hasLeft is used only in the
				// log line.
				if (isUnlocked && hasRight)
                {
					controller.ShowBothCornersSidewalk();
                } 
				else if(isUnlocked)
                {
					controller.ShowLeftCornerSidewalk();
                }
				else if(!isUnlocked && hasRight)
                {
					controller.ShowRightCornerSidewalk();
				}
                else
                {
					controller.ShowNoCornersSidewalk();
				}
			}
        }

		void ShowAsUnlocked(LandingAreaController controller, int level)
        {
			var levelSetup = FindLevelSetup(level);
			controller.Refresh(levelSetup);
        }

		void ShowAsLocked(LandingAreaController controller)
        {
			var levelSetup = FindLevelSetup(-1);
			controller.Refresh(levelSetup);
		}

		int CalculateLeftNeighbour(int landingAreaIndex)
        {
			// Starting at position 1 skips the leftmost slot, which has no left neighbour. With
			// order {2, 0, 1}, the left of 0 is 2 and the left of 2 is -1.
			for (int i = 1; i < _worldOrderedIndexes.Length; i++)
			{
				var index = _worldOrderedIndexes[i];
                if (index == landingAreaIndex) return _worldOrderedIndexes[i - 1];
			}

			return -1;
		}

		int CalculateRightNeighbour(int landingAreaIndex)
		{
			// Starting one before the end skips the rightmost slot. With order {2, 0, 1}, the
			// right of 0 is 1 and the right of 1 is -1.
			for (int i = _worldOrderedIndexes.Length - 2; i >= 0; i--)
			{
				var index = _worldOrderedIndexes[i];
				if (index == landingAreaIndex) return _worldOrderedIndexes[i + 1];
			}

			return -1;
		}

		bool HasLeftNeighbour(int landingAreaIndex)
		{
			var index = CalculateLeftNeighbour(landingAreaIndex);
			if (index < 0) return false;
			return IsLandingAreaUnlocked(Model, index);
		}

		bool HasRightNeighbour(int landingAreaIndex)
		{
			var index = CalculateRightNeighbour(landingAreaIndex);
			if (index < 0) return false;
			return IsLandingAreaUnlocked(Model, index);
		}		

	}
}
