/*
 * Maps one row of the SystemSettings table to a setting whose value is kept as raw bytes, with a
 * Type tag that says how to read them back. Each SetValue overload encodes a value and sets the
 * tag, and GetValue<T> switches on that tag to decode, so a setting must be written through
 * SetValue before it can be read. The static Insert, Get and Delete look rows up by Key regardless
 * of case. Each comes in two forms: one opens its own Database and submits, the other only queues
 * work on the caller's context.
 */
#region Using Directives

using System;
using System.Linq;

using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.IO;
using Library;
#endregion

namespace Library.Definitions
{
	#region SystemSetting.cs
	[Table(Name="SystemSettings")]
    public class SystemSetting
    {
		public SystemSetting()
		{
			this.Locked = false;
			this.ID = System.Guid.NewGuid();
			this.Attribute = "";
		}
		
		[Column(Name="ID", DbType="uniqueidentifier", IsPrimaryKey=true, IsDbGenerated=false, CanBeNull=false), XmlAttribute]
		public System.Guid ID { get; set; }

		[Column(Name="Key", DbType="nvarchar(255)")]
		public string Key { get; set; }

		[Column(Name="Type", DbType="nvarchar(255)")]
		public string Type { get; set; }

		/// <summary>
		/// This column is left out of the optimistic concurrency check that LINQ to SQL runs on
		/// update, because image columns cannot be compared there.
		/// </summary>
		[Column(Name="Value", DbType="image", UpdateCheck=UpdateCheck.Never)]
		public byte[] Value { get; set; }

		[Column(Name="Attribute", DbType="nvarchar(100)")]
		public string Attribute { get; set; }

		[Column(Name="Locked", DbType="bit")]
		public bool Locked { get; set; }

		public SystemSetting SetValue(string text)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(text);
			this.Type = "String";
			return this;
		}

		public SystemSetting SetValue(bool status)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(status.ToString());
			this.Type = "Boolean";
			return this;
		}

		public SystemSetting SetValue(int number)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(number.ToString());
			this.Type = "Integer";
			return this;
		}

		public SystemSetting SetValue(decimal num)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(num.ToString());
			this.Type = "Decimal";
			return this;
		}

		public SystemSetting SetValue(CultureInfo culture)
		{
			this.Value = System.Text.Encoding.UTF8.GetBytes(culture.ToString());
			this.Type = "CultureInfo";
			return this;
		}

		public SystemSetting SetValue(Color c)
		{
			// The colour is stored as its signed ARGB integer in text form, so opaque red
			// (0xFFFF0000) becomes "-65536", which GetValue passes back to Color.FromArgb.
			this.Value = System.Text.Encoding.UTF8.GetBytes(c.ToArgb().ToString());
			this.Type = "Color";
			return this;
		}

		public SystemSetting SetValue(Image img, ImageFormat format)
		{
			MemoryStream ms = new MemoryStream();
			img.Save(ms,format);
			this.Value = ms.ToArray();			
			this.Type = "Image";
			// Attribute keeps the lower-cased format name, so ImageFormat.Png gives "png", which
			// SaveImage later uses as the file extension.
			this.Attribute = format.ToString().ToLower();
			return this;
		}
		
		/// <summary>
		/// Writes the raw bytes, creating or overwriting the file, and returns the combined path;
		/// with path out, filename logo and Attribute png it returns out\logo.png on Windows.
		/// </summary>
		public string SaveImage(string path,string filename) {
			filename = Path.Combine(path,filename + "." + this.Attribute);
			var fs = new System.IO.FileStream(filename,System.IO.FileMode.Create,System.IO.FileAccess.Write);
			fs.Write(this.Value,0,this.Value.Length);
			fs.Close();
			return filename;
		}

		/// <summary>
		/// Decoding follows Type, not T, so T must match what the tag yields, such as bool for
		/// "Boolean". An unknown or null Type leaves obj null, which throws on the cast when T is a
		/// value type.
		/// </summary>
		public T GetValue<T>()
		{
			object obj = null;
			
			switch(this.Type) {
                case "Boolean":
                	obj = Convert.ToBoolean(System.Text.Encoding.UTF8.GetString(this.Value));
                	break;
                case "Integer":
                	obj = Convert.ToInt32(System.Text.Encoding.UTF8.GetString(this.Value));
                	break;
                case "Decimal":
                	obj = Convert.ToDecimal(System.Text.Encoding.UTF8.GetString(this.Value));
                	break;
                case "String":
                	obj = System.Text.Encoding.UTF8.GetString(this.Value);
                	break;
                case "CultureInfo":
                	obj = CultureInfo.GetCultureInfo(System.Text.Encoding.UTF8.GetString(this.Value));
                	break;
                case "Color":
                	obj = Color.FromArgb(Convert.ToInt32(System.Text.Encoding.UTF8.GetString(this.Value)));
                	break;
                case "Image":
                	// The stream is not disposed because GDI+ needs it open for as long as the
                	// returned image is used.
                	var ms = new MemoryStream(this.Value);
                	obj = Image.FromStream(ms);
                	break;
            }

            return (T)obj;
		}
		
		public static void Insert(SystemSetting s)
		{
			using(Database db = new Database()) {
				Insert(s,db);
				db.SubmitChanges();
			}
		}
		
		public static void Insert(SystemSetting s,Database db)
		{
            // A duplicate key, compared without case, is skipped silently, and nothing is
            // submitted here.
            if (db.SystemSettings.Count(sr => sr.Key.ToLower() == s.Key.ToLower()) == 0) {
                db.SystemSettings.InsertOnSubmit(s);
            }
		}
		
		public static SystemSetting Get(string key)
		{
			using(Database db = new Database()) {
				return Get(key,db);
			}
		}
		
		public static SystemSetting Get(string key,Database db)
		{
            // Returns null when no key matches; Single throws if more than one row matches.
            if (db.SystemSettings.Count(sr => sr.Key.ToLower() == key.ToLower()) != 0) {
				return (from sr in db.SystemSettings where sr.Key.ToLower() == key.ToLower() 
	                           select sr).Single();
            }
            return null;
		}
		
		public static void Delete(SystemSetting s)
		{
			using(Database db = new Database()) {
				Delete(s,db);
				db.SubmitChanges();
			}
		}
		
		public static void Delete(SystemSetting s,Database db)
		{
            // Queues a delete only when exactly one stored row matches s.Key. The row deleted is
            // the one loaded by db, not s itself, so s may come from another context.
            if (db.SystemSettings.Count(sr => sr.Key.ToLower() == s.Key.ToLower()) == 1)
                db.SystemSettings.DeleteOnSubmit(db.SystemSettings.Single(t => t.Key.ToLower() == s.Key.ToLower()));
		}
	}
	#endregion
}
