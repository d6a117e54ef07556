// Stand-in for SQLite.Net-PCL's SQLite.Net.Attributes: the served sqlite-net-pcl reads these subclasses of its own
// attributes. It matches PrimaryKey, AutoIncrement and Column by their exact type, so AttributeAliases.cs names its
// own classes for those.
namespace SQLite.Net.Attributes
{
	public class TableAttribute : SQLite.TableAttribute
	{
		public TableAttribute(string name) : base(name)
		{
		}
	}

	public class IndexedAttribute : SQLite.IndexedAttribute
	{
	}

	public class IgnoreAttribute : SQLite.IgnoreAttribute
	{
	}
}
