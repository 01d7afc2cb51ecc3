using System.IO;

namespace LorsaRix.Common
{
	internal static class FileUtil
	{
		/// <summary>
		/// A folder is writable when a file can be made in it, a file when it opens for writing.
		/// Anything else, a missing path included, is not writable.
		/// </summary>
		public static bool Writable(string path)
		{
			try
			{
				if (Directory.Exists(path))
				{
					using (File.Create(Path.Combine(path, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
				}
				else
				{
					using (new FileStream(path, FileMode.Open, FileAccess.Write)) { }
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// The folder part of a full path, ending in the directory separator so that a file name
		/// can be appended.
		/// </summary>
		public static string ExtractPath(string fullPath)
		{
			return Licensing.Util.PathSlash(Path.GetDirectoryName(fullPath));
		}
	}
}
