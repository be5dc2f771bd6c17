/*
 * Initializes the injected AirportSystem and then marks this task complete straight away.
 */
using Zaltanix.Airport;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

public class TaskInitializeAirport : Task {
  [Inject]
  private AirportSystem System;

  protected override void DoStart() {
    System.Initialize();
    Complete();
  }
}
