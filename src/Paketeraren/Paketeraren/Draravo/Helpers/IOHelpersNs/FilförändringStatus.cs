/*
 * Holds one file's result from the change check: added or changed.
 */
namespace Draravo.Helpers.IOHelpersNs
{
	public class FilförändringStatus
	{
		public string Filnamn { get; set; }
		public bool ÄrFörändrad { get; set; }
		public bool ÄrTillagd { get; set; }
	}
}
