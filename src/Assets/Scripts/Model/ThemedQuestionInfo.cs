/*
 * Holds the settings for one themed question pack read from JSON: the pack to use, a minimum and
 * maximum question count, and odds.
 */
using VelrilixServices.LitJson;

namespace Model
{
	public class ThemedQuestionInfo
	{
		[JsonAlias("pack_reference")]
		public readonly string PackReference;

	[JsonAlias("min_questions")]
	public readonly int MinQuestions;

		[JsonAlias("max_questions")]
		public readonly int MaxQuestions;

		[JsonAlias("odds")]
		public readonly float Odds;

		public ThemedQuestionInfo()
		{
		}

		public ThemedQuestionInfo(string packReference, int minQuestions, int maxQuestions, float odds)
		{
			PackReference = packReference;
			MinQuestions = minQuestions;
			MaxQuestions = maxQuestions;
			Odds = odds;
		}

		[JsonIgnore]
		public string PackReferenceForLang {
			get {
				// English keeps the plain pack reference, and every other language key gets the
				// reference passed through LocaleManager.AppendLangKey.
				return LocaleManager.LangKey == "en" ? PackReference : LocaleManager.AppendLangKey(PackReference);
			}
		}
	}
}
