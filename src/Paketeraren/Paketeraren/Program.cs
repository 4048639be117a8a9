/*
 * Runs packaging from the command line and prints the zip's path. It writes the info file first,
 * since the zip is expected to contain ZIPINFO.INI. It then builds the package with empty earlier
 * file lists and writes the timestamp file.
 */
using System;
using System.Globalization;
using Draravo.Helpers.IOHelpersNs;
using log4net;
using log4net.Config;
using PotensDatabase;

namespace Paketeraren
{
	public class Program
	{
		public static int Main(string[] args)
		{
			// Seven arguments describe one year; ten add a second year's folder and dates. Any
			// other count prints usage and returns 1.
			if (args.Length != 7 && args.Length != 10)
			{
				Console.WriteLine("Usage: Paketeraren <company folder> <licence number> <company name> <org number> <year1 folder> <year1 start> <year1 end> [<year2 folder> <year2 start> <year2 end>]");
				return 1;
			}

			BasicConfigurator.Configure();
			ILog log = LogManager.GetLogger(typeof(Program));

			var foretag = new FORETAG { NAMN = args[2], ORGNR = args[3] };
			var rekar = _skapaRekar(args, 5);
			var rekar2 = args.Length == 10 ? _skapaRekar(args, 8) : null;
			var secondYear = args.Length == 10 ? args[7] : null;

			InfoFileCreator.CreateZipInfoFile(log, args[0], args[1], foretag, rekar, rekar2);
			// Both earlier-file lists are empty, so there is no snapshot to compare archive files
			// against.
			var zippedCompany = new ZippedCompany(log, args[0], args[4], secondYear, new FilförändringInfos(), new FilförändringInfos());
			zippedCompany.GetTimestamp();
			zippedCompany.CreateTimestampFile();
			Console.WriteLine(zippedCompany.Filename);
			return 0;
		}

		/// <summary>
		/// Reads a start and end date from args at index and index + 1; each must be exactly
		/// yyyy-MM-dd, or ParseExact throws a FormatException.
		/// </summary>
		private static REKAR _skapaRekar(string[] args, int index)
		{
			return new REKAR
			{
				START = DateTime.ParseExact(args[index], "yyyy-MM-dd", CultureInfo.InvariantCulture),
				SLUT = DateTime.ParseExact(args[index + 1], "yyyy-MM-dd", CultureInfo.InvariantCulture)
			};
		}
	}
}
