/*
 * Makes sure the local player has the day's sale from one fixed sale tier, moving through the
 * tier's sales one per day. The current index and start day are kept in PlayerPrefs. When neither
 * is stored, or a day has passed since the start, SetNewSale moves to the next index and stamps
 * today. If the player lacks the chosen sale, it is added to the dynamic model with a one-day
 * window and registered in the sales warehouse, and then the task completes.
 */
using System;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using zaltanix.corebase.user;
using zaltanix.coreserver.controllers;
using zaltanix.json;
using zaltanix.taskmanager;
using UnityEngine;
using Zenject;

namespace zaltanix.idlecats {
  public class TaskCreateLocalSale : Task {

    public const string LOCAL_SALE_TIER_ID = "CATS_SALE_TIER_2";

    [Inject] private GameStaticModel _gameStaticModel;
    [Inject(Id = "localplayer")] private GameDynamicModel _gameDynamicModel;
    [Inject] private ServerTimeController _serverTimeController;
    [Inject] private IJsonSystem _jsonSystem;
    [Inject] private IWarehouse<ISale> _salesWarehouse;

    private const string KEY_LAST_SALE_INDEX = "LastSaleIndex";
    private const string KEY_LAST_SALE_START_DATE = "LastSaleStartDate";

    /// <summary>
    /// -1 means no sale has been started on this device.
    /// </summary>
    public static int lastSaleIndex {
      get { return PlayerPrefs.GetInt(KEY_LAST_SALE_INDEX, -1); }
      set { PlayerPrefs.SetInt(KEY_LAST_SALE_INDEX, value); }
    }

    public static int lastSaleStartDate {
      get { return PlayerPrefs.GetInt(KEY_LAST_SALE_START_DATE, -1); }
      set { PlayerPrefs.SetInt(KEY_LAST_SALE_START_DATE, value); }
    }

    public static void SetNewSale(SaleTierStaticModel saleTierStaticModel, DateTime currentDate) {
      // Wraps around the tier: -1 becomes 0, and with 3 sales index 2 goes back to 0.
      lastSaleIndex = (lastSaleIndex + 1) % saleTierStaticModel.sales.Length;
      // Stores the start of the current day, so each sale spans whole days.
      lastSaleStartDate = currentDate.Date.ToTimestamp();
    }

    protected override void DoStart() {
      //Buscar sale tier
      SaleTierStaticModel saleTierStaticModel = _gameStaticModel.GetSaleTier(LOCAL_SALE_TIER_ID);
      //no hay sale tier, termino la tarea
      if (saleTierStaticModel == null || saleTierStaticModel.sales == null || saleTierStaticModel.sales.Length == 0) {
        Complete();
        return;
      }

      #region region Inicializar tiempo y id de sale
      int saleIndex = lastSaleIndex;
      int startSale = lastSaleStartDate;
      bool startNew = false;
      DateTime currentDate = _serverTimeController.GetServerTime();
      if (startSale < 0 || saleIndex < 0) { //inicio el sale
        startNew = true;
      } else {
        DateTime startSaleDate = startSale.ToDate().Date;
        // A sale lasts exactly one day from its stored start day; at or after that moment a new
        // one begins.
        DateTime endSaleDate = startSaleDate.AddDays(1);
        //Verifica si este sale ya termino
        if (currentDate >= endSaleDate) {
          startNew = true;
        }
      }

      // Also moves past an index that is out of range after the tier shrank. A new sale moves past
      // sales the player already has, once round the tier at most; the day's sale that an earlier
      // session added stays.
      int tries = 0;
      while (startNew || saleIndex >= saleTierStaticModel.sales.Length) {
        SetNewSale(saleTierStaticModel, currentDate);
        saleIndex = lastSaleIndex;
        // Re-read so the new sale's window starts today rather than on the old stored day.
        startSale = lastSaleStartDate;
        startNew = ++tries < saleTierStaticModel.sales.Length && _gameDynamicModel.GetSale(saleTierStaticModel.sales[saleIndex]) != null;
      }

      string saleId = saleTierStaticModel.sales[saleIndex];
      #endregion
      #region region Crear / actualizar el sale localmente y mandar el evento

      // A sale the player already owns ends the task with no changes, whether it came from the
      // loop's last pass or was kept from earlier today.
      if (_gameDynamicModel.GetSale(saleId) != null) { //ya existe, termino la tarea
        Complete();
        return;
      }
      var saleStaticModel = _gameStaticModel.GetSale(saleId);


      var saleDynamicModel = new SaleDynamicModel();

      if (saleStaticModel != null) {
        saleDynamicModel.id = saleStaticModel.id;
        saleDynamicModel.in_app = saleStaticModel.in_app;
        saleDynamicModel.sale_description = saleStaticModel.sale_description;
      } else {
        // An id missing from static data still creates an entry, keyed "-".
        saleDynamicModel.id = "-";
      }

      saleDynamicModel.start_time = startSale;
      var startTime = saleDynamicModel.start_time.ToDate();
      var endTime = startTime.AddDays(1);
      // The end is the start plus one day, the same window used above to expire the sale.
      saleDynamicModel.end_time = endTime.ToTimestamp();

      _gameDynamicModel.sales.Add(saleDynamicModel.id, saleDynamicModel);

      var sale = new Sale();
      sale.AssociateWith(saleDynamicModel);
      _salesWarehouse.RegisterAndResolve(saleDynamicModel.id, sale);

      #endregion


      Complete();
    }
  }
}
