// Stand-in for Aspose.Email's PersonalStorage and FolderInfo. It writes no PST file: it keeps the
// folder tree and its items in memory and, on Dispose, writes a plain-text listing of them to the
// path given to Create.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Aspose.Email.Mapi;

namespace Aspose.Email.Storage.Pst
{
    public enum FileFormatVersion
    {
        Unicode
    }

    public enum StandardIpmFolder
    {
        Contacts,
        Appointments
    }

    public class PersonalStorage : IDisposable
    {
        private readonly string path;
        private readonly Dictionary<StandardIpmFolder, FolderInfo> predefinedFolders = new Dictionary<StandardIpmFolder, FolderInfo>();

        public FolderInfo RootFolder { get; } = new FolderInfo(string.Empty);

        private PersonalStorage(string path)
        {
            this.path = path;
        }

        /// <summary>
        /// The version argument is ignored in this stub. In Aspose.Email it sets the format of the
        /// PST file that is written.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            return new PersonalStorage(path);
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder kind)
        {
            FolderInfo folder = RootFolder.AddSubFolder(name);
            predefinedFolders[kind] = folder;
            return folder;
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder kind)
        {
            return predefinedFolders[kind];
        }

        public void Dispose()
        {
            using (StreamWriter listing = new StreamWriter(path))
            {
                RootFolder.Write(listing, string.Empty);
            }
        }
    }

    public class FolderInfo
    {
        private readonly string name;
        private readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        private readonly List<string> items = new List<string>();

        internal FolderInfo(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// null when there is no subfolder of that name.
        /// </summary>
        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.FirstOrDefault(folder => folder.name == name);
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(name);
            subFolders.Add(folder);
            return folder;
        }

        public void AddMessage(MapiMessage message)
        {
            MimeKit.MimeMessage mime = message.Message.Mime;
            // This stub keeps only the subject and the sender, as one line of text. Aspose.Email
            // stores the whole message in the PST.
            items.Add("Message: " + mime.Subject + " | From: " + mime.From);
        }

        public void AddMapiMessageItem(IMapiMessageItem item)
        {
            MapiContact contact = item as MapiContact;
            if (contact != null)
            {
                MapiContactElectronicAddress email = contact.ElectronicAddresses.Email1;
                items.Add("Contact: " + contact.NameInfo.DisplayName + " | E-mail: " + (email == null ? string.Empty : email.Address));
            }
            else
            {
                MapiCalendar appointment = (MapiCalendar)item;
                items.Add("Appointment: " + appointment.Subject + " | Start: " + appointment.StartDate.ToString("s") + " | End: " + appointment.EndDate.ToString("s"));
            }
        }

        /// <summary>
        /// Each folder by its path from the root, then its items, then its subfolders.
        /// </summary>
        internal void Write(TextWriter listing, string parentPath)
        {
            string path = parentPath.Length == 0 ? name : parentPath + "/" + name;
            if (path.Length != 0)
            {
                listing.WriteLine(path);
            }
            foreach (string item in items)
            {
                listing.WriteLine("    " + item);
            }
            foreach (FolderInfo folder in subFolders)
            {
                folder.Write(listing, path);
            }
        }
    }
}
