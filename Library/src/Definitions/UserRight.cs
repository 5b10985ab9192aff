/*
 * Maps the UserRights link table, pairing one user with one right through their IDs.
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
    [Table(Name="UserRights")]
    public class UserRight
    {
        #region Private

        private EntityRef<User> user = new EntityRef<User>();
        private EntityRef<Right> right = new EntityRef<Right>();

	    #endregion
        #region Public

	    public UserRight()
        {
            // Each link gets its own key; UserID and RightID stay empty until User and Right are
            // set.
            ID = Guid.NewGuid();
	    }

        #endregion

        #region Properties

        [Column(Name="ID", DbType="uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
        public Guid ID { get; set; }

        [Column(Name = "UserID", DbType = "uniqueidentifier")]
        public Guid UserID { get; set; }

        [Association(Storage = "user", ThisKey = "UserID", OtherKey = "ID"), XmlIgnore]
        public User User
        {
            get { return this.user.Entity; }
            // A null user is ignored, leaving both the reference and UserID as they were; a
            // non-null user also sets UserID to its ID.
            set { if (value == null) return; this.user.Entity = value; this.UserID = value.ID; }
        }

        [Column(Name = "RightID", DbType = "uniqueidentifier")]
        public Guid RightID { get; set; }

        [Association(Storage = "right", ThisKey="RightID", OtherKey="ID", IsUnique=true, IsForeignKey=false), XmlIgnore]
        public Right Right 
        {
            get {return this.right.Entity;} 
            // Right has no such guard: setting it copies value.ID into RightID, so it needs a
            // non-null value.
            set {this.right.Entity = value;this.RightID = value.ID;}
        }

        #endregion
    }
}
