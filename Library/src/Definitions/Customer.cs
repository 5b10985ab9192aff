/*
 * Maps a customer row of the Customers table for LINQ to SQL and holds the customer's projects as
 * a one-to-many set. A new customer gets a fresh Guid key and empty strings in all twelve text
 * columns, so none of them is null on insert. Projects added to or removed from the set are linked
 * or unlinked through callbacks that set or clear the project's Customer. GenerateNumber fills
 * Number from a format kept in a system setting.
 */
#region Using Directives

using System;

using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Serialization;

#endregion

namespace Library.Definitions
{
    [Table(Name="Customers")]
    public class Customer
    {
        #region Private

        /// <summary>
        /// Backing store named by the association's Storage, created once in the constructor with
        /// the attach and detach callbacks.
        /// </summary>
        private EntitySet<Project> customerProjects;

	    #endregion
        #region Public

	    public Customer()
        {
            ID = Guid.NewGuid();
            Name = "";
            ContactPerson = "";
            Address = "";
            ZipCode = "";
            City = "";
            Country = "";
            Telephone = "";
            Mobile = "";
            eMail = "";
            Homepage = "";
            Note = "";
            // Adding a Project to this set calls attach_Projects, which points it back at this
            // customer, and removing it calls detach_Projects, which clears that link.
            customerProjects = new EntitySet<Project>(attach_Projects, detach_Projects);
            Number = "";
	    }


        #endregion
        #region Properties

        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false), XmlAttribute]
        public Guid ID { get; set; }

        [Column(Name = "Name", DbType = "nvarchar(255)")]
        public string Name { get; set; }

        [Column(Name = "ContactPerson", DbType = "nvarchar(255)")]
        public string ContactPerson { get; set; }

        [Column(Name = "Address", DbType = "nvarchar(255)")]
        public string Address { get; set; }

        [Column(Name = "ZipCode", DbType = "nvarchar(255)")]
        public string ZipCode { get; set; }

        [Column(Name = "City", DbType = "nvarchar(255)")]
        public string City { get; set; }

        [Column(Name = "Country", DbType = "nvarchar(255)")]
        public string Country { get; set; }

        [Column(Name = "Telephone", DbType = "nvarchar(255)")]
        public string Telephone { get; set; }

        [Column(Name = "Mobile", DbType = "nvarchar(255)")]
        public string Mobile { get; set; }

        [Column(Name = "eMail", DbType = "nvarchar(255)")]
        public string eMail { get; set; }

        [Column(Name = "Homepage", DbType = "nvarchar(255)")]
        public string Homepage { get; set; }

        [Column(Name = "Number", DbType = "nvarchar(100)")]
        public string Number { get; set; }

        /// <summary>
        /// UpdateCheck.Never leaves Note out of the optimistic concurrency check on update, so a
        /// Note changed in the database meanwhile does not make SubmitChanges fail.
        /// </summary>
        [Column(Name = "Note", DbType = "nvarchar(255)", UpdateCheck = UpdateCheck.Never)]
        public string Note { get; set; }

        /// <summary>
        /// Holds the Project rows whose CustomerID equals this ID; XmlIgnore keeps the set out of
        /// XML serialization.
        /// </summary>
        [Association(Storage = "customerProjects", ThisKey = "ID", OtherKey = "CustomerID"), XmlIgnore]
        public EntitySet<Project> CustomerProjects
        {
            get { return this.customerProjects; }
            // Assign replaces the contents of the existing set, not the field itself, so the
            // attach and detach callbacks stay wired.
            set { this.customerProjects.Assign(value); }
        }
        private void attach_Projects(Project entity)
        {
            entity.Customer = this;
        }
        
        private void detach_Projects(Project entity)
        {
            entity.Customer = null;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Overwrites Number with the "Customer.Number.Format" system setting, read as a string and
        /// formatted with this customer as the argument.
        /// </summary>
        public void GenerateNumber()
        {
            Number = Library.StringFormator.Format(Engine.Instance.GetSystemSetting("Customer.Number.Format").GetValue<string>(), this);
        }

        public override string ToString()
        {
            return this.Name;
        }

        #endregion
    }
}
