/*
 * Names a model class and reads that name back by reflection; GetName also searches inherited
 * attributes and throws when the type has none.
 */
using System;

[AttributeUsage(AttributeTargets.Class)]
public class SQLiteModelNameAttribute : Attribute
{
  public SQLiteModelNameAttribute(string modelName)
  {
    ModelName = modelName;
  }

  public string ModelName
  {
    get;
    private set; 
  }

  public static string GetName(Type type)
  {
    object[] attributes = type.GetCustomAttributes(typeof(SQLiteModelNameAttribute), true);
    if (attributes.Length == 0)
      throw new Exception("The model class must have an SQLiteModelName attribute.");
    return ((SQLiteModelNameAttribute)attributes[0]).ModelName;
  }

  public static string GetName(object obj)
  {
    return GetName(obj.GetType());
  }
}
