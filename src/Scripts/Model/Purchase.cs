/*
 * Holds a store purchase loaded from JSON: what it costs, what it gives, and how it is shown. The
 * GetOutput methods run each output through ScaleOutput. That method may first replace an output
 * with its alternate, and then scales soft currency by the player's highest unlocked stage when
 * the scaling test is active. A VIP bonus raises that scale for non-LTO purchases.
 * GetOutputWithOnlyVipBonus returns only the difference the bonus makes.
 */
using System;
using VelrilixServices.LitJson;
using UnityEngine;

namespace Model
{
	public class Purchase
	{
		/// <summary>
		/// Also used as the padding width for StoreReference.
		/// </summary>
		public const int MIN_STORE_REF_LENGTH = 3;

		[JsonAlias("reference", false)] public readonly string Reference;
		[JsonAlias("product_name", false)] public readonly string ProductNameReference;
		[JsonAlias("input_item", false)] public readonly string InputItem;
		[JsonAlias("input_quantity", false)] public readonly int InputQuantity;
		[JsonAlias("output", false)] public readonly ItemAmountWithData[] Output;
		[JsonAlias("is_l_t_o", false)] public readonly bool IsLTO;
		[JsonAlias("unfixed_store_reference", false)] public readonly string UnfixedStoreReference;
		[JsonAlias("badge_type", false)] public readonly string BadgeType;

		[JsonIgnore] private string storeReference;

		public Purchase() { }

		public Purchase(string reference, string productNameReference, string inputItem, int inputQuantity,
			ItemAmountWithData[] output, bool isLTO, string unfixedStoreReference, string badgeType)
		{
			Reference = reference;
			ProductNameReference = productNameReference;
			InputItem = inputItem;
			InputQuantity = inputQuantity;
			Output = output;
			IsLTO = isLTO;
			UnfixedStoreReference = unfixedStoreReference;
			BadgeType = badgeType;
		}

		[JsonIgnore]
		public Translation ProductName => TranslationStore.Get(ProductNameReference);

		[JsonIgnore]
		public string StoreReference
		{
			get
			{
				// Computed once and cached. For example, "7" becomes "007", and references of
				// three or more characters stay unchanged.
				if (storeReference == null)
					storeReference = UnfixedStoreReference.PadLeft(MIN_STORE_REF_LENGTH, '0');
				return storeReference;
			}
		}

		[JsonIgnore] public bool InAppPurchase => InputItem == "real_money";

		[JsonIgnore]
		public bool DisablesAds =>
			InAppPurchase && InputQuantity >= SettingsStore.GetInt("min_iap_for_ad_free") && !ABTests.IsActive("vip");

		[JsonIgnore]
		public StoreBadges.Type BadgeTypeEnum =>
			string.IsNullOrEmpty(BadgeType)
				? StoreBadges.Type.None
				: BadgeType.ParseEnum<StoreBadges.Type>();

		public static float GetBaseSoftCurrencyScale(User user)
		{
			var baseStageIndex = SettingsStore.GetInt("base_stage_index_to_start_scaling");
			// The stage index never drops below the base index from settings. With an index of 6
			// and a divider of 3, the scale is 2^2, which is 4.
			var stageIndex = Math.Max(baseStageIndex, StageStore.GetMaxUnlockedStageIndex(user.Level));
			return Mathf.Pow(2, stageIndex / SettingsStore.GetFloat("scale_soft_currency_stage_divider"));
		}

		public static float GetBaseLtoSoftCurrencyScale(User user)
		{
			return GetBaseSoftCurrencyScale(user) * SettingsStore.GetFloat("lto_soft_currency_scale");
		}

		public static int ScaleAndRoundSoftCurrency(int amount, float scale)
		{
			// Rounds to the nearest 500, with halves rounded up. For example, 1250 at scale 1
			// gives 2.5 steps, which rounds to 3 steps, so the result is 1500.
			return (int) Math.Round(amount * scale / 500, MidpointRounding.AwayFromZero) * 500;
		}

		public ItemAmountWithData[] GetOutputWithBonuses(User user)
		{
			// With no VIP eligibility the bonus scale is 0, which ScaleOutput treats as no bonus.
			var vipBonusScale = VIPBenefitsHelper.EligibleForBonusCoinsFromShop
				? VIPBenefitsHelper.GetBonusCoinsFromShopMultiplier()
				: 0;
			return Output.AsList().Map(output => ScaleOutput(user, output, vipBonusScale)).ToArray();
		}

		public ItemAmountWithData[] GetOutputWithoutVipBonus(User user)
		{
			return Output.AsList().Map(output => ScaleOutput(user, output, 0)).ToArray();
		}

		public ItemAmountWithData[] GetOutputWithOnlyVipBonus(User user,
			VIPBenefit specificBenefit = null)
		{
			// A benefit of any other type is ignored, and the player's current eligibility is used
			// instead.
			if (specificBenefit != null && specificBenefit.Type != VIPBenefit.Types.BonusCoinsFromShop)
				specificBenefit = null;

			var vipBonusScale = 0f;
			if (specificBenefit == null)
			{
				vipBonusScale = VIPBenefitsHelper.EligibleForBonusCoinsFromShop
					? VIPBenefitsHelper.GetBonusCoinsFromShopMultiplier()
					: 0;
			}
			else
			{
				vipBonusScale = specificBenefit.BonusCoinsFromShopMultiplier;
			}

			return Output
				.AsList()
				.Map(output =>
				{
					var normalOutput = ScaleOutput(user, output, vipBonusScale);
					var outputWithoutVipBonus = ScaleOutput(user, output, 0f);
					// Subtracts the output scaled without the bonus from the output scaled with
					// it. Entries whose difference is not positive are dropped, so items that do
					// not scale disappear.
					return new ItemAmountWithData(normalOutput.ItemReference, normalOutput.Amount - outputWithoutVipBonus.Amount);
				})
				.FindAll(output => output.Amount > 0)
				.ToArray();
		}

		private ItemAmountWithData ScaleOutput(User user, ItemAmountWithData output, float vipBonusScale)
		{
			// Any alternate replacement happens before scaling, so scaling checks the replaced
			// item's reference.
			var process = output.ReplacedByAltIfNeeded();
			if (process.ItemReference == "soft_currency" &&
			    ABTests.IsActive("scale_purchase_soft_currency"))
			{
				return process.WithNewAmount(ScaleAndRoundSoftCurrency(process.Amount,
					GetSoftCurrencyScaleWithBonuses(user, vipBonusScale)));
			}

			return process;
		}

		private float GetSoftCurrencyScaleWithBonuses(User user, float vipBonusScale)
		{
			// Non-LTO purchases multiply by 1 plus the VIP bonus, so a bonus of 0.5 makes the
			// scale 1.5 times larger.
			if (!IsLTO)
			{
				var scale = GetBaseSoftCurrencyScale(user);
				if (vipBonusScale > 0)
					scale *= 1 + vipBonusScale;
				return scale;
			}

			// LTO purchases ignore the VIP bonus and use the base scale times the LTO setting.
			return GetBaseLtoSoftCurrencyScale(user);
		}
	}
}
