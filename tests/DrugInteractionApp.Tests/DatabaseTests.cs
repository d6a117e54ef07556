/*
 * Checks that the core's database creation makes the named tables and views and keeps the
 * AUTOINCREMENT key of CategoryInfo.
 */
using DrugInteractionApp.DAL;

namespace DrugInteractionApp.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void CreateDatabaseMakesTheTablesAndViews()
        {
            CoreFixture.NewDatabase();
            using var db = Database.DBConnection;
            var names = db.QueryScalars<string>("SELECT name FROM sqlite_master WHERE type IN ('table','view')");
            Assert.Contains("CategoryInfo", names);
            Assert.Contains("RecommendedBrands", names);
            Assert.Contains("Interaction", names);
            Assert.Contains("Price", names);
            Assert.Contains("GetSearchables", names);
            var sql = db.ExecuteScalar<string>("SELECT sql FROM sqlite_master WHERE name = 'CategoryInfo'");
            // The stored CREATE statement of CategoryInfo must keep its AUTOINCREMENT key.
            Assert.Contains("primary key autoincrement", sql);
        }
    }
}
