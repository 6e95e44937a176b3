// Stand-in for Microsoft.WindowsMobile.PocketOutlook, the contacts, calendar, tasks and mail of a
// Windows Mobile device, which can't be had here. It holds only the members that VPrint calls.
// Items come from the store file PocketOutlook.xml in the working directory: one element per item
// (<Contact .../>, <Appointment .../>, <Task .../>) whose attributes carry the item's properties by
// their names. No file means no items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// The id of an item, compared by value.
    /// </summary>
    public class ItemId
    {
        private int m_id;

        public ItemId(int id)
        {
            m_id = id;
        }

        public override bool Equals(object obj)
        {
            ItemId other = obj as ItemId;
            return other != null && other.m_id == m_id;
        }

        public override int GetHashCode()
        {
            return m_id;
        }

        public static bool operator ==(ItemId a, ItemId b)
        {
            return Equals(a, b);
        }

        public static bool operator !=(ItemId a, ItemId b)
        {
            return !Equals(a, b);
        }
    }

    /// <summary>
    /// An item of the store. A missing attribute reads as "", as on the device.
    /// </summary>
    public abstract class PimItem
    {
        private XElement m_element;

        protected PimItem(XElement element)
        {
            m_element = element;
        }

        protected string Get(string name)
        {
            XAttribute a = m_element.Attribute(name);
            return a == null ? "" : a.Value;
        }

        protected DateTime GetDate(string name)
        {
            string value = Get(name);
            return value.Length == 0 ? DateTime.MinValue : DateTime.Parse(value, CultureInfo.InvariantCulture);
        }

        public ItemId ItemId
        {
            get { return new ItemId(Int32.Parse(Get("ItemId"), CultureInfo.InvariantCulture)); }
        }

        public string Body { get { return Get("Body"); } }
        public string Categories { get { return Get("Categories"); } }
    }

    public class Contact : PimItem
    {
        public Contact(XElement element) : base(element) { }

        public string Title { get { return Get("Title"); } }
        public string FirstName { get { return Get("FirstName"); } }
        public string Nickname { get { return Get("Nickname"); } }
        public string MiddleName { get { return Get("MiddleName"); } }
        public string LastName { get { return Get("LastName"); } }
        public string Suffix { get { return Get("Suffix"); } }
        public string JobTitle { get { return Get("JobTitle"); } }
        public string CompanyName { get { return Get("CompanyName"); } }
        public string MobileTelephoneNumber { get { return Get("MobileTelephoneNumber"); } }
        public string BusinessTelephoneNumber { get { return Get("BusinessTelephoneNumber"); } }
        public string HomeTelephoneNumber { get { return Get("HomeTelephoneNumber"); } }
        public string Email1Address { get { return Get("Email1Address"); } }
        public string IM1Address { get { return Get("IM1Address"); } }
        public string Business2TelephoneNumber { get { return Get("Business2TelephoneNumber"); } }
        public string Home2TelephoneNumber { get { return Get("Home2TelephoneNumber"); } }
        public string IM2Address { get { return Get("IM2Address"); } }
        public string IM3Address { get { return Get("IM3Address"); } }
        public string Email2Address { get { return Get("Email2Address"); } }
        public string Email3Address { get { return Get("Email3Address"); } }
        public string CompanyTelephoneNumber { get { return Get("CompanyTelephoneNumber"); } }
        public string PagerNumber { get { return Get("PagerNumber"); } }
        public string CarTelephoneNumber { get { return Get("CarTelephoneNumber"); } }
        public string AssistantTelephoneNumber { get { return Get("AssistantTelephoneNumber"); } }
        public string RadioTelephoneNumber { get { return Get("RadioTelephoneNumber"); } }
        public string BusinessAddressStreet { get { return Get("BusinessAddressStreet"); } }
        public string BusinessAddressCity { get { return Get("BusinessAddressCity"); } }
        public string BusinessAddressState { get { return Get("BusinessAddressState"); } }
        public string BusinessAddressPostalCode { get { return Get("BusinessAddressPostalCode"); } }
        public string BusinessAddressCountry { get { return Get("BusinessAddressCountry"); } }
        public string OfficeLocation { get { return Get("OfficeLocation"); } }
        public string HomeAddressStreet { get { return Get("HomeAddressStreet"); } }
        public string HomeAddressCity { get { return Get("HomeAddressCity"); } }
        public string HomeAddressState { get { return Get("HomeAddressState"); } }
        public string HomeAddressPostalCode { get { return Get("HomeAddressPostalCode"); } }
        public string HomeAddressCountry { get { return Get("HomeAddressCountry"); } }
        public string BusinessFaxNumber { get { return Get("BusinessFaxNumber"); } }
        public string HomeFaxNumber { get { return Get("HomeFaxNumber"); } }
        public string Department { get { return Get("Department"); } }
        public string AssistantName { get { return Get("AssistantName"); } }
        public string Manager { get { return Get("Manager"); } }
        public string CustomerId { get { return Get("CustomerId"); } }
        public string GovernmentId { get { return Get("GovernmentId"); } }
        public string AccountName { get { return Get("AccountName"); } }
        public string Spouse { get { return Get("Spouse"); } }
        public string Children { get { return Get("Children"); } }

        public Uri WebPage
        {
            get { return Get("WebPage").Length == 0 ? null : new Uri(Get("WebPage")); }
        }

        /// <summary>
        /// Loaded from the image file that the Picture attribute names.
        /// </summary>
        public Bitmap Picture
        {
            get { return Get("Picture").Length == 0 ? null : new Bitmap(Get("Picture")); }
        }
    }

    public class Appointment : PimItem
    {
        public Appointment(XElement element) : base(element) { }

        public string Subject { get { return Get("Subject"); } }
        public DateTime Start { get { return GetDate("Start"); } }
        public DateTime End { get { return GetDate("End"); } }
        public string Location { get { return Get("Location"); } }
    }

    public class Task : PimItem
    {
        public Task(XElement element) : base(element) { }

        public string Subject { get { return Get("Subject"); } }
        public DateTime StartDate { get { return GetDate("StartDate"); } }
        public DateTime DueDate { get { return GetDate("DueDate"); } }
    }

    /// <summary>
    /// A folder of the session; Items holds its items.
    /// </summary>
    public class PimFolder<T>
    {
        private List<T> m_items;

        public PimFolder(List<T> items)
        {
            m_items = items;
        }

        public IEnumerable<T> Items
        {
            get { return m_items; }
        }
    }

    /// <summary>
    /// The real OutlookSession connects to the device's store and implements IDisposable. This stub
    /// reads the XML file once, in its constructor, and has no Dispose.
    /// </summary>
    public class OutlookSession
    {
        public const string StoreFile = "PocketOutlook.xml";

        private PimFolder<Contact> m_contacts;
        private PimFolder<Appointment> m_appointments;
        private PimFolder<Task> m_tasks;

        public OutlookSession()
        {
            List<XElement> elements = new List<XElement>();
            if (File.Exists(StoreFile))
                elements = XDocument.Load(StoreFile).Descendants().ToList();
            m_contacts = new PimFolder<Contact>(elements.Where(e => e.Name == "Contact").Select(e => new Contact(e)).ToList());
            m_appointments = new PimFolder<Appointment>(elements.Where(e => e.Name == "Appointment").Select(e => new Appointment(e)).ToList());
            m_tasks = new PimFolder<Task>(elements.Where(e => e.Name == "Task").Select(e => new Task(e)).ToList());
        }

        public PimFolder<Contact> Contacts { get { return m_contacts; } }
        public PimFolder<Appointment> Appointments { get { return m_appointments; } }
        public PimFolder<Task> Tasks { get { return m_tasks; } }
    }

    public class Attachment
    {
        private string m_fileName;

        public Attachment(string fileName)
        {
            m_fileName = fileName;
        }

        public string FileName
        {
            get { return m_fileName; }
        }
    }

    public class EmailMessage
    {
        private List<Attachment> m_attachments = new List<Attachment>();

        public List<Attachment> Attachments
        {
            get { return m_attachments; }
        }
    }

    /// <summary>
    /// On the device this opens a new mail with the attachments. Here a message box names the
    /// attached files.
    /// </summary>
    public static class MessagingApplication
    {
        public static void DisplayComposeForm(EmailMessage message)
        {
            string files = String.Join("\n", message.Attachments.Select(a => a.FileName).ToArray());
            MessageBox.Show("New e-mail message with the attachments:\n" + files, "Compose E-mail");
        }
    }
}
