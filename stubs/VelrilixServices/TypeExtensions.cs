// Stand-in for the VelrilixServices library's Type extensions (the maker's library, not available here).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace VelrilixServices
{
	public static class TypeExtensions
	{
		// The fields that the flags select, declared on the type and on each of its base types.
		public static List<FieldInfo> GetAllFields(this Type type, BindingFlags flags)
		{
			var fields = new List<FieldInfo>();
			for (var declaring = type; declaring != null; declaring = declaring.BaseType)
			{
				fields.AddRange(declaring.GetFields(flags | BindingFlags.DeclaredOnly));
			}
			return fields;
		}
	}
}
