/*
 * Holds a bench's four database connections and reads values out of connection strings. Clone
 * copies each DBSettings through that type's own Clone, so the copy can be edited without changing
 * the original. CompareTo orders instances by BenchName only. The static getters all go through
 * GetFromConnectionString, which tries key prefixes in the order given.
 */
using System;

namespace Common
{
	public class DatabaseSettings : ICloneable, IComparable
	{
		public string BenchName;
		public bool IsRealBench;						
		public DBSettings ProceduresDBSettings;
		public DBSettings WaterMetersDBSettings;
		public DBSettings EventsDBSettings;
		public DBSettings UsersDBSettings;

		/// <summary>
		/// Every connection starts as MySql with an empty string, so a freshly built instance has
		/// no null DBSettings for ToString or Clone to meet.
		/// </summary>
		public DatabaseSettings():base()
		{
			BenchName=string.Empty;
			IsRealBench=false;
			ProceduresDBSettings=new DBSettings(DBType.MySql,string.Empty);
			WaterMetersDBSettings=new DBSettings(DBType.MySql,string.Empty);
			EventsDBSettings=new DBSettings(DBType.MySql,string.Empty);
			UsersDBSettings=new DBSettings(DBType.MySql,string.Empty);
		}
		public object Clone()
		{
			DatabaseSettings	bdbs=new DatabaseSettings();
			bdbs.BenchName=BenchName;
			bdbs.IsRealBench=IsRealBench;
			bdbs.ProceduresDBSettings=(DBSettings)ProceduresDBSettings.Clone();
			bdbs.WaterMetersDBSettings=(DBSettings)WaterMetersDBSettings.Clone();
			bdbs.EventsDBSettings=(DBSettings)EventsDBSettings.Clone();
			bdbs.UsersDBSettings=(DBSettings)UsersDBSettings.Clone();
			return bdbs;
		}

		public int CompareTo(object dbs2)
		{
			// Any other type, null included, compares as equal; names use culture-sensitive
			// string.Compare, where a null name sorts first.
			if(!(dbs2 is DatabaseSettings))
				return 0;

			return string.Compare(BenchName,((DatabaseSettings)dbs2).BenchName);
		}
		public static string GetDBServer(string connectionString)
		{
			return GetFromConnectionString(connectionString,new string[]{"SERVER="});
		}
		
		public static string GetDBName(string connectionString)
		{
			return GetFromConnectionString(connectionString,new string[]{"DATABASE="});
		}

		public static string GetDBUser(string connectionString)
		{
			// USER= is tried before UID=, and the first key found in the string decides the
			// result.
			return GetFromConnectionString(connectionString,new string[]{"USER=","UID="});
		}
		public static string GetDBPassword(string connectionString)
		{
			return GetFromConnectionString(connectionString,new string[]{"PASSWORD=","PWD="});
		}

		/// <summary>
		/// Returns the value after the first pattern found, up to the next ';' or the end of the
		/// string. Matching is case-sensitive.
		/// </summary>
		public static string GetFromConnectionString(string connectionString,string[] patterns)
		{
			foreach(string pattern in patterns)
			{
				int ix=connectionString.IndexOf(pattern);
				if(ix>=0)
				{
					// Example: "SERVER=db1;DATABASE=x" with SERVER= moves the start to 7 and finds
					// ';' at 10, giving "db1". With no later ';' the rest of the string is
					// returned, and a missing key gives an empty string.
					ix+=pattern.Length;
					int ix2=connectionString.IndexOf(';',ix);
					return ix2>0 ? connectionString.Substring(ix,ix2-ix) : connectionString.Substring(ix);
				}
			}
			return string.Empty;
		}

		public override string ToString()
		{
			// Prints BenchName, then the four connection strings under the labels config, results,
			// events and users.
			return string.Format("{0} config={1} results={2} events={3} users={4}",BenchName,
				ProceduresDBSettings.ConnectionString,
				WaterMetersDBSettings.ConnectionString,
				EventsDBSettings.ConnectionString,
				UsersDBSettings.ConnectionString);
		}
	}
}
