/*
 * Wraps a campaign Stage for display, giving its name as the title and looking up its background
 * sprite by the stage's reference.
 */
using UnityEngine;
using Model;

namespace Game {
    public class CampaignStageDecorator : IDecorator {
        private Stage stage;

        public CampaignStageDecorator(Stage stage) {
            this.stage = stage;
        }

        public string Title { get { return stage.Name; }}

        public Sprite StageBG(SpriteDictionary campaignStageBgs) {
            return campaignStageBgs.Get(stage.Reference);
        }
    }
}
