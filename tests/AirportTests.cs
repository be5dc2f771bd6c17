/*
 * Drives the idle game scene frame by frame and checks the airport through what the scene graph
 * and its components show. Helpers find landing areas by path under "Airport" and sum one up as a
 * string of its visual, active sidewalk piece, plane and number. Animators and the camera are read
 * through Inspector descriptions. Most tests call StartIdle, change the first farm's dynamic
 * model, then call LandingAreas.Refresh and Engine.Step so the new visuals exist before asserting.
 * RunUntil waits on a condition with its second argument as the time limit, so the timed tests
 * follow the scene's own animation lengths.
 */
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zaltanix.Airport;
using Zaltanix.Airport.LandingAreas;
using Zaltanix.Airport.Planes;
using Zaltanix.Airport.Transport;
using zaltanix.idlecats;
using zaltanix.idlechoco;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The airport on the idle game's map: landing areas, transports, planes, passengers, hangars and effects.</summary>
    public class AirportTests : IdleGameTest
    {
        /// <summary>
        /// Resolved anew on every access, so each test gets the system of the scene it started
        /// itself.
        /// </summary>
        private static AirportSystem Airport => Container.Resolve<AirportSystem>();

        /// <summary>
        /// Indices start at 0: Area(0) is the one that shows "#1" in the tests below.
        /// </summary>
        private static LandingAreaController Area(int index) => GameObject.Find("Airport/LandingArea" + index).GetComponent<LandingAreaController>();

        /// <summary>What a landing area shows: its visual with the sidewalk piece shown, its plane and its number.</summary>
        private static string Shown(int index)
        {
            LandingAreaController area = Area(index);
            // Single throws unless Ground has exactly one child, so a replaced visual must already
            // be gone from the hierarchy when this runs.
            Transform visual = area.transform.Find("Ground").Cast<Transform>().Single();
            GameObject number = area.transform.Find("Number").gameObject;
            // Only one sidewalk child may be active, or Single throws. Null parts are dropped
            // before joining: an unlocked area gives "LandingArea1(Clone) leftPiece Plane1(Clone)
            // #1", and a locked one with no plane and a hidden number gives
            // "LandingAreaLocked(Clone) noCornersPiece".
            return string.Join(" ", new[] { visual.name, visual.Cast<Transform>().Single(t => t.gameObject.activeSelf).name,
                area.Plane != null ? area.Plane.name : null, number.activeSelf ? "#" + number.GetComponent<TMPro.TMP_Text>().text : null }.Where(p => p != null));
        }

        /// <summary>
        /// Animator descriptions end with "state" and the current state name, which the tests match
        /// as a suffix.
        /// </summary>
        private static string Describe(Component component) => Inspector.Describe(component);

        [Fact]
        public void TheLandingAreasShowBuiltForTheVehiclesWithTheirPlaneAndNumberAndTheRestLocked()
        {
            StartIdle();

            // At the start only the first area is unlocked; the other two show the locked visual
            // with no plane and no number.
            Assert.Equal(new[] { "LandingArea1(Clone) leftPiece Plane1(Clone) #1", "LandingAreaLocked(Clone) noCornersPiece", "LandingAreaLocked(Clone) noCornersPiece" },
                Enumerable.Range(0, 3).Select(Shown));
        }

        [Fact]
        public void TransportsDriveFromATerminalToALandingAreaWherePassengersGetOffToWaitForAPlane()
        {
            StartIdle();
            // This animator runs the depot's first vehicle, and its description carries the
            // terminal and landing area picked for the current trip.
            Animator trips = GameObject.Find("MapController/Farm0/ShippingDepot/Vehicle0").GetComponent<Animator>();

            // The waits run in order, each starting where the previous one stopped: first the trip
            // to terminal 1, then the drive to landing area 1, then the passengers appearing
            // there.
            RunUntil(() => Describe(trips).EndsWith("Terminal=1 LandingArea=1 state Vehicle@GoToTerminal1"), 15f);
            RunUntil(() => Describe(trips).EndsWith("state Vehicle@GoToLandingArea1"), 7f);
            RunUntil(() => Area(0).PassengersWaitingPlane != null, 4f);

            Assert.Equal("Passengers1(Clone)", Area(0).PassengersWaitingPlane.name);
            // Passengers waiting for a plane are parented under the area's "InPassengers" child.
            Assert.Equal(Area(0).transform.Find("InPassengers"), Area(0).PassengersWaitingPlane.transform.parent);
        }

        [Fact]
        public void WithNoTerminalBuiltNorLandingAreaUnlockedATransportPicksNeither()
        {
            StartIdle();
            Animator trips = GameObject.Find("MapController/Farm0/ShippingDepot/Vehicle0").GetComponent<Animator>();
            // Setting the first crop level and the first vehicle level to -1 takes them out of the
            // count, so the description reports "Terminal=0 LandingArea=0" where a normal start
            // reports 1 and 1.
            Farm(0).dynamicModel.cropLevels[0] = -1;
            Farm(0).dynamicModel.vehicleLevels[0] = -1;

            RunUntil(() => Describe(trips).Contains("Terminal=0 LandingArea=0"), 13f);
        }

        [Fact]
        public void PlanesTakeOffFlyForATimeLandAndDropPassengersWithTheEngineSoundTweened()
        {
            StartIdle();
            PlaneController plane = Area(0).Plane;
            Animator flight = plane.GetComponentInChildren<Animator>();
            AudioSource engine = plane.GetComponentInChildren<AudioSource>();

            // One full cycle: the plane reaches InAir, then Fly, then lands and leaves passengers
            // for the transports.
            RunUntil(() => Describe(flight).EndsWith("state InAir"), 16f);
            RunUntil(() => Describe(flight).EndsWith("state Fly"), 11f);
            RunUntil(() => Area(0).PassengersWaitingTransport != null, 6f);
            Assert.Equal("Passengers1(Clone)", Area(0).PassengersWaitingTransport.name);
            // After landing, the engine volume falls to 0.25 or below, and it is back at 1 (to two
            // decimals) once the plane is in the air again.
            RunUntil(() => engine.volume <= 0.25f, 4f);
            RunUntil(() => Describe(flight).EndsWith("state InAir"), 10f);
            Assert.Equal(1f, engine.volume, 2);
        }

        [Fact]
        public void BuyingTheThirdVehicleInTheShippingDepotUnlocksTheSecondLandingArea()
        {
            StartIdle();
            // Enough money for the two vehicle purchases below.
            Game.model.currentMoney = 1000;
            Tap("MapController/Farm0/ShippingDepot");
            // Half a second lets the depot popup open before it is looked up.
            Engine.Run(0.5f);
            ShippingDepotPopup depot = Object.FindObjectOfType<ShippingDepotPopup>();
            // Cells are keyed by GameObject name, and ToDictionary throws if two cells share a
            // name.
            Dictionary<string, VehicleCellView> cells = Object.FindObjectsOfType<VehicleCellView>().ToDictionary(c => c.name, c => c);

            depot.OnVehicleCellViewClick(cells["Cell 1"]);
            Engine.Step();
            // With two vehicles the second area is still locked; areas unlock at a ceiling of half
            // the vehicles, so only the third vehicle opens it.
            Assert.Equal("LandingAreaLocked(Clone) noCornersPiece", Shown(1));
            depot.OnVehicleCellViewClick(cells["Cell 2"]);
            Engine.Step();

            Assert.Equal(3, Farm(0).GetNumVehicles());
            // Once its neighbour is unlocked, the first area's sidewalk changes from leftPiece to
            // leftAndRightPiece.
            Assert.Equal("LandingArea1(Clone) leftAndRightPiece Plane1(Clone) #1", Shown(0));
            Assert.Equal("LandingArea1(Clone) leftPiece Plane1(Clone) #2", Shown(1));
        }

        [Fact]
        public void APrestigeShowsTheLandingAreasAgainAtTheFirstLevelForOneVehicle()
        {
            StartIdle();
            // Farm level 1 picks the second setup (LandingArea2, Plane2). The extra crop and two
            // extra vehicles make three vehicles, which unlocks the second area.
            Farm(0).dynamicModel.level = 1;
            Farm(0).dynamicModel.cropLevels.Add(0);
            Farm(0).dynamicModel.vehicleLevels.AddRange(new[] { 0, 0 });
            Airport.LandingAreas.Refresh();
            Engine.Step();
            Assert.Equal("LandingArea2(Clone) leftPiece Plane2(Clone) #2", Shown(1));
            // The transports' next picks are the first terminal and landing area, which leaves the second of each to pick.
            Random.InitState(1);
            Assert.Equal((0, 0), (Airport.RandomTerminalIndex(), Airport.RandomLandingAreaIndex()));

            Game.DoPrestige(0, false);
            // After the prestige only the first terminal and area are left, so both picks are 0
            // whatever the seed gives.
            Assert.Equal((0, 0), (Airport.RandomTerminalIndex(), Airport.RandomLandingAreaIndex()));
            // The level goes back to 0 only some time after the prestige; the extra step lets the
            // replaced visuals settle before Shown reads them.
            RunUntil(() => Area(0).Level == 0, 10f);
            Engine.Step();

            Assert.Equal("LandingArea1(Clone) leftPiece Plane1(Clone) #1", Shown(0));
            Assert.Equal("LandingAreaLocked(Clone) noCornersPiece", Shown(1));
        }

        [Fact]
        public void AfterAnEvolutionTheTransportsDropThePassengersThatThePlanesDrop()
        {
            StartIdle();
            Farm(0).dynamicModel.level = 1;
            Airport.LandingAreas.Refresh();
            Engine.Step();

            // Each side has to have received passengers at least once: the plane drops them, and a
            // transport brings them to wait.
            RunUntil(() => Area(0).PassengersWaitingPlane != null && Area(0).PassengersWaitingTransport != null, 40f);

            // Level 1 chooses Passengers2 for both directions, so the transports carry the same
            // kind of passengers the planes drop.
            Assert.Equal("Passengers2(Clone)", Area(0).PassengersWaitingTransport.name);
            Assert.Equal("Passengers2(Clone)", Area(0).PassengersWaitingPlane.name);
        }

        [Fact]
        public void HangarsAreTheVehiclesAndUpgradeFromLevelOneUpToTheLastPriceLevel()
        {
            StartIdle();
            TransportHangarsSystem hangars = Airport.Transports;
            FarmModel farm = Farm(0);

            // Hangars count vehicles: one unlocked at the start, at most four, each up to level 4.
            Assert.Equal(1, hangars.UnlockedTransportHangarsAmount);
            Assert.Equal(4, hangars.MaxTransportHangars);
            Assert.Equal(4, hangars.MaxTransportHangarLevel);
            // The first upgrade returns false at the starting level. With the level set to 3, the
            // next call raises it to 4. A further upgrade and one of the second hangar, which is
            // not unlocked, both return false.
            Assert.False(TransportHangarsSystem.UpgradeTransportHangar(farm, 0));
            farm.dynamicModel.vehicleLevels[0] = 3;
            Assert.True(TransportHangarsSystem.UpgradeTransportHangar(farm, 0));
            Assert.Equal(4, farm.GetVehicleLevel(0));
            Assert.False(TransportHangarsSystem.UpgradeTransportHangar(farm, 0));
            Assert.False(TransportHangarsSystem.UpgradeTransportHangar(farm, 1));
        }

        [Fact]
        public void TheMapCameraDrawsThroughItsImageEffectTheRadarTurnsAndAPhoneCanvasMatchesWidth()
        {
            StartIdle();
            Rigidbody radar = GameObject.Find("Airport/Radar").GetComponent<Rigidbody>();
            float turned = radar.rotation.eulerAngles.y;

            Engine.Run(1f);

            Assert.Equal("camera image MapCamera through AirportImageEffect", Describe(Camera.main));
            // Adding 360 before the modulo handles the wrap past 360: a turn from 330 to 15 gives
            // (15 - 330 + 360) % 360 = 45, checked to one decimal.
            Assert.Equal(45f, (radar.rotation.eulerAngles.y - turned + 360f) % 360f, 1);
            // At the default resolution the scaler matches width (0).
            Assert.Equal(0f, Object.FindObjectOfType<IpadCanvasScaler>().canvasScaler.matchWidthOrHeight);
        }

        [Fact]
        public void OnAScreenOfAspectThreeToFourTheCanvasMatchesHeight()
        {
            Scenes.Start("Idle");
            // 1536 by 2048 is aspect 3:4, for which the scaler matches height (1).
            Screen.SetResolution(1536, 2048, true);

            // The scaler may not exist yet while the scene loads; the null-conditional makes that
            // comparison false, so the wait goes on.
            RunUntil(() => Object.FindObjectOfType<IpadCanvasScaler>()?.canvasScaler.matchWidthOrHeight == 1f, 30f);
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 1)]
        [InlineData(2, 1)]
        [InlineData(3, 2)]
        [InlineData(4, 2)]
        public void ALandingAreaIsUnlockedForEachTwoVehiclesUpToHalfTheMostVehicles(int vehicles, int unlocked)
        {
            // Builds `vehicles` zero levels followed by one -1 entry, for example [0, 0, 0, -1]
            // for 3. The -1 entry is not counted, giving (3 + 1) / 2 = 2 unlocked areas.
            FarmDynamicModel farm = new FarmDynamicModel { vehicleLevels = Enumerable.Repeat(0, vehicles).Concat(new[] { -1 }).ToList() };
            FarmModel model = new FarmModel(farm, new FarmStaticModel { max_vehicles = 4 });

            Assert.Equal(unlocked, LandingAreasSystem.CalculateUnlockedLandingAreas(model));
            // The maximum is half of max_vehicles: 4 / 2 = 2.
            Assert.Equal(2, LandingAreasSystem.CalculateMaxLandingAreas(model));
            // Index 2 lies past the maximum, so it is never unlocked.
            Assert.Equal(Enumerable.Range(0, 3).Select(i => i < unlocked), Enumerable.Range(0, 3).Select(i => LandingAreasSystem.IsLandingAreaUnlocked(model, i)));
        }

        [Theory]
        [InlineData(2)]
        [InlineData(4)]
        public void TheFarmLevelChoosesTheLandingAreaPlaneAndPassengersOfItsSetup(int level)
        {
            StartIdle();
            Farm(0).dynamicModel.level = level;

            // Level n chooses setup n + 1: level 2 gives LandingArea3, Plane3 and Passengers3.
            Airport.LandingAreas.Refresh();
            Engine.Step();
            // Calling this directly drops passengers at once, without waiting for a flight to
            // land.
            Airport.Passengers.SendPassengersFromPlaneToLandingArea(Area(0).Plane, Area(0));
            Engine.Step();

            Assert.Equal($"LandingArea{level + 1}(Clone) leftPiece Plane{level + 1}(Clone) #1", Shown(0));
            Assert.Equal($"Passengers{level + 1}(Clone)", Area(0).PassengersWaitingTransport.name);
            Assert.Equal("LandingAreaLocked(Clone) noCornersPiece", Shown(1));
        }
    }
}
