/*
 * Shows an expert's reply to a question. The caller builds a Data from either a player expert or a
 * friend expert, along with option indices in Weights and a response type. Initialize first clears
 * any avatar or expert card spawned by an earlier call. It then spawns the one that matches the
 * filled Data field. SetResponse finally picks the body text and shows zero, one or two option
 * letters, colored as correct or as removed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utilities;
using static Game.PowerUps;

public class ExpertAnswerModal : GenericModal
{
    /// <summary>
    /// Each constructor sets exactly one of Expert and FriendExpert and leaves the other null, and
    /// Initialize uses that to choose what to display.
    /// </summary>
    public struct Data
    {
        public FriendExpertManager.FriendExpertInfo FriendExpert;
        public Model.PlayerExpert Expert;
        public List<int> Weights;
        public ExpertResponseType ExpertResponseType;

        public Data(Model.PlayerExpert expert, List<int> weights, ExpertResponseType expertResponseType)
        {
            FriendExpert = null;
            Expert = expert;
            Weights = weights;
            ExpertResponseType = expertResponseType;
        }
        public Data(FriendExpertManager.FriendExpertInfo friendExpert, List<int> weights, ExpertResponseType expertResponseType)
        {
            Expert = null;
            FriendExpert = friendExpert;
            Weights = weights;
            ExpertResponseType = expertResponseType;
        }
    }

    [SerializeField] private Text expertNameText;
    [SerializeField] private Text bodyText;

    [SerializeField] private Text letterText1;
    [SerializeField] private Text letterText2;

    [SerializeField] private PrefabInstantiator avatarInstantiator;
    [SerializeField] private PrefabInstantiator expertInstantiator;

    [SerializeField] private Color correctOptionColor;
    [SerializeField] private Color incorrectOptionColor;

    /// <summary>
    /// Maps an option index from Weights to its letter, so Weights values must lie between 0 and 3;
    /// e.g. a weight of 2 shows C.
    /// </summary>
    private string[] letters = new [] { "A", "B", "C", "D" };

    public void Initialize(Data data)
    {
        SetCloseAndBackButtonAction(Dismiss);

        ResetDefaults();

        // A player expert is checked first. If neither field is set, no avatar or card is spawned
        // and the name text is not changed.
        if (data.Expert != null)
        {
            expertNameText.text = (string)data.Expert.Expert.Name;
            var item = expertInstantiator.Instantiate<ExpertMenuItem>();
            item.Initialize(0, data.Expert.Expert, 0, null, new ExpertMenuItem.ExpertOptionsData(false, false, false));
        }
        else if (data.FriendExpert != null)
        {
            var avatar = avatarInstantiator.Instantiate<UserAvatarDisplay>();
            avatar.InitializeEmpty();

            // The friend's name and avatar come from the friends list. An unknown user id leaves
            // the name blank and the avatar in its empty state.
            if (FriendManager.Friends.ContainsKey(data.FriendExpert.UserId))
            {
                expertNameText.text = FriendManager.Friends[data.FriendExpert.UserId].DisplayName;
                avatar.SetAvatar(FriendManager.Friends[data.FriendExpert.UserId].DisplayAvatar);
            }
            else
            {
                expertNameText.text = string.Empty;
            }
        }

        SetResponse(data);
    }

    /// <summary>
    /// Runs before anything is spawned, so that repeated Initialize calls do not stack avatars or
    /// cards on top of one another.
    /// </summary>
    private void ResetDefaults()
    {
        avatarInstantiator.DestroyObject();
        expertInstantiator.DestroyObject();
    }

    private void SetResponse(Data data)
    {
        // CORRECT and REMOVE1 read only Weights[0], REMOVE2 reads the first two entries, and
        // NO_ANSWER reads none. A response type not listed here leaves the texts as they were.
        switch (data.ExpertResponseType)
        {
            case ExpertResponseType.CORRECT:
                {
                    bodyText.text = TranslationStore.Get("expert_answer_modal.answer");

                    letterText1.text = letters[data.Weights[0]];
                    letterText1.color = correctOptionColor;
                    letterText1.gameObject.SetActive(true);
                    letterText2.gameObject.SetActive(false);
                }
                break;

            case ExpertResponseType.NO_ANSWER:
                {
                    bodyText.text = TranslationStore.Get("expert_answer_modal.no_help");

                    letterText1.gameObject.SetActive(false);
                    letterText2.gameObject.SetActive(false);
                }
                break;

            // Here the single letter is the option being taken away, so it uses the incorrect
            // color instead of the correct one.
            case ExpertResponseType.REMOVE1:
                {
                    bodyText.text = TranslationStore.Get("expert_answer_modal.remove");

                    letterText1.text = letters[data.Weights[0]];
                    letterText1.color = incorrectOptionColor;
                    letterText1.gameObject.SetActive(true);
                    letterText2.gameObject.SetActive(false);
                }
                break;

            case ExpertResponseType.REMOVE2:
                {
                    bodyText.text = TranslationStore.Get("expert_answer_modal.remove");

                    letterText1.text = letters[data.Weights[0]];
                    letterText2.text = letters[data.Weights[1]];
                    letterText1.color = incorrectOptionColor;
                    letterText2.color = incorrectOptionColor;
                    letterText1.gameObject.SetActive(true);
                    letterText2.gameObject.SetActive(true);
                }
                break;
        }
    }
}
