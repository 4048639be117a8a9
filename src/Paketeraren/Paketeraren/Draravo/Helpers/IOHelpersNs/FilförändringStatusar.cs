/*
 * Compares an earlier and a current file list by name and marks each current file as added or
 * changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Draravo.Helpers.IOHelpersNs
{
	public class FilförändringStatusar
	{
		public List<FilförändringStatus> AllaFiler { get; } = new List<FilförändringStatus>();

		public static FilförändringStatusar GörÄndringskontroll(FilförändringInfos tidigare, FilförändringInfos aktuella, bool skiftlägeskänslig)
		{
			var jämförare = skiftlägeskänslig ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
			// DistinctBy keeps the first info per name under the chosen comparer, so names like
			// a.pdf and A.PDF in case-insensitive mode don't make ToDictionary throw.
			var tidigareFiler = tidigare.DistinctBy(x => x.Filnamn, jämförare).ToDictionary(x => x.Filnamn, jämförare);
			var statusar = new FilförändringStatusar();
			// Results follow the order of the current list; names only in the earlier list give no
			// entry.
			foreach (FilförändringInfo aktuell in aktuella)
			{
				var ärTillagd = !tidigareFiler.TryGetValue(aktuell.Filnamn, out var tidigareFil);
				statusar.AllaFiler.Add(new FilförändringStatus
				{
					Filnamn = aktuell.Filnamn,
					ÄrTillagd = ärTillagd,
					ÄrFörändrad = !ärTillagd && (tidigareFil.Storlek != aktuell.Storlek || tidigareFil.Ändrad != aktuell.Ändrad)
				});
			}
			return statusar;
		}
	}
}
