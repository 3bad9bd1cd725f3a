/*
 * Holds a power-up's configuration loaded from JSON: its base cost, bonus time, whether it is an
 * item, and the settings for how its cost scales. OfferChoice uses BaseCost as a gem value.
 */
using VelrilixServices.LitJson;

namespace Model
{
	public class PowerUp
	{
		[JsonAlias("reference", false)] public readonly string Reference;
		[JsonAlias("base_cost", false)] public readonly int BaseCost;
		[JsonAlias("bonus_time", false)] public readonly int BonusTime;
		[JsonAlias("is_item", false)] public readonly bool IsItem;
		[JsonAlias("linear_cost_scale", false)] public readonly int LinearCostScale;
		[JsonAlias("exponential_cost_scale", false)] public readonly float ExponentialCostScale;
		[JsonAlias("scale_type", false)] public readonly CostScaleType ScaleType;

		/// <summary>
		/// Chooses which of LinearCostScale or ExponentialCostScale the ScaleType selects.
		/// </summary>
		public enum CostScaleType
		{
			None,
			Linear,
			Exponential,
		}

		public PowerUp() { }
		public PowerUp(
			string reference,
			int baseCost,
			int bonusTime,
			bool isItem,
			int linearCostScale,
			float exponentialCostScale,
			CostScaleType scaleType)
		{
			Reference = reference;
			BaseCost = baseCost;
			BonusTime = bonusTime;
			IsItem = isItem;
			LinearCostScale = linearCostScale;
			ExponentialCostScale = exponentialCostScale;
			ScaleType = scaleType;
		}

		/// <summary>
		/// Builds a power-up with zero scale values and CostScaleType.None.
		/// </summary>
		public PowerUp(string reference, int cost, int bonusTime, bool isItem) : this(reference,
			cost,
			bonusTime,
			isItem,
			0,
			0f,
			CostScaleType.None)
		{ }
	}
}
