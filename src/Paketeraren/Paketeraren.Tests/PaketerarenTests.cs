/*
 * Tests the packaging steps against a fresh temporary company folder that each test fills with
 * small files. They check that the INI info file holds the licence, company and year sections, and
 * that the company zip picks up the expected files per folder. They also check the timestamp file
 * and the change check that picks which archive files count as added or changed.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Draravo.Helpers.IOHelpersNs;
using IniParser;
using log4net;
using PotensDatabase;
using Xunit;

namespace Paketeraren.Tests
{
	public class PaketerarenTests : IDisposable
	{
		/// <summary>
		/// Each xUnit test runs on its own instance, so each test gets its own empty temporary
		/// folder, which Dispose removes with all its contents.
		/// </summary>
		private readonly string _companyPath = Directory.CreateTempSubdirectory().FullName;
		private readonly ILog _log = LogManager.GetLogger(typeof(PaketerarenTests));
		private readonly FORETAG _foretag = new FORETAG { NAMN = "Åkeri AB", ORGNR = "556000-0000" };
		private readonly REKAR _rekar = new REKAR { START = new DateTime(2025, 1, 1), SLUT = new DateTime(2025, 12, 31) };

		public void Dispose() => Directory.Delete(_companyPath, true);

		/// <summary>
		/// Writes each relative path under the company folder, creating parent folders first, with
		/// the path itself as content, so every file is non-empty and files with different names
		/// usually differ in size.
		/// </summary>
		private void _skriv(params string[] filer)
		{
			foreach (var fil in filer)
			{
				var path = Path.Combine(_companyPath, fil);
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, fil);
			}
		}

		[Fact]
		public void InfoFile_HoldsLicenceCompanyAndYears_SecondYearOnlyWhenGiven()
		{
			var parser = new FileIniDataParser();
			var fileName = Path.Combine(_companyPath, "ZIPINFO.INI");

			InfoFileCreator.CreateZipInfoFile(_log, _companyPath, "1234", _foretag, _rekar, null);
			var data = parser.ReadFile(fileName, Encoding.UTF8);
			Assert.Equal("1234", data["Licensinnehavare"]["Licensnr"]);
			Assert.Equal("Åkeri AB", data["Företag"]["NAMN"]);
			Assert.Equal("556000-0000", data["Företag"]["ORGNR"]);
			Assert.Equal(_rekar.SLUT.ToString(), data["Räkenskapsår1"]["SLUT"]);
			Assert.Equal(Environment.UserName, data["Sysinfo"]["UserName"]);
			Assert.False(data.Sections.ContainsSection("Räkenskapsår2"));

			var rekar2 = new REKAR { START = new DateTime(2026, 1, 1), SLUT = new DateTime(2026, 12, 31) };
			InfoFileCreator.CreateZipInfoFile(_log, _companyPath, "1234", _foretag, _rekar, rekar2);
			data = parser.ReadFile(fileName, Encoding.UTF8);
			Assert.Equal(rekar2.START.ToString(), data["Räkenskapsår2"]["START"]);
		}

		[Fact]
		public void Package_HoldsEachFoldersPatternsAndChangedFilarkivFiles()
		{
			InfoFileCreator.CreateZipInfoFile(_log, _companyPath, "1234", _foretag, _rekar, null);
			_skriv("FORETAG.EXD", "a.timestamp", "a.txt",
				"2025/a.exd", "2025/B.EXD", "2025/a.ini", "2025/a.exb", "2025/a.log", "2025/a.csv", "2025/a.dat", "2025/a.txt",
				"2025/Filarkiv/oförändrad.pdf", "2025/Filarkiv/ändrad.pdf",
				"2026/a.exd", "2026/a.ini", "2026/a.exb", "2026/a.log", "2026/a.csv", "2026/Filarkiv/a.pdf");
			// The snapshot is taken before ändrad.pdf grows and ny.pdf appears, so only
			// oförändrad.pdf still matches it and is expected to be left out of the zip.
			var tidigare = FilförändringInfos.SkapaFilförändringInfosFörMappsFiler(new DirectoryInfo(Path.Combine(_companyPath, "2025", "Filarkiv")), "*.*", SearchOption.TopDirectoryOnly);
			File.AppendAllText(Path.Combine(_companyPath, "2025", "Filarkiv", "ändrad.pdf"), "mer");
			_skriv("2025/Filarkiv/ny.pdf");

			var zippedCompany = new ZippedCompany(_log, _companyPath, "2025", "2026", tidigare, null);

			Assert.Equal(Path.Combine(_companyPath, "2025", "skopia.zip"), zippedCompany.Filename);
			using var zip = ZipFile.OpenRead(zippedCompany.Filename);
			Assert.Equal(new[] { "ZIPINFO.INI", "FORETAG.EXD", "a.timestamp",
				"2025/a.exd", "2025/B.EXD", "2025/a.ini", "2025/a.exb", "2025/a.log", "2025/a.csv", "2025/a.dat",
				"2025/Filarkiv/ändrad.pdf", "2025/Filarkiv/ny.pdf",
				"2026/a.exd", "2026/a.ini", "2026/a.exb", "2026/a.log" }.Order(), zip.Entries.Select(e => e.FullName).Order());
		}

		[Fact]
		public void Timestamp_IsLastWriteTimeOfNewPosterTimestamp()
		{
			// The test sets the write time back to 2020 after the package is built, so a later
			// time can only come from CreateTimestampFile.
			_skriv("Poster.timestamp", "2025/a.exd");
			var zippedCompany = new ZippedCompany(_log, _companyPath, "2025", null, null, null);
			var fileName = Path.Combine(_companyPath, "Poster.timestamp");
			File.SetLastWriteTime(fileName, new DateTime(2020, 1, 1));

			zippedCompany.CreateTimestampFile();

			Assert.True(File.GetLastWriteTime(fileName) > new DateTime(2020, 1, 1));
			Assert.Equal(File.GetLastWriteTime(fileName), zippedCompany.GetTimestamp());
		}

		[Fact]
		public void Ändringskontroll_MarksAddedAndChangedFiles_MatchingNamesByCaseOnlyWhenAsked()
		{
			var tid = new DateTime(2025, 1, 1, 0, 0, 0, DateTimeKind.Utc);
			var tidigare = new FilförändringInfos
			{
				new FilförändringInfo { Filnamn = "a.pdf", Storlek = 1, Ändrad = tid },
				new FilförändringInfo { Filnamn = "b.pdf", Storlek = 1, Ändrad = tid },
				new FilförändringInfo { Filnamn = "c.pdf", Storlek = 1, Ändrad = tid }
			};
			var aktuella = new FilförändringInfos
			{
				new FilförändringInfo { Filnamn = "A.PDF", Storlek = 1, Ändrad = tid },
				new FilförändringInfo { Filnamn = "b.pdf", Storlek = 2, Ändrad = tid },
				new FilförändringInfo { Filnamn = "c.pdf", Storlek = 1, Ändrad = tid.AddSeconds(1) },
				new FilförändringInfo { Filnamn = "d.pdf", Storlek = 1, Ändrad = tid }
			};

			// Case-insensitive: A.PDF matches a.pdf and is unchanged, b and c are changed, d is
			// added.
			var status = FilförändringStatusar.GörÄndringskontroll(tidigare, aktuella, false).AllaFiler;
			Assert.Equal(new[] { "A.PDF", "b.pdf", "c.pdf", "d.pdf" }, status.Select(s => s.Filnamn));
			Assert.Equal(new[] { false, true, true, false }, status.Select(s => s.ÄrFörändrad));
			Assert.Equal(new[] { false, false, false, true }, status.Select(s => s.ÄrTillagd));

			// With case-sensitive matching, A.PDF has no earlier match and counts as added.
			Assert.True(FilförändringStatusar.GörÄndringskontroll(tidigare, aktuella, true).AllaFiler[0].ÄrTillagd);
		}
	}
}
