/*
 * Packs files from a company directory into skopia.zip inside the first-year subfolder and manages
 * a Poster.timestamp marker file in the company directory. The constructor does all the zipping.
 * It adds top-level and first-year files by extension, and second-year files when secondYear is
 * given. For each year's Filarkiv folder it adds only files that changed or are new compared with
 * an earlier FilförändringInfos snapshot. GetTimestamp reads the marker's last write time, and
 * CreateTimestampFile recreates the marker so that time moves to now. Entry names keep their path
 * relative to the company folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

using log4net;

using Draravo.Helpers.IOHelpersNs;

namespace Paketeraren
{
	public class ZippedCompany
	{
		private ILog _log;

		public string Filename { get; }

		/// <summary>
		/// Shared by GetTimestamp and CreateTimestampFile; the top-level *.timestamp pattern also
		/// puts this marker into the zip.
		/// </summary>
		string _timestampFileName;

		public ZippedCompany(ILog log, string companyPath, string firstYear, string secondYear, FilförändringInfos ffisTidigareFirstYear, FilförändringInfos ffisTidigareSecondYear)
		{
			_log = log;
			// Used as the cutoff date, so every file written after 1 January 1900 passes the
			// modification check and is added.
			var dummyDateTime = new DateTime(1900, 1, 1);

			_timestampFileName = Path.Combine(companyPath, "Poster.timestamp");

			// The first-year folder must already exist or FileStream throws. FileMode.Create
			// replaces an earlier skopia.zip, and since no search pattern matches .zip the archive
			// never adds itself.
			Filename = Path.Combine(companyPath, firstYear, "skopia.zip");
			using (var fsZip = new FileStream(Filename, FileMode.Create))
			using (var zipArchive = new ZipArchive(fsZip, ZipArchiveMode.Update))
			{
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, "", "*.exd");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, "", "*.ini");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, "", "*.timestamp");

				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.exd");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.ini");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.exb");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.log");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.csv");
				_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, firstYear, "*.dat");
				// Filarkiv is compared against the earlier snapshot instead of by date, and is
				// skipped entirely when no snapshot is passed.
				if (ffisTidigareFirstYear != null)
					_läggTillFörändradeFilerIZip(zipArchive, companyPath, Path.Combine(firstYear, "Filarkiv"), ffisTidigareFirstYear);

				if (secondYear != null)
				{
					_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, secondYear, "*.exd");
					_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, secondYear, "*.ini");
					_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, secondYear, "*.exb");
					_läggTillFilerIZip(zipArchive, dummyDateTime, companyPath, secondYear, "*.log");
					if (ffisTidigareSecondYear != null)
					{
						_läggTillFörändradeFilerIZip(zipArchive, companyPath, Path.Combine(secondYear, "Filarkiv"), ffisTidigareSecondYear);
					}
				}
			}
		}

		/// <summary>
		/// Uses the marker file's last write time as the date of the last transfer.
		/// </summary>
		public DateTime GetTimestamp()
		{
			DateTime result;
			try
			{
				FileInfo fi = new FileInfo(_timestampFileName);
				result = fi.LastWriteTime;
				
			}
			catch (FileNotFoundException)
			{
				result = new DateTime(0, 1, 1);
			}
			Console.WriteLine($"Last transfer date: {result}");
			return result;
		}

		/// <summary>
		/// Deleting and then creating gives a new file whose write time is the moment of this call;
		/// the text written is never read back by this class.
		/// </summary>
		public void CreateTimestampFile()
		{
			if (File.Exists(_timestampFileName))
				File.Delete(_timestampFileName);

			using (FileStream fs = File.Create(_timestampFileName))
			{
				byte[] content = new UTF8Encoding(true).GetBytes("Den spanska räven rev en annan räv.");
				fs.Write(content, 0, content.Length);
			}
		}

		private void _läggTillFilerIZip(ZipArchive zipArchive, DateTime lastTransferDate, string companyPath, string subdirectoryPathRelativeToCompanyPath, string searchPattern)
		{
			var dirinfo = new DirectoryInfo(Path.Combine(companyPath, subdirectoryPathRelativeToCompanyPath));
			if (!dirinfo.Exists)
				return;

			// AttributesToSkip = 0 also returns hidden and system files, which the default options
			// skip; case-insensitive matching lets *.ini find X.INI.
			var fileInfos = dirinfo.GetFiles(searchPattern, new EnumerationOptions { MatchCasing = MatchCasing.CaseInsensitive, AttributesToSkip = 0 });
			foreach (FileInfo fi in fileInfos)
			{
				// Check if file has been modified since last transfer
				if (fi.LastWriteTime < lastTransferDate)
				{
					_log.Debug($"File: {fi.FullName} not modified. File date: {fi.LastWriteTime}");
				}
				else
				{
					// With an empty subdirectory the entry name is just the file name, so
					// top-level files sit at the archive root.
					var filenameWithSubdir = Path.Combine(subdirectoryPathRelativeToCompanyPath, fi.Name);
					zipArchive.CreateEntryFromFile(fi.FullName, filenameWithSubdir, CompressionLevel.Optimal);
				}
			}
		}

		/// <summary>
		/// Snapshots the folder's top-level files, compares them with the earlier snapshot, and
		/// zips only entries flagged as changed or added; every other status is left out.
		/// </summary>
		private void _läggTillFörändradeFilerIZip(ZipArchive zipArchive, string companyPath, string subdirectoryPathRelativeToCompanyPath, FilförändringInfos ffisTidigareFiler)
		{
			var dirinfo = new DirectoryInfo(Path.Combine(companyPath, subdirectoryPathRelativeToCompanyPath));
			if (!dirinfo.Exists)
				return;

			var ffisAktuellaFiler = FilförändringInfos.SkapaFilförändringInfosFörMappsFiler(dirinfo, "*.*", SearchOption.TopDirectoryOnly);
			var result = FilförändringStatusar.GörÄndringskontroll(ffisTidigareFiler, ffisAktuellaFiler, false);
			var changedFiles = from x in result.AllaFiler
							   where x.ÄrFörändrad || x.ÄrTillagd
							   select x;
			foreach (FilförändringStatus ffs in changedFiles)
			{
				var filenameWithSubdir = Path.Combine(subdirectoryPathRelativeToCompanyPath, ffs.Filnamn);
				zipArchive.CreateEntryFromFile(Path.Combine(companyPath, subdirectoryPathRelativeToCompanyPath, ffs.Filnamn), filenameWithSubdir, CompressionLevel.Optimal);
			}
		}
	}
}
