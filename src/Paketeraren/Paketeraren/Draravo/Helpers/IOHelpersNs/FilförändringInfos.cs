/*
 * Builds a list of file infos for a folder's matching files, which GörÄndringskontroll can later
 * compare against a newer list.
 */
using System.Collections.Generic;
using System.IO;

namespace Draravo.Helpers.IOHelpersNs
{
	public class FilförändringInfos : List<FilförändringInfo>
	{
		public static FilförändringInfos SkapaFilförändringInfosFörMappsFiler(DirectoryInfo mapp, string sökmönster, SearchOption sökalternativ)
		{
			var infos = new FilförändringInfos();
			foreach (FileInfo fi in mapp.GetFiles(sökmönster, sökalternativ))
			{
				// The name is relative to the folder, so with AllDirectories it includes
				// subfolders, and the time is UTC so comparisons don't shift with local time.
				infos.Add(new FilförändringInfo { Filnamn = Path.GetRelativePath(mapp.FullName, fi.FullName), Storlek = fi.Length, Ändrad = fi.LastWriteTimeUtc });
			}
			return infos;
		}
	}
}
