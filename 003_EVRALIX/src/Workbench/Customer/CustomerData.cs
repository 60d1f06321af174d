/*
 * Holds customer records together with their contacts and contact names, and moves them to and
 * from XML, a binary project stream and report rows. Contact and ContactNameDetails are filled
 * node by node through Import, where each call consumes one named child element, and they are
 * written back with WriteXml. ContactNameDetails can also split a free-text name into parts,
 * rebuild display names and serialize itself with a version prefix. CustomerInfo owns its address
 * list and contacts and deep-copies both in Clone. ToArray flattens the customer into report
 * records, picking one contact to show.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using EVRALIX.Collections;
using EVRALIX.Serialization;
using EVRALIX.Workbench.Reports;
using EVRALIX.Xml;

namespace EVRALIX.Workbench.Customer
{
    public class Contact : IXmlReader
    {

        public ContactNameDetails NameDetails { get; set; }

        public bool IsPrimaryContact { get; set; }

        public string EmailAddress { get; set; }

        public string PhoneNumber { get; set; }
        public string Comment { get; set; }
        public Contact()
        {
            NameDetails = new ContactNameDetails();
            IsPrimaryContact = false;
            EmailAddress = string.Empty;
            PhoneNumber = string.Empty;
            Comment = string.Empty;
        }

        /// <summary>
        /// NameDetails is copied into a new ContactNameDetails object, so the clone and its
        /// source do not share one; the string fields are copied.
        /// </summary>
        public Contact Clone()
        {
            return new Contact()
            {
                NameDetails = NameDetails.Clone(),
                IsPrimaryContact = IsPrimaryContact,
                EmailAddress = EmailAddress,
                PhoneNumber = PhoneNumber,
                Comment = Comment
            };
        }

        #region IXmlReader Implementation

        /// <summary>
        /// Handles one child node per call. True means the node was consumed. False tells the
        /// caller the name is not a Contact field. Both "NameDetails" and "NameDetail" are accepted
        /// on read, while WriteXml only emits "NameDetail".
        /// </summary>
        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("NameDetails") || NodeName.Equals("NameDetail"))
            {
                reader.ReadObjectData(NameDetails, NodeName);
            }
            else if (NodeName.Equals("IsPrimaryContact"))
            {
                IsPrimaryContact = reader.ReadBooleanNodeValue(NodeName);
            }
            else if (NodeName.Equals("EmailAddress"))
            {
                // A missing text value is stored as an empty string, keeping the non-null state
                // set up in the constructor.
                EmailAddress = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("PhoneNumber"))
            {
                PhoneNumber = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Comment"))
            {
                Comment = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }

        public void WriteXml(XmlWriter writer)
        {
            writer.WriteStartElement("Contact");
            NameDetails.WriteXml(writer, "NameDetail");
            // bool.ToString writes "True" or "False".
            writer.WriteElementString("IsPrimaryContact", IsPrimaryContact.ToString());
            writer.WriteElementString("EmailAddress", EmailAddress);
            writer.WriteElementString("PhoneNumber", PhoneNumber);
            writer.WriteElementString("Comment", Comment);
            writer.WriteEndElement();
        }
        #endregion
    }


    public class ContactNameDetails : IXmlReader, IDSISerializer
    {

        /// <summary>
        /// Version number written ahead of the name parts by Write and read back first by Read.
        /// </summary>
        private static readonly short FILEVER = 100;
        public string Title { get; set; }

        public string First { get; set; }

        public string Middle { get; set; }

        public string Last { get; set; }

        public string Suffix { get; set; }

        public ContactNameDetails()
        {
            Title = string.Empty;
            First = string.Empty;
            Middle = string.Empty;
            Last = string.Empty;
            Suffix = string.Empty;
        }
        /// <summary>
        /// A new ContactNameDetails holding the same name parts, so the copy is not shared.
        /// </summary>
        public ContactNameDetails Clone()
        {
            // A shallow copy is enough here because every field is an immutable string.
            return (ContactNameDetails)MemberwiseClone();
        }
        /// <summary>
        /// Joins the non-empty parts in order Title, First, Middle, Last, Suffix with single
        /// spaces. For example, Title "Dr.", First "A", Last "B" gives "Dr. A B", and all parts
        /// empty gives "".
        /// </summary>
        public string FullName
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(Title))
                {
                    sb.Append(Title);
                }
                if (!string.IsNullOrEmpty(First))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(First);
                }
                if (!string.IsNullOrEmpty(Middle))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Middle);
                }
                if (!string.IsNullOrEmpty(Last))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Last);
                }
                if (!string.IsNullOrEmpty(Suffix))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Suffix);
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Puts Last, with a trailing comma, right after the title. Title "Dr.", First "A", Last
        /// "B" gives "Dr. B, A". The comma appears only when Last is non-empty.
        /// </summary>
        public string FullNameLastFirst
        {
            get
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                if (!string.IsNullOrEmpty(Title))
                {
                    sb.Append(Title);
                }
                if (!string.IsNullOrEmpty(Last))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Last + ",");
                }
                if (!string.IsNullOrEmpty(First))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(First);
                }
                if (!string.IsNullOrEmpty(Middle))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Middle);
                }
                if (!string.IsNullOrEmpty(Suffix))
                {
                    if (sb.Length > 0) { sb.Append(" "); }
                    sb.Append(Suffix);
                }

                return sb.ToString();
            }
        }

        #region IXmlReader Implementation

        public bool Import(MlReader reader, string NodeName)
        {
            if (NodeName.Equals("Title"))
            {
                Title = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("First"))
            {
                First = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Middle"))
            {
                Middle = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Last"))
            {
                Last = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else if (NodeName.Equals("Suffix"))
            {
                Suffix = reader.ReadTextNodeValue(NodeName) ?? string.Empty;
            }
            else
            {
                return false;
            }

            return true;
        }

        #endregion

        #region String Parsing

        /// <summary>
        /// Splits on spaces, dropping empty entries, and clears all five parts before assigning
        /// tokens. Matching of titles and suffixes is case-sensitive, and a later title or suffix
        /// token overwrites an earlier one. Trace "Mr B, Ann Cole Jr": "Mr" becomes Title "Mr.",
        /// "B," becomes Last "B", "Ann" becomes First, "Cole" becomes Middle because Last is
        /// already known, and "Jr" becomes Suffix "Jr.".
        /// </summary>
        public void ParseName(string fullname)
        {
            string[] parts = fullname.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            bool FirstValueFound = false;
            bool LastValueFound = false;
            bool MiddleFound = false;

            Title = First = Middle = Last = Suffix = string.Empty;
            for (int iPart = 0; iPart < parts.Length; iPart++)
            {
                string part = parts[iPart];
                // Titles already ending in a period, plus "Miss", are kept as written. The forms
                // without a period below get one appended.
                if (part.Equals("Dr.") || part.Equals("Miss") ||
                    part.Equals("Mr.") || part.Equals("Mrs.") ||
                    part.Equals("Ms.") || part.Equals("Prof."))
                {
                    Title = part;
                }
                else if (part.Equals("Dr") ||
                    part.Equals("Mr") || part.Equals("Mrs") ||
                    part.Equals("Ms") || part.Equals("Prof"))
                {
                    Title = part + ".";
                }
                else if (part.Equals("I") || part.Equals("II") ||
                    part.Equals("III") || part.Equals("Jr.") || part.Equals("Sr."))
                {
                    Suffix = part;
                }
                else if (part.Equals("Jr") || part.Equals("Sr"))
                {
                    Suffix = part + ".";
                }
                else if (!LastValueFound && part.EndsWith(","))
                {
                    Last = part.Substring(0, part.Length - 1);
                    LastValueFound = true;
                }
                else if (!FirstValueFound)
                {
                    First = part;
                    FirstValueFound = true;
                }
                else if (!MiddleFound && (part.Length - 1) > 1 && (LastValueFound || iPart + 1 < parts.Length))
                {
                    Middle = part;
                    MiddleFound = true;
                }
                else if (!MiddleFound && ((part.Length - 1) == 1))
                {
                    string nextpart = iPart + 1 < parts.Length ? parts[iPart + 1] : string.Empty;
                    if (iPart + 1 >= parts.Length ||
                    nextpart.Equals("I") || nextpart.Equals("II") ||
                    nextpart.Equals("III") || nextpart.Equals("Jr.") || nextpart.Equals("Sr.") ||
                    nextpart.Equals("Jr") || nextpart.Equals("Sr"))
                    {
                        //No Middle Name. This is the last Name.
                        Last = part;
                        MiddleFound = true;
                        LastValueFound = true;
                    }
                    else
                    {
                        Middle = part;
                        MiddleFound = true;
                    }

                }
                else if (!LastValueFound)
                {
                    Last = part;
                    LastValueFound = true;
                }
                else
                {
                    // Any token after First, Middle and Last are settled replaces Suffix, so only
                    // the final leftover token survives.
                    Suffix = part;
                }
            }
        }
        #endregion
        /// <summary>
        /// Writes every part, including empty ones, under the given element name. Import reads
        /// these same child names back.
        /// </summary>
        public void WriteXml(XmlWriter writer, string nodeName)
        {
            writer.WriteStartElement(nodeName);
            writer.WriteElementString("Title", Title);
            writer.WriteElementString("First", First);
            writer.WriteElementString("Middle", Middle);
            writer.WriteElementString("Last", Last);
            writer.WriteElementString("Suffix", Suffix);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the non-empty parts as one space-joined text element, in the same order and with
        /// the same output as FullName.
        /// </summary>
        public void WriteSparseXml(XmlWriter writer, string nodeName)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            AppendNotNullStrings(sb, Title);
            AppendNotNullStrings(sb, First);
            AppendNotNullStrings(sb, Middle);
            AppendNotNullStrings(sb, Last);
            AppendNotNullStrings(sb, Suffix);

            writer.WriteElementString(nodeName, sb.ToString());
        }

        private void AppendNotNullStrings(System.Text.StringBuilder sb, string appendString)
        {
            if (string.IsNullOrEmpty(appendString)) { return; }
            if (sb.Length > 0)
            {
                sb.Append(" " + appendString);
            }
            else
            {
                sb.Append(appendString);
            }

        }
        #region IDSISerializer Implementation

        /// <summary>
        /// The field order must match Write exactly: the version short first, then Title, First,
        /// Middle, Last, Suffix.
        /// </summary>
        public void Read(ProjectReader reader)
        {
            short FileVersion = reader.ReadInt16();
            Title = reader.ReadString();
            First = reader.ReadString();
            Middle = reader.ReadString();
            Last = reader.ReadString();
            Suffix = reader.ReadString();
        }

        public int Write(ProjectWriter writer)
        {
            writer.Write(FILEVER);
            var cnt = writer.WriteString(Title);
            cnt += writer.WriteString(First);
            cnt += writer.WriteString(Middle);
            cnt += writer.WriteString(Last);
            cnt += writer.WriteString(Suffix);

            // Adds 2 for the short version number to the counts returned by WriteString.
            return 2 + cnt;
        }

        #endregion
    }

    /// <summary>
    /// Custom class to store the customer information.
    /// </summary>
    public class CustomerInfo
    {
        /// <summary>
        /// Get/set the customer identifier
        /// </summary>
        public string CustomerID { get; set; } = string.Empty;

        /// <summary>
        /// Get/Set the customer name.
        /// </summary>
        public string CustemerName { get; set; } = string.Empty;

        /// <summary>
        /// Get/set customer address string array
        /// </summary>
        public StringCollection Address { get; set; } = new StringCollection();

        /// <summary>
        /// Get the list of contacts associated with this customer.
        /// </summary>
        public List<Contact> Contacts { get; private set; } = new List<Contact>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomerInfo() { }
        /// <summary>
        /// Copies the address strings into a new collection and clones each contact, so editing the
        /// copy's lists or contacts leaves the source untouched.
        /// </summary>
        public CustomerInfo Clone()
        {
            CustomerInfo newInfo = new CustomerInfo()
            {
                CustomerID = CustomerID,
                CustemerName = CustemerName,
                Address = new StringCollection(Address.Count)
            };
            foreach (string address in Address) { newInfo.Address.Add(address); }
            foreach (Contact con in Contacts) { newInfo.Contacts.Add(con.Clone()); }

            return newInfo;
        }

        /// <summary>
        /// Get the items in the report record.
        /// </summary>
        public ReportRecord[] ToArray()
        {
            //Get the contact
            Contact? PrimaryContact = null;
            // The first contact flagged as primary wins. If none is flagged, the first contact in
            // the list is used. With no contacts, no contact rows are produced.
            foreach (Contact contact in Contacts)
            {
                if (contact.IsPrimaryContact)
                {
                    PrimaryContact = contact;
                    break;
                }
            }
            if (PrimaryContact == null && Contacts.Count > 0)
            {
                PrimaryContact = Contacts[0];
            }

            // Two fixed rows, one per address, plus three contact rows when a contact was chosen.
            // For example, two addresses and one contact give 7 records: ID, Name, Address0,
            // Address1, Contact, Phone, Email.
            int FieldCount = 2 + Address.Count;
            if (PrimaryContact != null) { FieldCount += 3; }
            ReportRecord[] list = new ReportRecord[FieldCount];

            list[0] = new ReportRecord("Customer ID", CustomerID, true);
            list[1] = new ReportRecord("Customer Name", CustemerName, true);

            int index = 2;
            foreach (string address in Address)
            {
                // Labels are zero-based because index starts at 2: the first address is
                // "Address0".
                list[index] = new ReportRecord($"Address{index - 2}", address, true);
                index++;
            }

            if (PrimaryContact != null)
            {
                list[index++] = new ReportRecord("Contact", PrimaryContact.NameDetails.FullName, true);
                list[index++] = new ReportRecord("Phone", PrimaryContact.PhoneNumber, true);
                list[index++] = new ReportRecord("Email", PrimaryContact.EmailAddress, true);
            }

            return list;
        }
    }
}
