/*
 * Checks that DatabaseSettings clones deeply, prints itself and sorts by bench name, and that its
 * static getters pull server, database, user and password out of a semicolon-separated connection
 * string.
 */
using System.Collections.Generic;
using Xunit;

namespace Common.Tests
{
	public class DatabaseSettingsTests
	{
		[Fact]
		public void Clone_IsDeepAndSortingOrdersByBenchName()
		{
			DatabaseSettings bench=new DatabaseSettings();
			bench.BenchName="B2";
			bench.IsRealBench=true;
			bench.UsersDBSettings.ConnectionString="SERVER=u;";
			DatabaseSettings copy=(DatabaseSettings)bench.Clone();
			// The original's string stays unchanged, so Clone copies the nested users settings
			// instead of sharing them.
			copy.UsersDBSettings.ConnectionString="SERVER=changed;";
			Assert.Equal("SERVER=u;",bench.UsersDBSettings.ConnectionString);
			Assert.True(copy.IsRealBench);
			// Connection strings never set print as empty text after their labels.
			Assert.Equal("B2 config= results= events= users=SERVER=changed;",copy.ToString());

			DatabaseSettings first=new DatabaseSettings();
			first.BenchName="A1";
			List<DatabaseSettings> benches=new List<DatabaseSettings>{bench,first};
			// Sort goes through CompareTo, so A1 comes first although it was added second.
			benches.Sort();
			Assert.Same(first,benches[0]);
			Assert.Equal(0,first.CompareTo("A1"));
		}

		[Fact]
		public void GetFromConnectionString_ReadsEachPart()
		{
			const string connection="SERVER=db1;DATABASE=bench;UID=op;PWD=secret";
			Assert.Equal("db1",DatabaseSettings.GetDBServer(connection));
			Assert.Equal("bench",DatabaseSettings.GetDBName(connection));
			Assert.Equal("op",DatabaseSettings.GetDBUser(connection));
			Assert.Equal("secret",DatabaseSettings.GetDBPassword(connection));
			// The last pair is read even without a trailing semicolon.
			Assert.Equal("b",DatabaseSettings.GetDBName("SERVER=a;DATABASE=b"));
			// With both USER and UID present, the USER value wins over the later UID.
			Assert.Equal("root",DatabaseSettings.GetDBUser("USER=root;UID=other;"));
			// A missing key gives an empty string, not null.
			Assert.Equal(string.Empty,DatabaseSettings.GetDBPassword("SERVER=a;"));
		}
	}
}
