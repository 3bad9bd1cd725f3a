/*
 * Attribute holding a table name for a class, fixed at construction.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class SQLiteTableNameAttribute : Attribute
{
  public SQLiteTableNameAttribute(string tableName)
  {
    TableName = tableName;
  }

  public string TableName
  {
    get;
    private set; 
  }
}
