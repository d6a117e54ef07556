// Stand-in for SQLite.Net-PCL's PrimaryKey, AutoIncrement and Column attributes, compiled into the projects that
// map tables: the served sqlite-net-pcl matches these three by their exact type, so its own classes are named.
global using PrimaryKeyAttribute = SQLite.PrimaryKeyAttribute;
global using AutoIncrementAttribute = SQLite.AutoIncrementAttribute;
global using ColumnAttribute = SQLite.ColumnAttribute;
