/*
 * Expands {...} placeholders in a template string. Date parts and values from system settings are
 * always filled, and customer, project or invoice fields are filled when the object passed is of
 * that type. Number placeholders take the next value from a counter setting and increment it in
 * the database, so each expansion uses up one number.
 */
using System;
using System.Linq;
using Library.Definitions;

namespace Library
{
	public class StringFormator
	{
		public static string Format(string s)
		{
			return StringFormator.Format(s,null);
		}
		
		public static string Format(string s,object o)
		{
			// Date parts are not padded, so March gives "3", not "03".
			if(s.Contains("{DateTime.Now.Year}")) {
				s = s.Replace("{DateTime.Now.Year}",DateTime.Now.Year.ToString());
			}

			if(s.Contains("{DateTime.Now.Month}")) {
				s = s.Replace("{DateTime.Now.Month}",DateTime.Now.Month.ToString());
			}

			if(s.Contains("{DateTime.Now.Day}")) {
				s = s.Replace("{DateTime.Now.Day}",DateTime.Now.Day.ToString());
			}
			
			if(s.Contains("{Culture.CurrencySymbol}")) {
				// This needs the General.Culture and General.Company.Tax settings in the engine
				// cache; if either is missing, GetValue is called on null and throws.
				s = s.Replace("{Culture.CurrencySymbol}",Engine.Instance.GetSystemSetting("General.Culture").GetValue<System.Globalization.CultureInfo>().NumberFormat.CurrencySymbol);
			}
			
			if(s.Contains("{General.Company.Tax}")) {
				s = s.Replace("{General.Company.Tax}",Engine.Instance.GetSystemSetting("General.Company.Tax").GetValue<int>().ToString());
			}
			
			if(o is Invoice) {
				s = FormatInvoice(s,o as Invoice);
			}
			
			if(o is Customer) {
				s = FormatCustomer(s,o as Customer);
			}
			
			if(o is Project) {
				s = FormatProject(s,o as Project);
			}
			return s;
		}
		
		private static string FormatCustomer(string s,Customer c) {
			// Reads the counter, writes it into every occurrence of the placeholder, then stores
			// the value plus one, so a stored 42 puts "42" into the text and leaves 43. The row
			// comes from this context, so the change made by SetValue is submitted here.
			if(s.Contains("{Customer.Number.Current}")) {
				using(Database db = new Database()) {
					SystemSetting cnc = Engine.Instance.GetSystemSetting("Customer.Number.Current",db);
					s = s.Replace("{Customer.Number.Current}",cnc.GetValue<int>().ToString());
					cnc.SetValue(cnc.GetValue<int>() + 1);
					db.SubmitChanges();
				}
			}
			return s;
		}
		
		private static string FormatProject(string s,Project p) {
			if(s.Contains("{Project.Customer.Number}")) {
				s = s.Replace("{Project.Customer.Number}",p.Customer.Number);
			}
			
			if(s.Contains("{Project.Number.Current}")) {
				using(Database db = new Database()) {
					SystemSetting pnc = Engine.Instance.GetSystemSetting("Project.Number.Current",db);
					s = s.Replace("{Project.Number.Current}",pnc.GetValue<int>().ToString());
					pnc.SetValue(pnc.GetValue<int>() + 1);
					db.SubmitChanges();
				}
			}
			return s;
		}
		
		private static string FormatInvoice(string s,Invoice i)
		{
			if(s.Contains("{Accounting.Customer.Number}")) {
				s = s.Replace("{Accounting.Customer.Number}",i.Project.Customer.Number);
			}
			
			if(s.Contains("{Accounting.Number.Current}")) {
				using(Database db = new Database()) {
					SystemSetting ainc = Engine.Instance.GetSystemSetting("Accounting.Number.Current",db);
					s = s.Replace("{Accounting.Number.Current}",ainc.GetValue<int>().ToString());
					ainc.SetValue(ainc.GetValue<int>() + 1);
					db.SubmitChanges();
				}
			}
			return s;
		}		
	}
}
