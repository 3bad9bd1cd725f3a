// Stand-in for the attributes of the maker's LitJson fork (VelrilixServices.LitJson, not available here):
// markers that the JsonMapper replacement reads.
using System;

namespace VelrilixServices.LitJson
{
	/// <summary>
	/// Names the JSON key of a field or property. Unless acceptOriginal is false, reading also takes the
	/// member's own name (data written before the member had its alias).
	/// A non-public member that carries an alias is mapped too.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonAlias : Attribute
	{
		public JsonAlias(string alias, bool acceptOriginal = true)
		{
			Alias = alias;
			AcceptOriginal = acceptOriginal;
		}

		public string Alias { get; private set; }

		public bool AcceptOriginal { get; private set; }
	}

	/// <summary>The member is left out of reading and writing.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnore : Attribute { }

	/// <summary>A non-public member is read and written like a public one.</summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonInclude : Attribute { }
}
