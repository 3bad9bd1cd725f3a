using UnityEngine;

namespace Game {
    // How a mode dresses its stage: the title and the background of the game screens.
    public interface IDecorator {
        string Title { get; }
        Sprite StageBG(SpriteDictionary campaignStageBgs);
    }
}
