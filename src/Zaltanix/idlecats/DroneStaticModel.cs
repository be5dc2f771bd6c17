/*
 * Per-type drone settings loaded from JSON and fetched by the eType name.
 */
using Newtonsoft.Json;

namespace zaltanix.idlecats
{
	public class DroneStaticModel
	{
		[JsonProperty] public string id;
		//custom
		[JsonProperty] public float cash_probability;
		/// <summary>
		/// Tier weights summed in order against a 0 to 100 roll; min_amount and max_amount need an
		/// entry for each tier.
		/// </summary>
		[JsonProperty] public float[] probabilities;
		[JsonProperty] public float[] min_amount;
		[JsonProperty] public float[] max_amount; 
		[JsonProperty] public float min_wait_time;
		[JsonProperty] public float max_wait_time;
		[JsonProperty] public float start_time;
	}
}
