/*
 * Wraps a single silo count in a plain public integer field.
 */
namespace zaltanix.idlecats
{
	public class SilosModel
	{
		#region -- Member Functions ------------------------------------------------------------------

		public int silos;

		#endregion
	}
}
