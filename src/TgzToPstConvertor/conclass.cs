/*
 * Holds one contact as pairs of string properties with no logic of its own: for each contact
 * field, one property for its name and one for its text. Every property starts as null, so a field
 * that is never set reads as null rather than as an empty string.
 */
namespace TgzToPstConvertor
{
    /// <summary>
    /// One contact parsed from a Contacts .meta file. BindAllGrid fills the properties by
    /// reflection: a field's lowercase name gets the name when it is found, and its _value
    /// companion gets the text.
    /// </summary>
    class conclass
    {
        /// <summary>
        /// SNo is a public field, not a property, so a lookup through Type.GetProperties or
        /// GetProperty does not find it.
        /// </summary>
        public int SNo;

        public string fullname { get; set; }
        public string fullname_value { get; set; }
        public string firstname { get; set; }
        public string firstname_value { get; set; }
        public string lastname { get; set; }
        public string lastname_value { get; set; }
        public string middlename { get; set; }
        public string middlename_value { get; set; }
        public string nickname { get; set; }
        public string nickname_value { get; set; }
        public string email { get; set; }
        public string email_value { get; set; }
        public string email2 { get; set; }
        public string email2_value { get; set; }
        public string homestreet { get; set; }
        public string homestreet_value { get; set; }
        public string homecity { get; set; }
        public string homecity_value { get; set; }
        public string homestate { get; set; }
        public string homestate_value { get; set; }
        public string homepostalcode { get; set; }
        public string homepostalcode_value { get; set; }
        public string homecountry { get; set; }
        public string homecountry_value { get; set; }
        public string homephone { get; set; }
        public string homephone_value { get; set; }
        public string workstreet { get; set; }
        public string workstreet_value { get; set; }
        public string workcity { get; set; }
        public string workcity_value { get; set; }
        public string workstate { get; set; }
        public string workstate_value { get; set; }
        public string workpostalcode { get; set; }
        public string workpostalcode_value { get; set; }
        public string workcountry { get; set; }
        public string workcountry_value { get; set; }
        /// <summary>
        /// The vcf test expects workfax's text in the vCard as TEL;TYPE=WORK,FAX, which is the line
        /// MapiContact.Save writes for ElectronicAddresses.BusinessFax.
        /// </summary>
        public string workfax { get; set; }
        public string workfax_value { get; set; }
        /// <summary>
        /// The birthday is kept as text. ConvertUtil.cDate turns a null into DateTime.MinValue,
        /// which MapiContact.Save leaves out of the vCard, but an empty string makes
        /// Convert.ToDateTime throw.
        /// </summary>
        public string birthday { get; set; }
        public string birthday_value { get; set; }
        public string workurl { get; set; }
        public string workurl_value { get; set; }
        public string homeurl { get; set; }
        public string homeurl_value { get; set; }
        public string pager { get; set; }
        public string pager_value { get; set; }
    }
}
