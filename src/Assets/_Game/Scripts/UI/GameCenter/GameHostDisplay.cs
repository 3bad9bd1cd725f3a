/*
 * Shows a host portrait for a given host and pose. SetImage first hides the image, then only the
 * one handled host at the default pose gets a sprite and is shown. The portrait style comes from
 * the host_portrait A/B test state.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class GameHostDisplay : MonoBehaviour
{
  private const int HOST_PORTRAIT_PAINTERLY = 1;
  private const int HOST_PORTRAIT_STYLIZED = 2;
  private const int HOST_PORTRAIT_REAL = 3;

  [SerializeField]
  private Sprite painterlyChrisHarrisonSprite;
  [SerializeField]
  private Sprite stylizedChrisHarrisonSprite;
  [SerializeField]
  private Sprite realChrisHarrisonSprite;

[SerializeField]
private Image chrisHarrisonHeadAndShoulders;

public void SetImage(GameHostData data)
{
    SetImage(data.Host, data.Pose);
}

public void SetImage(GameHost host, GameHostPose pose)
{
    HideAllImages();

    switch (host)
    {
        case GameHost.ChrisHarrison: SetChrisHarrisonPose(pose); break;
        default: break;
    }
}

private void SetChrisHarrisonPose(GameHostPose pose)
{
    var chosenPortraitSprite = painterlyChrisHarrisonSprite;

    // States 1, 2 and 3 choose the painterly, stylized and real sprites. Any other state keeps the
    // painterly default.
    if (ABTestsNonBoolean.IsState("host_portrait", HOST_PORTRAIT_PAINTERLY))
    {
      chosenPortraitSprite = painterlyChrisHarrisonSprite;
    }
    else if (ABTestsNonBoolean.IsState("host_portrait", HOST_PORTRAIT_STYLIZED))
    {
      chosenPortraitSprite = stylizedChrisHarrisonSprite;
    }
    else if (ABTestsNonBoolean.IsState("host_portrait", HOST_PORTRAIT_REAL))
    {
      chosenPortraitSprite = realChrisHarrisonSprite;
    }

    // Any pose other than Default leaves the image hidden, since SetImage hid it beforehand.
    switch (pose)
    {
        case GameHostPose.Default:
            chrisHarrisonHeadAndShoulders.sprite = chosenPortraitSprite;
            chrisHarrisonHeadAndShoulders.gameObject.SetActive(true);
            break;
        default: break;
    }
}

  private void HideAllImages()
  {
      chrisHarrisonHeadAndShoulders.gameObject.SetActive(false);
  }
}
