/*
 * Maps an invoice row for LINQ to SQL and computes its amount. A new invoice gets a fresh Guid,
 * status New and the current time. Its Project reference is loaded through ProjectID, and its
 * InvoiceTimes set through the InvoiceID column on InvoiceTime rows. Calculate reads the project's
 * payment mode and, for time billing, sums each linked time entry's payment, so the project and
 * its time entries must be reachable before it runs.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Library.Definitions
{
    [Table(Name = "Invoices")]
    public class Invoice
    {
        public Invoice()
        {
            this.ID = Guid.NewGuid();
            this.Status = InvoiceStatus.New;
            this.Stamp = DateTime.Now;
            this.Amount = 0;
            this.CalculateAmount = true;
        }


        /// <summary>
        /// The key is assigned in the constructor, not by the database, so a new object already has
        /// its ID before insert.
        /// </summary>
        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false)]
        [System.Xml.Serialization.XmlAttribute()]
        public Guid ID { get; set; }

        [Column(Name = "ProjectID", DbType = "uniqueidentifier")]
        public Guid ProjectID { get; set; }

        EntityRef<Project> project = default(EntityRef<Project>);
        [Association(Storage = "project", ThisKey = "ProjectID", OtherKey = "ID", IsUnique = true, IsForeignKey = false)]
        [System.Xml.Serialization.XmlIgnore()]
        public Project Project
        {
            get { return this.project.Entity; }
            // Setting the entity also copies its ID into ProjectID, so the key column stays in
            // step with the reference.
            set
            {
                this.project.Entity = value;
                this.ProjectID = value.ID;
            }
        }

        [Column(Name = "Number", DbType = "nvarchar(100)")]
        public String Number { get; set; }

        /// <summary>
        /// Stored in a text column, so LINQ to SQL writes the member name; renaming an
        /// InvoiceStatus member stops existing rows from reading back.
        /// </summary>
        [Column(Name = "Status", DbType = "nvarchar(100)")]
        public InvoiceStatus Status { get; set; }

        [Column(Name = "Stamp", DbType = "datetime")]
        public DateTime Stamp { get; set; }

        /// <summary>
        /// Left out of the update check because image columns can't be compared in the concurrency
        /// WHERE clause.
        /// </summary>
        [Column(Name = "Document", DbType = "image", UpdateCheck = UpdateCheck.Never)]
        public Byte[] Document { get; set; }

        public void GenerateNumber()
        {
            this.Number = StringFormator.Format(Engine.Instance.GetSystemSetting("Accounting.Number.Format").GetValue<String>(), this);
        }

        EntitySet<InvoiceTime> invoiceTime = new EntitySet<InvoiceTime>();
        [Association(Storage = "invoiceTime", ThisKey = "ID", OtherKey = "InvoiceID")]
        [System.Xml.Serialization.XmlIgnore()]
        public EntitySet<InvoiceTime> InvoiceTimes
        {
            get
            {
                return this.invoiceTime;
            }

            set
            {
                // Assign replaces the contents of the existing set with the given items rather
                // than swapping the collection object.
                this.invoiceTime.Assign(value);
            }
        }

        [Column(Name="CalculateAmount", DbType="bit")]
        public Boolean CalculateAmount { get; set; }

        [Column(Name="Amount", DbType="money")]
        public Decimal Amount { get; set; }

        public void Calculate()
        {
            // Amount is recomputed only while automatic calculation is on and the invoice is still
            // New; otherwise the stored Amount is kept.
            if (!this.CalculateAmount)
                return;
            if (this.Status != InvoiceStatus.New)
                return;

            Decimal amount = 0;

            // Example: Time billing with entries paying 10.125 and 2, and RoundAmount 2, sums to
            // 12.125, and Math.Round's default to-even rounding gives 12.12.
            if (this.Project.Payment == ProjectPayment.Project)
            {
                amount = this.Project.Budget;
            }
            else if (this.Project.Payment == ProjectPayment.Time)
            {
                foreach (InvoiceTime it in this.InvoiceTimes)
                {
                    amount += it.Time.GetPayment();
                }
            }
            else
            {
                amount = 0;
            }

            this.Amount = Math.Round(amount, Engine.Instance.GetSystemSetting("Accounting.RoundAmount").GetValue<Int32>());
        }
    }

    public enum InvoiceStatus
    {
        New,
        Open,
        Paid,
        Canceled
    }
}
