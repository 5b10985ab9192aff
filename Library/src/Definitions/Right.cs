/*
 * Maps a named right in the Rights table and adds or removes rights by name, ignoring case. Insert
 * and Delete each have one form that opens its own Database and submits, and one that only queues
 * the change on a Database the caller submits.
 */
#region Using Directives

using System;
using System.Linq;

using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Serialization;

#endregion

namespace Library.Definitions
{
    [Table(Name="Rights")]
    public class Right
    {
        #region Public

	    public Right()
        {
            ID = Guid.NewGuid();
	    }

        #endregion

        #region Properties

        [Column(Name="ID", DbType="uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
        public Guid ID { get; set; }

        [Column(Name="Name", DbType="nvarchar(255)")]
        public string Name { get; set; }

        /// <summary>
        /// A right counts as locked when its name begins with "System.", compared with case.
        /// </summary>
        public bool Locked
        {
            get { return Name.StartsWith("System."); }
        }

        #endregion

        #region Methods

        public override string ToString()
        {
            return Name;
        }

        #region Static Insert

        public static void Insert(Right r)
        {
            using (Database db = new Database())
            {
                Insert(r, db);
                db.SubmitChanges();
            }
        }

        public static void Insert(Right r, Database db)
        {
            // Queues r only when no stored right has the same name ignoring case, so a duplicate
            // is skipped without error; the count queries the database, so rights queued on db but
            // not yet submitted are not counted.
            if (db.Rights.Count(sr => sr.Name.ToLower() == r.Name.ToLower()) == 0)
                db.Rights.InsertOnSubmit(r);
        }

        #endregion
        #region Static Delete

        public static void Delete(Right r)
        {
            using (Database db = new Database())
            {
                Delete(r, db);
                db.SubmitChanges();
            }
        }

        public static void Delete(Right r, Database db)
        {
            // Deletes the stored row matching r's name rather than r itself, and only when exactly
            // one row matches; with none or several, nothing is queued.
            if (db.Rights.Count(sr => sr.Name.ToLower() == r.Name.ToLower()) == 1)
                db.Rights.DeleteOnSubmit(db.Rights.Single(s => s.Name.ToLower() == r.Name.ToLower()));
        }

        #endregion

        #endregion
    }
}
