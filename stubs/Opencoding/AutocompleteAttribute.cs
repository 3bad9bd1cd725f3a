// Stand-in for the Opencoding debug console's AutocompleteAttribute (Opencoding.CommandHandlerSystem, a Unity store asset, not available here): names the static member of a type whose values a command's argument may take.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace Opencoding.CommandHandlerSystem
{
	[AttributeUsage(AttributeTargets.Parameter)]
	public sealed class AutocompleteAttribute : Attribute
	{
		public AutocompleteAttribute(Type type, string memberName)
		{
			Type = type;
			MemberName = memberName;
		}

		public Type Type { get; private set; }
		public string MemberName { get; private set; }

		// The names the member offers now: a static property, field or parameterless method giving a string or a sequence.
		public List<string> Options()
		{
			const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
			object value;
			PropertyInfo property = Type.GetProperty(MemberName, flags);
			FieldInfo field = Type.GetField(MemberName, flags);
			MethodInfo method = Type.GetMethod(MemberName, flags, null, Type.EmptyTypes, null);
			if (property != null)
				value = property.GetValue(null);
			else if (field != null)
				value = field.GetValue(null);
			else if (method != null)
				value = method.Invoke(null, null);
			else
				value = null;
			var options = new List<string>();
			if (value is string)
				options.Add((string)value);
			else if (value is IEnumerable)
				foreach (object item in (IEnumerable)value)
					if (item != null)
						options.Add(item.ToString());
			return options;
		}
	}
}
