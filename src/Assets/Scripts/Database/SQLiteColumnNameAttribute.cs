using System;

/**
 * Properties that have this attribute will use the specified columnName
 * when getting and setting the property in the database.
 */
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class SQLiteColumnNameAttribute : Attribute
{
  public SQLiteColumnNameAttribute(string columnName)
  {
    ColumnName = columnName;
  }

  /// <summary>
  /// Set only by the constructor, so it stays fixed once declared.
  /// </summary>
  public string ColumnName
  {
    get;
    private set; 
  }
}
