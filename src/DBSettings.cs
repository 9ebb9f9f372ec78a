/*
 * Pairs a database type with its connection string; Clone returns a new instance holding the same
 * two values.
 */
using System;

namespace Common
{
	public class DBSettings : ICloneable
	{
		public DBType DbType;
		public string ConnectionString;

		public DBSettings()
		{
		}
		public DBSettings(DBType dbType,string connectionString):base()
		{
			DbType=dbType;
			ConnectionString=connectionString;
		}

		public object Clone()
		{
			return new DBSettings(DbType,ConnectionString);
		}
	}
}
