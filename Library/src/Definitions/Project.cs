/*
 * Maps projects and the invoice-to-time link rows for LINQ to SQL, plus the project status and
 * payment enums. A Project points to its Customer through CustomerID and owns UserProjects through
 * a cascading association. InvoiceTime joins an Invoice to a Time entry by their IDs. Reference
 * setters copy the target's ID into the matching key column, and Project.Payment decides how
 * Invoice.Calculate prices an invoice.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Library.Definitions
{
    [Table(Name = "Projects")]
    public class Project
    {
        /// <summary>
        /// Defaults are empty text fields, Open status, no payment mode and a zero budget; Number
        /// stays null until GenerateNumber runs.
        /// </summary>
        public Project()
        {
            this.ID = Guid.NewGuid();
            this.Name = "";
            this.ShortName = "";
            this.Details = "";
            this.Status = ProjectStatus.Open;
            this.Payment = ProjectPayment.None;
            this.Budget = 0;
            this.BudgetControl = false;
        }


        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false)]
        [System.Xml.Serialization.XmlAttribute()]
        public Guid ID { get; set; }

        [Column(Name = "Name", DbType = "nvarchar(255)")]
        public String Name { get; set; }

        [Column(Name = "ShortName", DbType = "nvarchar(100)")]
        public String ShortName { get; set; }

        /// <summary>
        /// ntext can't be compared in optimistic concurrency checks, so Details is left out of
        /// them.
        /// </summary>
        [Column(Name = "Details", DbType = "ntext", UpdateCheck = UpdateCheck.Never)]
        public String Details { get; set; }

        [Column(Name = "Number", DbType = "nvarchar(100)")]
        public String Number { get; set; }

        [Column(Name = "CustomerID", DbType = "uniqueidentifier")]
        public Guid CustomerID { get; set; }

        EntityRef<Customer> customer = default(EntityRef<Customer>);
        [Association(Name = "Project to Customer", Storage = "customer", ThisKey = "CustomerID", OtherKey = "ID", IsForeignKey = true, DeleteRule = "Cascade")]
        [System.Xml.Serialization.XmlIgnore()]
        public Customer Customer
        {
            get { return this.customer.Entity; }
            set
            {
                // A null customer is ignored, keeping the current reference and CustomerID, so the
                // customer can't be cleared through this property.
                if (value == null)
                    return;

                this.customer.Entity = value;
                this.CustomerID = value.ID;
            }
        }

        [Column(Name = "Status", DbType = "nvarchar(100)")]
        public ProjectStatus Status { get; set; }

        /// <summary>
        /// Stored by name in a text column; Invoice.Calculate bills the Budget for Project, sums
        /// time payments for Time and gives zero for None.
        /// </summary>
        [Column(Name = "Payment", DbType = "nvarchar(100)")]
        public ProjectPayment Payment { get; set; }

        [Column(Name = "Budget", DbType = "money")]
        public Decimal Budget { get; set; }

        [Column(Name = "BudgetControl", DbType = "bit")]
        public Boolean BudgetControl { get; set; }

        EntitySet<UserProject> userProjects = new EntitySet<UserProject>();
        [Association(Name = "Project to UserProject", Storage = "userProjects", ThisKey = "ID", OtherKey = "ProjectID", DeleteRule = "Cascade")]
        [System.Xml.Serialization.XmlIgnore()]
        public EntitySet<UserProject> UserProjects
        {
            get
            {
                return this.userProjects;
            }

            set
            {
                // Assign replaces the contents of the existing set rather than swapping in the
                // passed collection.
                this.userProjects.Assign(value);
            }
        }

        public String FullName
        {
            get
            {
                // Reads Customer.Name, so the customer must be loaded or assigned; for example,
                // Name "Web" with customer "North" gives "Web (North)".
                return Name + " (" + Customer.Name + ")";
            }
        }

        public void GenerateNumber()
        {
            // The format comes from the "Project.Number.Format" system setting and is applied to
            // this project by StringFormator.
            this.Number = StringFormator.Format(Engine.Instance.GetSystemSetting("Project.Number.Format").GetValue<String>(), this);
        }

        public override string ToString()
        {
            // Builds the same text as FullName.
            return Name + " (" + Customer.Name + ")";
        }
    }

    public enum ProjectStatus
    {
        Open,
        Paused,
        Closed
    }

    public enum ProjectPayment
    {
        Time,
        Project,
        None
    }


    [Table(Name = "InvoiceTimes")]
    public class InvoiceTime
    {
        /// <summary>
        /// Only the ID is set; InvoiceID and TimeID stay empty Guids until Invoice and Time are
        /// assigned.
        /// </summary>
        public InvoiceTime()
        {
            this.ID = Guid.NewGuid();
        }

        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false)]
        [System.Xml.Serialization.XmlAttribute()]
        public Guid ID { get; set; }

        [Column(Name = "InvoiceID", DbType = "uniqueidentifier")]
        public Guid InvoiceID { get; set; }

        EntityRef<Invoice> invoice = default(EntityRef<Invoice>);
        [Association(Storage = "invoice", ThisKey = "InvoiceID", OtherKey = "ID")]
        [System.Xml.Serialization.XmlIgnore()]
        public Invoice Invoice
        {
            get { return this.invoice.Entity; }
            set
            {
                // Null is ignored here and in the Time setter, keeping the existing link and key.
                if (value == null)
                    return;

                this.invoice.Entity = value;
                this.InvoiceID = value.ID;
            }
        }

        [Column(Name = "TimeID", DbType = "uniqueidentifier")]
        public Guid TimeID { get; set; }

        EntityRef<Time> time = default(EntityRef<Time>);
        [Association(Storage = "time", ThisKey = "TimeID", OtherKey = "ID")]
        [System.Xml.Serialization.XmlIgnore()]
        public Time Time
        {
            get { return this.time.Entity; }
            set
            {
                if (value == null)
                    return;

                this.time.Entity = value;
                this.TimeID = value.ID;
            }
        }
    }
}
