using System.Linq;
using Zenject;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Base.Model.Seasons;
using Zaltanix.Core.Game.Base.Warehouses;

namespace Zaltanix.Core.Game.Base.System
{
    /// <summary>The seasons: the one that runs now, by the server's clock.</summary>
    public class SeasonSystem
    {
        [Inject] private IWarehouse<ISeason> _seasonsWarehouse;
        [Inject] private ServerTimeController _serverTimeController;

        /// <summary>The season that runs at the server's time, or null between seasons.</summary>
        public ISeason CurrentSeason => _seasonsWarehouse.FirstOrDefault(season => season.IsRunningAt(_serverTimeController.GetServerTimestamp()));
    }
}
