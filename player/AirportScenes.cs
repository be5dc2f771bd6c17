/*
 * Builds the airport map in code for the first farm. One "Airport" object carries the
 * landing-area, transport-hangar and passengers systems, and Set fills their private fields with
 * three landing-area controllers and with per-level setups. Prefab builds each setup's prefab on
 * the spot and registers it under a Resources path. Each transport vehicle of farm 0 then gets an
 * animator binder and one shared trips controller, a radar child turns through Rotate, and the
 * current camera gets an image effect. Flight and Trips assemble animator state machines from
 * State, To and Clip, where each clip carries named events at fixed times.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Zaltanix.Airport.LandingAreas;
using Zaltanix.Airport.Passengers;
using Zaltanix.Airport.Planes;
using Zaltanix.Airport.Transport;
using Zaltanix.Core.ImageEffects.Example;
using Zaltanix._GameArt.Core.ImageEffects;
using Zaltanix._Scripts.Airport.Passengers;
using zaltanix.idlecats;

namespace Player
{
    /// <summary>
    /// The airport on the idle game's map (the first farm: its crops are the terminals, its vehicles
    /// the transports): landing areas, level setups with blank prefabs at their paths, the
    /// animators of the trips and flights, a turning radar and the camera's image effect.
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Sizes the controller array, their world order and the landing-area states of Trips, so
        /// all three stay the same length.
        /// </summary>
        const int LandingAreaCount = 3;

        static void Airport(MapController map)
        {
            // The map's objects are injected from the game scene's container, which binds AirportSystem.
            SceneContextObject().ParentContractNames.Add(IdleGameScene);

            GameObject airport = new GameObject("Airport");
            LandingAreasSystem landingAreas = airport.AddComponent<LandingAreasSystem>();
            airport.AddComponent<TransportHangarsSystem>();
            PassengersSystem passengers = airport.AddComponent<PassengersSystem>();
            // Builds controllers for indexes 0, 1 and 2, made by LandingArea as children of the
            // airport, in the same order as the identity world order below.
            Set(landingAreas, "_landingAreaControllers", Enumerable.Range(0, LandingAreaCount).Select(i => LandingArea(airport, i)).ToArray());
            Set(landingAreas, "_worldOrderedIndexes", Enumerable.Range(0, LandingAreaCount).ToArray());
            // Range(-1, CropLevels + 1) yields levels -1 up to CropLevels - 1; were CropLevels 3,
            // that is -1, 0, 1, 2. Level -1 gets the LandingAreaLocked prefab and no plane, and
            // level n from 0 up gets LandingArea(n+1) and Plane(n+1), so level 0 uses LandingArea1
            // and Plane1.
            Set(landingAreas, "_levels", Enumerable.Range(-1, CropLevels + 1).Select(level => new LandingAreasSystem.LevelSetup
            {
                Level = level,
                LandingAreaPrefabPath = Prefab("Airport/LandingAreas/LandingArea" + (level < 0 ? "Locked" : "" + (level + 1)), LandingAreaPrefab),
                PlanePrefabPath = level < 0 ? null : Prefab("Airport/Planes/Plane" + (level + 1), PlanePrefab),
            }).ToArray());
            // Passenger levels start at 1 and the path uses the level unchanged, so level 1 maps
            // to Passengers1, unlike the landing levels above, whose names are offset by one.
            Set(passengers, "_levels", Enumerable.Range(1, CropLevels).Select(level => new PassengersSystem.LevelSetup
            {
                Level = level,
                PassengersPrefabPath = Prefab("Airport/Passengers/Passengers" + level, name => new GameObject(name, typeof(PassengersView))),
            }).ToArray());

            RuntimeAnimatorController trips = Trips();
            // Cast throws if any vehicle of farm 0 is not a TransportVehicleController.
            foreach (TransportVehicleController transport in map.farms[0].vehicles.Cast<TransportVehicleController>())
            {
                // Each vehicle gets its own binder on its own GameObject, while all of them share
                // the single trips controller built above.
                Set(transport, "_animatorBinder", transport.gameObject.AddComponent<TransportVehicleAnimatorBinder>());
                transport.animator.runtimeAnimatorController = trips;
            }

            // The radar is a child of the airport carrying a Rigidbody, and its Rotate gets
            // RotationSpeed 45 around the world up axis.
            GameObject radar = Child(airport, "Radar", typeof(Rigidbody));
            Rotate rotate = radar.AddComponent<Rotate>();
            Set(rotate, "RotationSpeed", 45f);
            Set(rotate, "Axis", Vector3.up);
            // The camera controller's current camera must exist when this runs; the effect
            // material is new and only named.
            map.cameraMovementController.CurrentCamera.gameObject.AddComponent<CameraImageEffect>().EffectMaterial = new Material { name = "AirportImageEffect" };
        }

        /// <summary>
        /// Places area index i at x = -10 + 10i, z = 20, so indexes 0, 1 and 2 sit at x -10, 0 and
        /// 10. It wires the Ground, Plane, Number and two passenger children into the controller,
        /// and the label shows index + 1, so area 0 reads "1".
        /// </summary>
        static LandingAreaController LandingArea(GameObject airport, int index)
        {
            GameObject area = Child(airport, "LandingArea" + index);
            area.transform.position = new Vector3(-10f + 10f * index, 0f, 20f);
            LandingAreaController controller = area.AddComponent<LandingAreaController>();
            Set(controller, "_landingAreaParent", Child(area, "Ground").transform);
            Set(controller, "_planeParent", Child(area, "Plane").transform);
            TextMeshPro number = Child<TextMeshPro>(area, "Number");
            number.text = (index + 1).ToString();
            Set(controller, "_numberLabel", number);
            Set(controller, "_inPassengersParent", Child(area, "InPassengers").transform);
            Set(controller, "_outPassengersParent", Child(area, "OutPassengers").transform);
            return controller;
        }

        /// <summary>Makes a prefab and serves it at a Resources path; gives the path.</summary>
        static string Prefab(string path, Func<string, GameObject> build)
        {
            // The built object is named after the last path segment, so "Airport/Planes/Plane2"
            // gives "Plane2"; the registered loader returns that same prefab on every call.
            GameObject prefab = Engine.MakePrefab(build(path.Substring(path.LastIndexOf('/') + 1)));
            Resources.Register(path, () => prefab);
            return path;
        }

        static GameObject LandingAreaPrefab(string name)
        {
            GameObject root = new GameObject(name);
            LandingAreaView view = root.AddComponent<LandingAreaView>();
            // Each piece field gets the Inactive child named without the field's leading
            // underscore, so "_leftPiece" gets "leftPiece".
            foreach (string piece in new[] { "_leftPiece", "_leftAndRightPiece", "_rightPiece", "_noCornersPiece" })
                Set(view, piece, Inactive(root, piece.Substring(1)));
            return root;
        }

        static GameObject PlanePrefab(string name)
        {
            GameObject root = new GameObject(name, typeof(PlaneController));
            GameObject body = Child(root, "Body", typeof(PlaneAnimatorBinder));
            // Each plane prefab gets its own Flight controller on its Body child, unlike the
            // vehicles, which share one Trips controller.
            body.AddComponent<Animator>().runtimeAnimatorController = Flight();
            body.AddComponent<AudioSource>().volume = 0.25f;
            return root;
        }

        /// <summary>"Fly" lands, drops and boards, and takes off at its very end (so a plane started part-way takes off too); then "InAir" waits for Land.</summary>
        static RuntimeAnimatorController Flight() => new RuntimeAnimatorController
        {
            states =
            {
                State("Fly", Clip(14f, (0.5f, "StartLanding"), (4f, "FinishLanding"), (5f, "DropPassengers"), (9f, "BoardPassengers"),
                    (10f, "StartTakeOff"), (14f, "FinishTakeOff")), To("InAir", true)),
                State("InAir", null, To("Fly", false, trigger: "Land")),
            },
        };

        /// <summary>From the depot to the terminal that Terminal names, then to the landing area that LandingArea names, where the task ends; and again.</summary>
        static RuntimeAnimatorController Trips()
        {
            // Both clips last 6 seconds, and the landing-area clip fires FinishTask at 6, its last
            // moment. The same two clip objects serve every state below.
            AnimationClip toTerminal = Clip(6f, (3f, "DropPassengersOnTerminal"), (4f, "GetPassengersFromTerminal"));
            AnimationClip toLandingArea = Clip(6f, (3f, "DropPassengersOnLandingArea"), (4f, "GetPassengersFromLandingArea"), (6f, "FinishTask"));
            // Builds transitions to GoToTerminal1 through GoToTerminal{MaxCrops}, each on the
            // Terminal parameter with threshold t. Passing exit false lets the depot leave without
            // waiting for a clip, while exit true makes a landing-area state finish its clip
            // first.
            AnimatorStateTransition[] terminals(bool exit) => Enumerable.Range(1, MaxCrops).Select(t => To("Vehicle@GoToTerminal" + t, exit, "Terminal", t)).ToArray();
            RuntimeAnimatorController trips = new RuntimeAnimatorController { states = { State("Vehicle@Depot", null, terminals(false)) } };
            // After its clip, each terminal state goes to a landing area chosen by the LandingArea
            // parameter, 1 to LandingAreaCount. The machine thus has 1 + MaxCrops +
            // LandingAreaCount states.
            for (int t = 1; t <= MaxCrops; t++)
                trips.states.Add(State("Vehicle@GoToTerminal" + t, toTerminal,
                    Enumerable.Range(1, LandingAreaCount).Select(a => To("Vehicle@GoToLandingArea" + a, true, "LandingArea", a)).ToArray()));
            // Landing-area states loop back to the terminals after their clip and never return to
            // the depot.
            for (int a = 1; a <= LandingAreaCount; a++)
                trips.states.Add(State("Vehicle@GoToLandingArea" + a, toLandingArea, terminals(true)));
            return trips;
        }

        static AnimatorState State(string name, AnimationClip clip, params AnimatorStateTransition[] transitions)
        {
            AnimatorState state = new AnimatorState { name = name, motion = clip };
            state.transitions.AddRange(transitions);
            return state;
        }

        static AnimatorStateTransition To(string state, bool exit, string parameter = null, int value = 0, string trigger = null) =>
            new AnimatorStateTransition { destination = state, hasExitTime = exit, parameter = parameter, threshold = value, trigger = trigger };

        static AnimationClip Clip(float length, params (float time, string function)[] events) => new AnimationClip
        {
            length = length,
            events = events.Select(e => new AnimationEvent { time = e.time, functionName = e.function }).ToArray(),
        };
    }
}
