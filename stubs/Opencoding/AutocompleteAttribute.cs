// Stand-in for the Opencoding debug console's AutocompleteAttribute (Opencoding.CommandHandlerSystem, a Unity store asset, not available here): names the static method of a type whose names a command's argument may take.
using System;
using System.Collections.Generic;
using System.Linq;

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

		// The names the member offers now: the callers name a public static parameterless method that gives them.
		public List<string> Options()
		{
			return ((IEnumerable<string>)Type.GetMethod(MemberName, Type.EmptyTypes).Invoke(null, null)).ToList();
		}
	}
}
