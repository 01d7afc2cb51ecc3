/*
 * Gathers static path and conversion helpers: the directory helpers make sure a path ends in a
 * separator, while the writability, date, integer and path-extraction calls forward to the Common
 * utilities.
 */
using System;
using System.IO;

namespace LorsaRix.Licensing
{
	internal static class Util
	{
		public static string GetCurrentDirectory()
		{
			return PathSlash(AppDomain.CurrentDomain.BaseDirectory);
		}

		public static string PathSlash(string path)
		{
			string slash = Convert.ToString(Path.DirectorySeparatorChar);

			// An empty path is returned unchanged, so no bare separator is produced; on Windows,
			// for example, "C:\app" becomes "C:\app\".
			if (path.Length == 0) { 
				return path; 
			}
			else if (path.EndsWith(slash)) {
				return path;
			}
			else return path + slash;
		}
		
		public static bool Writable(string path)
		{
			return Common.FileUtil.Writable(path);
		}

		public static DateTime cDate(object value)
		{
			return Common.ConvertUtil.cDate(value);
		}

		public static int cInt(object value)
		{
			return Common.ConvertUtil.cInt(value);
		}
		public static string ExtractPath(string fullPath)
		{
			return Common.FileUtil.ExtractPath(fullPath);
		}
	}
}
