/*
 * Maps a UserProjects row that links one user to one project with an hourly wage, keeping each
 * foreign-key column in step with its navigation property.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Xml.Serialization;

namespace Library.Definitions
{   
	#region UserProject.cs

	[Table(Name="UserProjects")]
	public class UserProject
	{
		public UserProject()
		{
			this.ID = System.Guid.NewGuid();
		}

		private EntityRef<User> user = default(EntityRef<User>);

		private EntityRef<Project> project = default(EntityRef<Project>);

		[Column(Name="ID", DbType="uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
		public System.Guid ID { get; set; }

		/// <summary>
		/// ID, UserID and ProjectID are all marked as primary key, so LINQ to SQL treats the three
		/// together as one composite key.
		/// </summary>
		[Column(Name="UserID", DbType="uniqueidentifier", IsPrimaryKey=true)]
		public System.Guid UserID { get; set; }

		[Association(Storage="user", ThisKey="UserID", OtherKey="ID"), XmlIgnore]
		public User User 
		{ 
			get { return this.user.Entity; }
			// Assigning null is ignored, so the link cannot be cleared through this property; a
			// non-null user also copies its ID into UserID.
			set
			{
				if (value == null)
					return;

				this.user.Entity = value;
				this.UserID = value.ID;
			}
		}

		[Column(Name="ProjectID", DbType="uniqueidentifier", IsPrimaryKey=true)]
		public System.Guid ProjectID { get; set; }

		[Association(Storage="project", ThisKey="ProjectID", OtherKey="ID"), XmlIgnore]
		public Project Project 
		{ 
			get { return this.project.Entity; }
			set
			{
				if (value == null)
					return;

				this.project.Entity = value;
				this.ProjectID = value.ID;
			}
		}

		[Column(Name="WageHour", DbType="money")]
		public decimal WageHour { get; set; }
	}
    #endregion
}
