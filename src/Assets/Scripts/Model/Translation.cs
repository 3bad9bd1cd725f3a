/*
 * Pairs a reference with its English text, and lets the object be used wherever a string is
 * expected.
 */
using VelrilixServices.LitJson;

namespace Model
{
	public class Translation
	{
		[JsonAlias("reference")]
		public readonly string Reference;

		[JsonAlias("en")]
		public string En { get; set; }

		public Translation() {}

		public Translation(string reference, string en)
		{
			Reference = reference;
			En = en;
		}

		/// <summary>
		/// A null Translation throws here, because En is read without a check.
		/// </summary>
		public static implicit operator string(Translation t)
		{
			return t.En;
		}

		public override string ToString()
		{
			return En;
		}
	}
}
