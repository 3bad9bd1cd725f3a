/*
 * Holds a reference together with an array of cash values, read from the JSON fields "reference"
 * and "cash".
 */
using VelrilixServices.LitJson;

namespace Model
{
	public class QuestionTierValues
	{
		[JsonAlias("reference", false)] public readonly string Reference;
		[JsonAlias("cash", false)] public readonly int[] Cash;

		public QuestionTierValues() { }

		public QuestionTierValues(string reference, int[] cash)
		{
			Reference = reference;
			Cash = cash;
		}
	}
}
