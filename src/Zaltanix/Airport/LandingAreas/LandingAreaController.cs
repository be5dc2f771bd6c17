/*
 * Drives the visuals of a single landing area slot. On refresh it tears down the old landing area,
 * plane and waiting passengers, then builds new ones from the level setup's prefab paths. It holds
 * at most one passenger group waiting for a plane and one waiting for a transport. The Drop
 * methods create these groups and the matching Board methods remove them, while the sidewalk
 * corner calls are forwarded to the landing area view.
 */
using Zaltanix.Airport.Planes;
using Zaltanix.Airport.Transport;
using Zaltanix._Scripts.Airport.Passengers;
using Zaltanix.Airport.Passengers;
using TMPro;
using UnityEngine;

namespace Zaltanix.Airport.LandingAreas
{
	public class LandingAreaController : MonoBehaviour
	{
		[SerializeField] private Transform _landingAreaParent;

        [SerializeField] private Transform _planeParent;

		[SerializeField] private TextMeshPro _numberLabel;

		[SerializeField, Header("Passengers")] private Transform _inPassengersParent;

		[SerializeField] private Transform _outPassengersParent;


		/// <summary>
		/// This is null when no view has been built yet or its prefab could not be created;
		/// ShouldRefresh then forces a rebuild.
		/// </summary>
		private LandingAreaView LandingAreaView { get; set; }

        public int Level { get; private set; }

        public PassengersView PassengersWaitingPlane { get; private set; }

        public PassengersView PassengersWaitingTransport { get; private set; }

        public PlaneController Plane { get; private set; }

		public void Refresh(LandingAreasSystem.LevelSetup setup)
        {
			// A refresh to the level already shown is skipped, so the plane and passengers in
			// place are kept. Locked slots are refreshed with level -1.
			if(!ShouldRefresh(setup.Level))
            {
				Debug.Log($"#Landing Areas# Landing area view {name} is already showing a level {Level + 1}. Ignoring refresh.");
				return;
            }

			// Remove everything.
			DestroyVisuals();

			Debug.Log($"#Landing Areas# Showing a landing area of level {setup.Level} using view {name}");
			// The landing area and the plane are built independently, so either one can be null
			// while the other exists.
			LandingAreaView = CreateLandingArea(setup, _landingAreaParent);
			Plane = CreatePlane(setup, _planeParent);

			Level = setup.Level;

			// The number label shows only for levels 0 and above, so a locked slot refreshed with
			// level -1 hides it.
			_numberLabel.gameObject.SetActive(Level >= 0);
		}

		public void ShowBothCornersSidewalk()
        {
			if (LandingAreaView != null) LandingAreaView.ShowBothCorners();
		}

		public void ShowLeftCornerSidewalk()
        {
			if (LandingAreaView != null) LandingAreaView.ShowLeftCorner();
		}

		public void ShowRightCornerSidewalk()
        {
			if (LandingAreaView != null) LandingAreaView.ShowRightCorner();
		}

		public void ShowNoCornersSidewalk()
        {
			if (LandingAreaView != null) LandingAreaView.ShowNoCorners();
		}

		public void DropPassengersFromTransport(PassengersSystem.LevelSetup levelSetup)
        {
            // Only one group may wait for a plane. A second drop while a group is already waiting
            // is ignored instead of stacking groups.
            if (PassengersWaitingPlane != null) return;

            var passengersGO = AirportSystem.CreateVisual(levelSetup.PassengersPrefabPath, _inPassengersParent);
			if (passengersGO == null)
			{
				Debug.LogError("#Landing Areas# Unable to create passengers using level setup " + levelSetup.Level);
				return;
			}

			PassengersWaitingPlane = passengersGO.GetComponent<PassengersView>();
			PassengersWaitingPlane.Appear(null);

			Debug.Log("#Landing Areas# Passengers getting out of a transport to wait for a plane.");
		}

		public void BoardPassengersOnPlane(PlaneController plane)
        {
            if (PassengersWaitingPlane == null) return;

			// Boarding destroys the waiting group and clears the property, so the next
			// DropPassengersFromTransport can create a new group.
			Destroy(PassengersWaitingPlane.gameObject);
			PassengersWaitingPlane = null;

			Debug.Log("#Landing Areas# Passengers boarding the plane.");
		}


		public void DropPassengersFromPlane(PassengersSystem.LevelSetup levelSetup)
        {
            // Mirrors the transport drop on the outbound side: the group is placed under the out
            // parent and waits until BoardPassengersOnTransport removes it.
            if (PassengersWaitingTransport != null) return;

            var passengersGO = AirportSystem.CreateVisual(levelSetup.PassengersPrefabPath, _outPassengersParent);
			if(passengersGO == null)
            {
				Debug.LogError("#Landing Areas# Unable to create passengers using level setup " + levelSetup.Level);
				return;
			}

			PassengersWaitingTransport = passengersGO.GetComponent<PassengersView>();
			PassengersWaitingTransport.Appear(null);

			Debug.Log("#Landing Areas# Passengers getting out of the plane to wait for a transport.");
		}

		public void BoardPassengersOnTransport(TransportVehicleController transport)
		{
			if (PassengersWaitingTransport == null) return;

			Destroy(PassengersWaitingTransport.gameObject);
			PassengersWaitingTransport = null;

			Debug.Log("#Landing Areas# Passengers leaving the landing area in a transport.");
		}
		
		bool ShouldRefresh(int level)
        {
			// Always show if we don't have any visual.
            if (LandingAreaView == null) return true;

			if (Level != level) return true;

			return false;
        }

		LandingAreaView CreateLandingArea(LandingAreasSystem.LevelSetup setup, Transform parent)
		{
			// An unset path or a missing prefab logs an error and gives a null view, which the
			// corner methods skip.
			if(string.IsNullOrEmpty(setup.LandingAreaPrefabPath))
            {
				Debug.LogError("#Landing Areas# No prefab path setup for landing area of level " + (setup.Level + 1));
				return null;
            }

			Debug.Log("#Landing Areas# Creating landing area using prefab at " + setup.LandingAreaPrefabPath);
			var go = AirportSystem.CreateVisual(setup.LandingAreaPrefabPath, parent);
			if (go == null) return null;
			return go.GetComponent<LandingAreaView>();
		}

		PlaneController CreatePlane(LandingAreasSystem.LevelSetup setup, Transform parent)
		{
            // A setup without a plane path simply gives no plane and, unlike a missing landing
            // area path, logs no error.
            if (string.IsNullOrEmpty(setup.PlanePrefabPath)) return null;

            Debug.Log("#Landing Areas# Creating plane using prefab at " + setup.PlanePrefabPath);
			var go = AirportSystem.CreateVisual(setup.PlanePrefabPath, parent);
			if (go == null) return null;
			var plane = go.GetComponent<PlaneController>();
			// The plane is initialized first, then tied to this landing area, then given a
			// randomized animation.
			plane.Initialize();
			plane.AssociateWith(this);
			plane.RandomizeAnimation();
            return plane;
		}
		
		void DestroyVisuals()
		{
			// Clears every visual owned by this slot, including both waiting passenger groups, so
			// a level change starts empty.
			if (LandingAreaView != null) Destroy(LandingAreaView.gameObject);
			if (PassengersWaitingPlane != null) Destroy(PassengersWaitingPlane.gameObject);
			if (PassengersWaitingTransport != null) Destroy(PassengersWaitingTransport.gameObject);
			if (Plane != null) Destroy(Plane.gameObject);
		}
	}
}
