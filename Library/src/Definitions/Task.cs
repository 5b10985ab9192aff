/*
 * Maps a task row for LINQ to SQL. Each task belongs to a User and a Project and carries status,
 * progress, priority and an optional deadline. User and Project load through UserID and ProjectID,
 * and their setters copy the assigned entity's ID into those columns. Status and priority are
 * enums stored by name in text columns.
 */
using System;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace Library.Definitions
{
    [Table(Name="Tasks")]
    public class Task
    {
        public Task()
        {
            // The ID is set here because the column is not database-generated.
            this.ID = Guid.NewGuid();
            this.Name = "";
            this.Details = "";
            this.Status = TaskStatus.New;
            this.StatusPercent = 0;
            this.Priority = TaskPriority.Normal;
            this.Stamp = DateTime.Now;
            // Deadline starts at the creation time while HasDeadline stays false, so Deadline
            // alone doesn't tell whether a due date was chosen.
            this.Deadline = DateTime.Now;
            this.HasDeadline = false;
        }


        [Column(Name = "ID", DbType = "uniqueidentifier", IsPrimaryKey = true, IsDbGenerated = false, CanBeNull = false)]
        [System.Xml.Serialization.XmlAttribute()]
        public Guid ID { get; set; }
        
        [Column(Name="UserID", DbType="uniqueidentifier")]
        public Guid UserID { get; set; }

        EntityRef<User> user = default(EntityRef<User>);
        [Association(Storage = "user", ThisKey = "UserID", OtherKey = "ID", IsUnique=true, IsForeignKey = false)]
        [System.Xml.Serialization.XmlIgnore()]
        public User User
        {
            get { return this.user.Entity; }
            set
            {
                this.user.Entity = value;
                // Assigning copies value.ID into UserID, so the stored key follows the reference.
                this.UserID = value.ID;
            }
        }

        [Column(Name = "Name", DbType = "nvarchar(255)")]
        public String Name { get; set; }
        
        [Column(Name="Details", DbType="ntext", UpdateCheck=UpdateCheck.Never)]
        public String Details { get; set; }

        [Column(Name = "ProjectID", DbType="uniqueidentifier")]
        public Guid ProjectID { get; set; }

        EntityRef<Project> project = default(EntityRef<Project>);
        [Association(Storage = "project", ThisKey = "ProjectID", OtherKey = "ID", IsUnique = true, IsForeignKey = false)]
        [System.Xml.Serialization.XmlIgnore()]
        public Project Project
        {
            get { return this.project.Entity; }
            set
            {
                this.project.Entity = value;
                this.ProjectID = value.ID;
            }
        }

        [Column(Name = "Status", DbType = "nvarchar(255)")]
        public TaskStatus Status { get; set; }

        /// <summary>
        /// A plain int with no bounds enforced here, so nothing in this class limits it to 0–100.
        /// </summary>
        [Column(Name = "StatusPercent", DbType = "int")]
        public Int32 StatusPercent { get; set; }

        [Column(Name = "Priority", DbType = "nvarchar(255)")]
        public TaskPriority Priority { get; set; }

        [Column(Name="Stamp", DbType="datetime")]
        public DateTime Stamp { get; set; }

        [Column(Name="Deadline", DbType="datetime")]
        public DateTime Deadline { get; set; }

        [Column(Name="HasDeadline", DbType="bit")]
        public Boolean HasDeadline { get; set; }
    }

    public enum TaskStatus
    {
        New,
        Working,
        Paused,
        Canceled,
        Finished
    }

    /// <summary>
    /// High is declared first, so the underlying values run from High (0) to Low (2); sorting on
    /// the text column orders by name instead.
    /// </summary>
    public enum TaskPriority
    {
        High,
        Normal,
        Low
    }
}
