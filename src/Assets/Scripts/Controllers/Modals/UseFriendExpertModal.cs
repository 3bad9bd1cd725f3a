/*
 * Shows the player's friend experts for the current question, or a connect or invite panel when no
 * list can be shown, and closes once a friend expert is used.
 */
using System.Collections.Generic;
using System.Linq;
using Game;
//using Game.PowerUps;
using Model;
using UnityEngine;
using UnityEngine.Events;
using View;

public class UseFriendExpertModal : GenericModal
{
    [SerializeField] private ScrollList expertList;
    [SerializeField] private GameObject connectPanel;
    [SerializeField] private GameObject invitePanel;

    public new struct Data
    {
        public List<FriendExpertManager.FriendExpertInfo> FriendExperts;
        public Question.SubjectType Subject;
        public ActiveQuestion ActiveQuestion;
        public int TotalQuestions;
        public string StageReference;

        public Data(List<FriendExpertManager.FriendExpertInfo> friendExperts, ActiveQuestion activeQuestion, int totalQuestions, string stageReference)
        {
            FriendExperts = friendExperts;
            Subject = activeQuestion.Question.Subject;
            ActiveQuestion = activeQuestion;
            TotalQuestions = totalQuestions;
            StageReference = stageReference;
        }
    }

    private Data data;

    public void Initialize(Data data)
    {
        this.data = data;
        this.SetCloseAndBackButtonAction(this.Dismiss);

        // Without full Facebook authentication, only the connect panel shows. Returning here also
        // skips the list and the use listener.
        if (!AuthenticationStore.FullyAuthenticatedWith(FacebookManager.AuthProvider))
        {
            this.connectPanel.SetActive(true);
            return;
        }

        // A friend counts unless its state is Unavailable. If no friend counts, the invite panel
        // is shown instead of the list.
        bool isInviter(FriendExpertManager.FriendExpertInfo expert) => !(expert.State == FriendExpertManager.FriendExpertState.Unavailable);
        if (!data.FriendExperts.Contains(isInviter))
        {
            this.invitePanel.SetActive(true);
            return;
        }

        // The scroll is reset once here, so the item population below is told not to reset it
        // again.
        expertList.ResetScrollPosition();

        expertList.AddItemsAndInit<UseFriendExpertModalItem, FriendExpertManager.FriendExpertInfo>(data.FriendExperts, (UseFriendExpertModalItem item, FriendExpertManager.FriendExpertInfo itemData, int index) => {
            item.Initialize(itemData, this.data.ActiveQuestion, this.data.TotalQuestions);
        }, dontResetScrollPosition: true);

        // Any friend expert response closes the modal, and the response itself is ignored.
        this.Listen(EventKeys.QuestionUseFriendExpert, (Game.PowerUps.FriendExpertResponse _) => {
            this.Dismiss();
        } );
    }
}
