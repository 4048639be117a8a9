/*
 * Holds a file's relative name, size in bytes and last write time.
 */
using System;

namespace Draravo.Helpers.IOHelpersNs
{
	public class FilförändringInfo
	{
		public string Filnamn { get; set; }
		public long Storlek { get; set; }
		public DateTime Ändrad { get; set; }
	}
}
