/*
 * Maps one recorded span of work in the Times table, linked to a project and a user by their IDs.
 * A new entry starts open, with Begin, End and Stamp all at the current local time, so its length
 * is zero until End is set. GetPayment turns the span and the hourly wage into an amount.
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
    [Table(Name="Times")]
    public class Time
    {
        #region Private

        private EntityRef<Project> project = new EntityRef<Project>();
        private EntityRef<User> user = new EntityRef<User>();

	    #endregion
        #region Public

	    public Time()
        {
            ID = Guid.NewGuid();
            Note = "";
            Begin = DateTime.Now;
            End = DateTime.Now;
            Status = TimeStatus.Open;
            Stamp = DateTime.Now;
	    }

        #endregion

        #region Properties

        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
        public Guid ID { get; set; }

        [Column(Name = "ProjectID", DbType = "uniqueidentifier")]
        public Guid ProjectID { get; set; }

        [Association(Storage = "project", ThisKey="ProjectID", OtherKey="ID", IsUnique=true, IsForeignKey=false), XmlIgnore]
        public Project Project 
        {
            get { return this.project.Entity; }
            // Setting Project also copies its ID into ProjectID so the key column matches the
            // reference; the value must not be null.
            set { this.project.Entity = value; this.ProjectID = value.ID; }
        }

        [Column(Name = "UserID", DbType = "uniqueidentifier")]
        public Guid UserID { get; set; }

        [Association(Storage = "user", ThisKey="UserID", OtherKey="ID", IsUnique=true, IsForeignKey=false), XmlIgnore]
        public User User 
        {
            get {return this.user.Entity;} 
            // Like Project, setting User keeps UserID in step and needs a non-null value.
            set {this.user.Entity = value;this.UserID = value.ID;}
        }

        [Column(Name = "Begin", DbType = "datetime")]
        public DateTime Begin { get; set; }

        [Column(Name = "End", DbType = "datetime")]
        public DateTime End { get; set; }

        /// <summary>
        /// The enum is kept as text in an nvarchar column.
        /// </summary>
        [Column(Name = "Status", DbType = "nvarchar(255)")]
        public TimeStatus Status { get; set; }

        [Column(Name = "Note", DbType = "ntext", UpdateCheck=UpdateCheck.Never)]
        public string Note { get; set; }

        [Column(Name = "WageHour", DbType = "money")]
        public decimal WageHour { get; set; }

        [Column(Name = "Stamp", DbType = "datetime")]
        public DateTime Stamp { get; set; }

        #endregion

        #region Methods

        public decimal GetPayment()
        {
            // Pays per minute at WageHour / 60 and rounds to 2 decimals with Math.Round's default
            // to-even rule at the midpoint: 9:00 to 10:30 at 20 an hour is 90 × 0.3333… = 29.999…
            // and gives 30.00; an End before Begin gives a negative amount.
            return Math.Round((decimal)((End - Begin).TotalMinutes) * (WageHour / new decimal(60)), 2);
        }

        #endregion
    }
}
