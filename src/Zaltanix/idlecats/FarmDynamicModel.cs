/*
 * Saved mutable state of one farm; FarmModel forwards id and plants to it and reads its per-slot
 * level lists.
 */
using System.Collections.Generic;

namespace zaltanix.idlecats
{
	public class FarmDynamicModel
	{
		public int id;
		public int level;
		public string templateId;

		public double fruitsProduced;
		public double plants;

		public List<int> vehicleLevels = new List<int>();
		public List<int> cropLevels = new List<int>();
	}
}
