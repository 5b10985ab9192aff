/*
 * Maps a UserSettings row that holds one setting for one user, stored like SystemSetting as UTF-8
 * bytes plus a Type tag that GetValue<T> switches on. The typed SetValue overloads encode a value
 * and set the tag, and SetValue(object) routes an untyped value to one of them. Here the Value
 * column is a LINQ Binary, so byte arrays convert to it on assignment, and ToArray copies the
 * bytes out for decoding.
 */
using System;
using System.Linq;
using System.Text;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Drawing.Imaging;
using System.Xml.Serialization;

namespace Library.Definitions
{   
	#region UserSetting.cs
	[Table(Name="UserSettings")]
    public class UserSetting
    {
		public UserSetting()
		{
			// ID starts as Guid.Empty, and nothing in this class assigns another value, although
			// ID is the primary key.
			this.ID = Guid.Empty;
		}
		
		private EntityRef<User> user = default(EntityRef<User>);
		
		[Column(Name="ID", DbType="uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
		public Guid ID { get; set; }

		[Column(Name="UserID", DbType="uniqueidentifier")]
		public Guid UserID { get; set; }

		[Association(Storage="user", ThisKey="UserID", OtherKey="ID"), XmlIgnore]
		public User User 
		{ 
			get { return this.user.Entity; }
			// As in UserProject, assigning null is ignored and a non-null user's ID is copied into
			// UserID.
			set
			{
				if (value == null)
					return;

				this.user.Entity = value;
				this.UserID = value.ID;
			}
		}

		[Column(Name="Key", DbType="nvarchar(255)")]
		public string Key { get; set; }

		[Column(Name="Type", DbType="nvarchar(255)")]
		public string Type { get; set; }

		[Column(Name="Value", DbType="image", UpdateCheck=UpdateCheck.Never)]
		public Binary Value { get; set; }

		public UserSetting SetValue(string str)
		{
			// The byte array converts implicitly to Binary on assignment.
			this.Value = System.Text.Encoding.UTF8.GetBytes(str);
			this.Type = "String";
			return this;
		}

		public UserSetting SetValue(bool status)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(status.ToString());
			this.Type = "Boolean";
			return this;
		}

		public UserSetting SetValue(int number)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(number.ToString());
			this.Type = "Integer";
			return this;
		}

		public UserSetting SetValue(DateTime date)
		{
			// The round-trip "o" format keeps the DateTime Kind and full tick precision, and the
			// RoundtripKind parse in GetValue restores both.
			this.Value = System.Text.Encoding.UTF8.GetBytes(date.ToString("o", CultureInfo.InvariantCulture));
			this.Type = "DateTime";
			return this;
		}

		public UserSetting SetValue(Guid id)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(id.ToString());
			this.Type = "Guid";
			return this;
		}
		
		/// <summary>
		/// Dispatches on the runtime type; a null value returns null and leaves Value and Type
		/// unchanged, any other type without an overload is refused.
		/// </summary>
		public UserSetting SetValue(object obj)
		{
			// Each cast selects a typed overload at compile time, so no branch calls back into
			// this method. The checks run in this order and stop at the first match.
			if( obj is int) {
				return SetValue((int)obj);
			}
			
			if( obj is string) {
				return SetValue((string)obj);
			}
			if(obj is bool) {
				return SetValue((bool)obj);
			}
			if(obj is DateTime) {
				return SetValue((DateTime)obj);
			}
			if(obj is Guid) {
				return SetValue((Guid)obj);
			}
			if(obj != null)
				throw new NotSupportedException("A user setting cannot hold a value of type " + obj.GetType().Name + ".");
			return null;
		}
		
		/// <summary>
		/// An unknown or null Type leaves obj null, so a value type T then throws on the cast.
		/// DateTime is written and parsed in the round-trip format, whatever the culture.
		/// </summary>
		public T GetValue<T>()
        {
			object obj = null;
			
            switch(this.Type) {
            	case "Boolean":
            		// Convert.ToBoolean accepts "True" and "False" regardless of case, which
            		// matches what bool.ToString wrote.
            		obj = Convert.ToBoolean(System.Text.Encoding.UTF8.GetString(this.Value.ToArray()));
            	break;
            	case "Integer":
            		obj = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(this.Value.ToArray()));
            	break;
            	case "String":
            		obj = System.Text.Encoding.UTF8.GetString(this.Value.ToArray());
            	break;
            	case "DateTime":
            		obj = DateTime.Parse(System.Text.Encoding.UTF8.GetString(this.Value.ToArray()), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            	break;
            	case "Guid":
            		// Parses the hyphenated form that Guid.ToString wrote.
            		obj = new Guid(System.Text.Encoding.UTF8.GetString(this.Value.ToArray()));
            	break;
            }

            return (T)obj;
        }
	}
	#endregion
}
