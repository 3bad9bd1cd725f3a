/*
 * Draws a user's avatar with frame, hat, name, level bar and league tier in one of three modes:
 * the local user, a stranger identified by a profile id, or an empty placeholder. Each Initialize
 * call begins with ResetDefaults, which restores the default icon, clears equipped items and the
 * stranger id, and drops event subscriptions, so a reused display carries nothing over. Only the
 * local-user mode subscribes to avatar, name, league and equipment events. A stranger's picture is
 * fetched only when LoadAvatarForStranger is called, and downloaded textures are destroyed when
 * replaced or when the object is destroyed.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utilities;

public class UserAvatarDisplay : EventListeningBehaviour
{
	private bool isLocalUser = false;
	/// <summary>
	/// Set once a picture has been applied or requested, so LoadAvatarForStranger fetches at most
	/// once per initialization.
	/// </summary>
	private bool avatarLoaded = false;
	/// <summary>
	/// True when the current sprite's texture came from a download and must be destroyed on
	/// replacement or teardown.
	/// </summary>
	private bool discardAvatar = false;
	private string fbId;

	[SerializeField] 
	private Animator frameSpinAnimator = null;
	[SerializeField]
	private GameObject defaultAvatarIcon = null;
	[SerializeField]
	private GameObject missingAvatarIcon = null;
	[SerializeField]
	private Image frameImage = null;
	[SerializeField]
	private Image avatarImage = null;
	[SerializeField]
	private Image defaultAvatarImage = null;
	[SerializeField]
	private Image leagueTierImage = null;
	[SerializeField]
	private Text userNameText = null;
	[SerializeField]
	private Text levelText = null;
	[SerializeField]
	private GameObject levelPanel = null;
	[SerializeField]
	private Slider levelSlider = null;
	[SerializeField]
	private JButton avatarButton = null;
	[SerializeField]
	private Button avatarButtonObject = null;
	[SerializeField]
	private SpriteDictionary leagueTierIcons = null;
	[SerializeField]
	private PrefabInstantiator hatInstantiator = null;
	[SerializeField]
	private PrefabInstantiator frameInstantiator = null;
	/// <summary>
	/// Pixel size passed to the profile picture fetch.
	/// </summary>
	public int ImageFetchPixelSize { get; set; }

	public void InitializeForLocalUser(bool interactable = true)
	{
		ResetDefaults();

		isLocalUser = true;
		avatarButton.Interactable = interactable;
		UpdateLocalAvatarDisplay();
	}

	public void InitializeForStranger(string fbId, string hat, string frame, bool interactable = true)
	{
		ResetDefaults();

		isLocalUser = false;
		avatarButton.Interactable = interactable;
		this.fbId = fbId;
		UpdateEquippedItems(hat, frame);
	}

	public void InitializeEmpty()
	{
		ResetDefaults();

		isLocalUser = false;
		avatarButton.Interactable = false;
	}

	private void EnableDefaultAvatarIcon()
	{
		defaultAvatarIcon.SetActive(true);
		missingAvatarIcon.SetActive(false);
		avatarImage.gameObject.SetActive(false);
		avatarButtonObject.targetGraphic = defaultAvatarImage;
	}

	private void ResetDefaults()
	{
		EnableDefaultAvatarIcon();
		SetCurrentLevelProgress(0f);
		avatarLoaded = false;
		// This must run before discardAvatar is cleared below, or a downloaded texture would no
		// longer be recognized and would not be destroyed.
		DestroyDownloadedTexture();
		discardAvatar = false;
		fbId = null;
		ToggleFrameSpin(false);
		ToggleUsername(false);
		ToggleUserLevel(false);
		ToggleLeagueTier(false);
		UpdateEquippedItems(null, null);
		// Called last, so listeners left from an earlier local-user setup are not kept.
		IgnoreAllEvents();
	}

	private void UpdateLocalAvatarDisplay()
	{
		User localUser = Millionaire.Instance.User;

		// Without a cached avatar, the default icon stays until an AvatarUpdate event supplies
		// one.
		if(UserAvatar.Avatar != null)
		{
			SetAvatar(UserAvatar.Avatar);
		}
		else
		{
			EnableDefaultAvatarIcon();
		}

		avatarLoaded = true;
		Listen(EventKeys.AvatarUpdate, () => SetAvatar(UserAvatar.Avatar));
		// A reset event rebuilds the whole local display, which also registers these listeners
		// again after ResetDefaults has dropped them.
		Listen(EventKeys.AvatarReset, 
		() => 
		{
			ResetDefaults();
			UpdateLocalAvatarDisplay();
		});
		
		this.Listen<string>(EventKeys.UserNameUpdate, (fetchedName) => SetUserName(fetchedName));
		Listen(EventKeys.LeaguesUpdated, () => UpdateLeagueTierIconForLocalUser());
		this.Listen<EquippableItem>(EventKeys.ItemEquipped, (unused) => UpdateEquippedItemsForLocalUser());

		SetUserName(AuthenticationStore.UserName);
		UpdateLevel(localUser.Level, localUser.XpForCurrentLevel);
		UpdateLeagueTierIconForLocalUser();
		UpdateEquippedItemsForLocalUser();
	}

	public void SetAvatar(Sprite sprite, bool discardable = false)
	{
		// If this object is in the process of being destroyed, skip this update so we don't try to use an avatarImage that is null
		if(this == null)
		{
			return;
		}

		if(sprite == null)
		{
			EnableDefaultAvatarIcon();
			return;
		}

		// The old texture is destroyed under the previous discardAvatar flag, and the flag for the
		// new sprite is stored afterwards.
		DestroyDownloadedTexture();

		avatarImage.sprite = sprite;
		avatarImage.gameObject.SetActive(true);
		defaultAvatarIcon.SetActive(false);
		missingAvatarIcon.SetActive(false);
		discardAvatar = discardable;
		avatarButtonObject.targetGraphic = avatarImage;
	}

	public void EnableMissingAvatarIcon()
	{
		defaultAvatarIcon.SetActive(false);
		missingAvatarIcon.SetActive(true);
		avatarImage.gameObject.SetActive(false);
	}

	public void ToggleFrameSpin(bool active)
	{
		frameSpinAnimator.enabled = active;
	}

	public void ToggleUsername(bool active)
	{
		userNameText.gameObject.SetActive(active);
	}

	public void SetUserName(string name)
	{
		userNameText.text = name ?? string.Empty;
	}

	public void ToggleUserLevel (bool active)
	{
		levelPanel.SetActive (active);
	}

	public void SetFullUserLevels (int levels)
	{
		levelText.text = levels.ToString();
	}

	public void ToggleLeagueTier (bool active)
	{
		leagueTierImage.gameObject.SetActive (active);

		// For the local user the icon is refreshed, which hides it again when the user's level is
		// not league-eligible.
		if(isLocalUser)
		{
			UpdateLeagueTierIconForLocalUser();
		}
	}

	public void SetLeagueTier(LeagueTier tier)
	{
		if(tier != null)
		{
			leagueTierImage.sprite = leagueTierIcons.Get(tier.IconReference);
		}
	}

	public GameObject GetLevelPanel()
	{
		return levelPanel;
	}

	public void ChangeLevelValues(long xpAmount)
	{
		UpdateLevel(LevelStore.GetLevel(xpAmount), LevelStore.GetXpPair(xpAmount));
	}

	public void AnimateLevelValues(long initialXp, long finalXp, UnityAction onComplete)
	{
		var initialLevel = LevelStore.GetLevel(initialXp);
		var initialXpPair = LevelStore.GetXpPair(initialXp);
		// Ratios are progress within a level; for example, 30 of 120 xp gives 0.25.
		var initialXpRatio = (float) initialXpPair.First / initialXpPair.Second;

		var finalLevel = LevelStore.GetLevel(finalXp);
		var finalXpPair = LevelStore.GetXpPair(finalXp);
		var finalXpRatio = (float) finalXpPair.First / finalXpPair.Second;

		// At the same level, one 0.5 s tween runs between the two ratios. On a level change, two
		// queued 0.3 s tweens run instead: the first fills to 1 and switches the label, and the
		// second fills from 0 to the final ratio before onComplete. Gaining several levels still
		// plays only these two steps.
		if(initialLevel == finalLevel)
		{
			levelText.text = finalLevel.ToString();
			LeanTweenHelper.TweenSlider(levelSlider, initialXpRatio, finalXpRatio, 0.5f).setOnComplete(
				() =>
				{
					onComplete.SafeInvoke();
				});
		}
		else
		{
			levelText.text = initialLevel.ToString();

			var toFillSlider = new Queue<UnityAction>();

			toFillSlider.Enqueue(
				() =>
				{
					LeanTweenHelper.TweenSlider(levelSlider, initialXpRatio, 1.0f, 0.3f).setOnComplete(
						() =>
						{
							levelText.text = finalLevel.ToString();
							// Runs the next queued step, so the second tween starts when the first
							// one finishes.
							toFillSlider.Consume();
						});
				});
			toFillSlider.Enqueue(
				() =>
				{
					LeanTweenHelper.TweenSlider(levelSlider, 0.0f, finalXpRatio, 0.3f).setOnComplete(
						() =>
						{
							onComplete.SafeInvoke();
						});
				});
			toFillSlider.Consume();
		}  
	}

	private void UpdateLevel(int level, Pair<int, int> xpPair)
	{
		SetFullUserLevels(level);

		// For example, a pair of 45 and 60 gives 0.75, and SetCurrentLevelProgress clamps the
		// value to the range 0 to 1.
		var progressRatio = (float) xpPair.First / xpPair.Second;
		SetCurrentLevelProgress(progressRatio);
	}

	private void SetCurrentLevelProgress(float percent)
	{
		levelSlider.value = Mathf.Clamp01(percent);
	}

	public void SetOnClickAction(UnityAction action)
	{
		avatarButton.SetAction(action);
	}

	private void UpdateLeagueTierIconForLocalUser()
	{
		var userIsLeagueEligible = LeaguesHelper.EligibleForLeagues(Millionaire.Instance.User.Level);
		if(!userIsLeagueEligible)
		{
			leagueTierImage.gameObject.SetActive(false);
			return;
		}

		SetLeagueTier(LeaguesHelper.MostRecentTier);
	}

	public void LoadAvatarForStranger(UnityAction<Sprite> onLoad = null)
	{
		// Skips when a picture is already loaded or requested, or when there is no profile id, as
		// in the local and empty modes.
		if(avatarLoaded || string.IsNullOrEmpty(fbId))
		{
			return;
		}

		// Attempt to load the default picture for the friend and update the view if it loads
		avatarLoaded = true;
		// On success the sprite is applied as discardable so its texture is destroyed later.
		// onLoad is invoked either way, with null on failure.
		FacebookManager.FetchFbProfilePictureUsingBestAuthToken(fbId, (texture) => 
		{
			var sprite = Gilbert.SpriteFromTexture2D(texture);
			SetAvatar(sprite, true);
			onLoad.SafeInvoke(sprite);
		},
		() =>
		{
			onLoad.SafeInvoke(null);
		}, ImageFetchPixelSize);
	}

	private void DestroyDownloadedTexture()
	{
		// Only textures from downloaded pictures are destroyed; sprites set without the
		// discardable flag are left alone.
		if(discardAvatar && avatarImage.sprite != null && avatarImage.sprite.texture != null)
		{
			Destroy(avatarImage.sprite.texture);
		}
	}

	public void Darken()
	{
		avatarImage.color = avatarImage.color.DarkOut(0.6f);
		defaultAvatarImage.color = avatarImage.color.DarkOut(0.6f);
		frameImage.color = frameImage.color.DarkOut(0.6f);
	}

	public void UpdateEquippedItems(string hat, string frame)
	{
		// Both slots are cleared first, so a null or empty reference leaves that slot empty.
		hatInstantiator.DestroyObject();
		frameInstantiator.DestroyObject();
		if(!string.IsNullOrEmpty(hat))
		{
			ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(hatInstantiator), new ItemIconHelper.IconDescriptor(hat), null);
		}
		if(!string.IsNullOrEmpty(frame))
		{
			ItemIconHelper.Instance.SetIcon(new ItemIconHelper.ContainerDescriptor(frameInstantiator), new ItemIconHelper.IconDescriptor(frame), null);
		}
	}

	private void UpdateEquippedItemsForLocalUser()
	{
		UpdateEquippedItems(EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Hat), EquippedItems.GetEquippedItemRef(EquippableItem.Slots.Frame));
	}

	/// <summary>
	/// Releases a downloaded texture before the base teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		DestroyDownloadedTexture();
		base.OnDestroy();
	}
}
