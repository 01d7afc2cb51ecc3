// Stand-in for Aspose.Email's MapiContact: holds the fields that the program sets and saves them
// as a vCard 3.0 file written here.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Aspose.Email.Mapi
{
    public enum ContactSaveFormat
    {
        VCard
    }

    public class MapiContactElectronicAddress
    {
        internal readonly string Address;

        private MapiContactElectronicAddress(string address)
        {
            Address = address;
        }

        public static explicit operator MapiContactElectronicAddress(string address)
        {
            return new MapiContactElectronicAddress(address);
        }
    }

    public class ContactNameInfo
    {
        public string GivenName { get; set; }
        public string Surname { get; set; }
        public string MiddleName { get; set; }
        public string Nickname { get; set; }
        public string DisplayName { get; set; }
    }

    public class ContactElectronicAddresses
    {
        public MapiContactElectronicAddress Email1 { get; set; }
        public MapiContactElectronicAddress Email2 { get; set; }
        public MapiContactElectronicAddress BusinessFax { get; set; }
    }

    public class ContactPhysicalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string StateOrProvince { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }

        internal bool IsSet
        {
            get { return (Street ?? City ?? StateOrProvince ?? PostalCode ?? Country) != null; }
        }
    }

    public class ContactPhysicalAddresses
    {
        public ContactPhysicalAddress HomeAddress { get; } = new ContactPhysicalAddress();
        public ContactPhysicalAddress WorkAddress { get; } = new ContactPhysicalAddress();
    }

    public class ContactTelephones
    {
        public string HomeTelephoneNumber { get; set; }
        public string PagerTelephoneNumber { get; set; }
    }

    public class ContactEvents
    {
        public DateTime Birthday { get; set; }
    }

    public class ContactPersonalInfo
    {
        public string BusinessHomePage { get; set; }
        public string PersonalHomePage { get; set; }
    }

    public class MapiContact : IMapiMessageItem
    {
        public ContactNameInfo NameInfo { get; } = new ContactNameInfo();
        public ContactElectronicAddresses ElectronicAddresses { get; } = new ContactElectronicAddresses();
        public ContactPhysicalAddresses PhysicalAddresses { get; } = new ContactPhysicalAddresses();
        public ContactTelephones Telephones { get; } = new ContactTelephones();
        public ContactEvents Events { get; } = new ContactEvents();
        public ContactPersonalInfo PersonalInfo { get; } = new ContactPersonalInfo();

        /// <summary>
        /// Writes a vCard 3.0 with each field that is set.
        /// </summary>
        public void Save(string path, ContactSaveFormat format)
        {
            // The format argument is ignored in this stub, which always writes a vCard. In
            // Aspose.Email, ContactSaveFormat also offers Msg.
            List<string> lines = new List<string> { "BEGIN:VCARD", "VERSION:3.0" };
            CardText.Add(lines, "FN", NameInfo.DisplayName);
            if ((NameInfo.Surname ?? NameInfo.GivenName ?? NameInfo.MiddleName) != null)
            {
                lines.Add("N:" + CardText.Escape(NameInfo.Surname) + ";" + CardText.Escape(NameInfo.GivenName) + ";" + CardText.Escape(NameInfo.MiddleName) + ";;");
            }
            CardText.Add(lines, "NICKNAME", NameInfo.Nickname);
            AddEmail(lines, ElectronicAddresses.Email1);
            AddEmail(lines, ElectronicAddresses.Email2);
            AddAddress(lines, "HOME", PhysicalAddresses.HomeAddress);
            AddAddress(lines, "WORK", PhysicalAddresses.WorkAddress);
            CardText.Add(lines, "TEL;TYPE=HOME,VOICE", Telephones.HomeTelephoneNumber);
            CardText.Add(lines, "TEL;TYPE=PAGER", Telephones.PagerTelephoneNumber);
            if (ElectronicAddresses.BusinessFax != null)
            {
                CardText.Add(lines, "TEL;TYPE=WORK,FAX", ElectronicAddresses.BusinessFax.Address);
            }
            if (Events.Birthday != DateTime.MinValue)
            {
                lines.Add("BDAY:" + Events.Birthday.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
            }
            CardText.Add(lines, "URL;TYPE=WORK", PersonalInfo.BusinessHomePage);
            CardText.Add(lines, "URL;TYPE=HOME", PersonalInfo.PersonalHomePage);
            lines.Add("END:VCARD");
            CardText.Save(path, lines);
        }

        private static void AddEmail(List<string> lines, MapiContactElectronicAddress email)
        {
            if (email != null)
            {
                CardText.Add(lines, "EMAIL;TYPE=INTERNET", email.Address);
            }
        }

        private static void AddAddress(List<string> lines, string type, ContactPhysicalAddress address)
        {
            if (address.IsSet)
            {
                lines.Add("ADR;TYPE=" + type + ":;;" + CardText.Escape(address.Street) + ";" + CardText.Escape(address.City) + ";" +
                    CardText.Escape(address.StateOrProvince) + ";" + CardText.Escape(address.PostalCode) + ";" + CardText.Escape(address.Country));
            }
        }
    }
}
