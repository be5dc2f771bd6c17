/*
 * Per-farm template deserialized from JSON. FarmModel reads its level tables through clamped
 * indexes and adds runtime multipliers on top.
 */
using Newtonsoft.Json;

namespace zaltanix.idlecats
{
	public class FarmStaticModel
	{
		[JsonProperty] public string id;
		
		[JsonProperty] public int type_index;
		[JsonProperty] public string icon;
		[JsonProperty] public string mesh_infix;
		[JsonProperty] public string plant_view;
		[JsonProperty] public string tap_fx;
		[JsonProperty] public double farm_price;
		[JsonProperty] public double farm_seeds;
		/// <summary>
		/// Indexed by farm level; levels past the end reuse the last entry.
		/// </summary>
		[JsonProperty] public float[] fruit_values;
		[JsonProperty] public double[] discover_prices;
		[JsonProperty] public double[] evolve_prices;
		[JsonProperty] public int max_crops;
		[JsonProperty] public float fruits_per_plant;

		/// <summary>
		/// Ascending plant counts; FarmModel.GetNumFarmers returns how many of them the current
		/// plant count reaches.
		/// </summary>
		[JsonProperty] public int [] plants_per_farmer;
		[JsonProperty] public double[] crop_max_plants;
		[JsonProperty] public double[][] crop_prices;
		[JsonProperty] public float farmer_resistance_regen_time;
		[JsonProperty] public int max_farmer_resistance;
		/// <summary>
		/// Base cap to which FarmModel.GetMaxVehicles adds maxVehiclesIncrease.
		/// </summary>
		[JsonProperty] public int max_vehicles;
		[JsonProperty] public double[] vehicle_max_fruits;
		[JsonProperty] public double[][] vehicle_prices;
		[JsonProperty] public float tap_bonus;
		[JsonProperty] public float tap_bonus_per_tap;
		[JsonProperty] public float tap_bonus_decay;
		[JsonProperty] public float resistance_regen_wait;
	}
}
