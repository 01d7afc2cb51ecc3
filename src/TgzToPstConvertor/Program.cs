using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace TgzToPstConvertor
{
    static class Program
    {
        /// <summary>
        /// Set by the Convert Form's Create Now and Browse buttons.
        /// </summary>
        public static string outputType = string.Empty;
        public static string outputLocation = string.Empty;
        public static string MBoxType = string.Empty;

        /// <summary>
        /// The folder the export is extracted to, ending in the directory separator, and the
        /// export's top-level folders in it. Each folder is converted with all its subfolders.
        /// </summary>
        public static string TopFolder = string.Empty;
        public static ArrayList arrSelectedFolders = new ArrayList();

        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string tgzFile;
            if (args.Length > 0)
            {
                tgzFile = args[0];
            }
            else
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Filter = "Export Files (*.tgz)|*.tgz";

                if (openFileDialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
                tgzFile = openFileDialog.FileName;
            }

            // The contacts branch deletes the .meta files it has read only under a tgzfiles path.
            TopFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tgzfiles");
            if (Directory.Exists(TopFolder) == true)
            {
                Directory.Delete(TopFolder, true);
            }
            Directory.CreateDirectory(TopFolder);

            using (Stream tgzStream = File.OpenRead(tgzFile))
            using (GZipInputStream gzipStream = new GZipInputStream(tgzStream))
            using (TarArchive tarArchive = TarArchive.CreateInputTarArchive(gzipStream, Encoding.UTF8))
            {
                tarArchive.ExtractContents(TopFolder);
            }

            TopFolder += Path.DirectorySeparatorChar;
            arrSelectedFolders.AddRange(Directory.GetDirectories(TopFolder));

            Application.Run(new ConvertFormEML());
        }

        /// <summary>
        /// The text between the first start and the next end after it; string.Empty when either
        /// is missing.
        /// </summary>
        public static string getBetweenString(string source, string start, string end)
        {
            int startIndex = source.IndexOf(start, StringComparison.Ordinal);
            if (startIndex == -1)
            {
                return string.Empty;
            }
            startIndex += start.Length;

            int endIndex = source.IndexOf(end, startIndex, StringComparison.Ordinal);
            if (endIndex == -1)
            {
                return string.Empty;
            }
            return source.Substring(startIndex, endIndex - startIndex);
        }
    }
}
