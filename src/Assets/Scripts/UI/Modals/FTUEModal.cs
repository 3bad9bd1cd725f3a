/*
 * Runs a first-time tutorial overlay, one step at a time, from the manager's active step. Each
 * step can lift tagged scene objects above the overlay by giving them a sorting canvas, show a
 * host portrait and a typed-out text panel, and move on either when the full-screen button is
 * tapped or when a highlighted button is clicked. When a tagged object is not in the scene yet, a
 * multi-step tutorial hides the panel and waits for a ready event, then runs the step again.
 * Canvas changes are recorded in a list, so they can be undone when the step ends or the modal
 * hides.
 */
using System.Collections.Generic;
using Model;
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class FTUEModal : GenericModal
{
  [SerializeField] private PrefabInstantiator expertInstantiator;
  [SerializeField] private PrefabInstantiator gameHostInstantiator;
  [SerializeField] private TweenAnimator tweenAnimator;
  [SerializeField] private LayoutElement descriptionLayoutElement;
  [SerializeField] private Text description;
  [SerializeField] private Text nameText;
  [SerializeField] private RectTransform tapAnywhereText;
  [SerializeField] private JButton fullScreenButton;
  [SerializeField] private RectTransform panel;

  /// <summary>
  /// JButtons found under highlighted objects; each click on one of them advances the step, and
  /// they are only collected when the step is not a tap-screen step.
  /// </summary>
  private List<JButton> progressButtons;
  private List<CanvasInfo> canvases;
  /// <summary>
  /// Sorting order given to highlighted canvases, one below the full-screen button's canvas, so
  /// that button still draws above them.
  /// </summary>
  private int canvasOrder;

  /// <summary>
  /// True for a non-tap step that found fewer canvases than it has highlight tags; for example, 2
  /// tags with 1 object found gives 2 &gt; 1. The count is per object, not per tag, so one tag that
  /// matches two objects covers two tags.
  /// </summary>
  public bool ShouldAbort {
    get {
      int count = canvases == null ? 0 : canvases.Count;
      return FTUEManager.ActiveFTUE.TapScreen == false
        && FTUEManager.ActiveFTUE.Highlight.Length > count;
    }
  }

  public override bool HideWhenOtherModalShowsOnTop { get { return false; } }

  public void Initialize(FTUE data)
  {
    Dismissability = ModalDismissability.NotDismissable;
    // Must run before InitForFTUE, because HighlightObjects reads canvasOrder.
    canvasOrder = fullScreenButton.GetComponent<Canvas>().sortingOrder - 1;
    InitForFTUE(data);
  }

  /// <summary>
  /// Returns whether the back press was used; only tap-screen steps advance this way.
  /// </summary>
  public bool ProgressByBackButton()
  {
    if (FTUEManager.ActiveFTUE != null && FTUEManager.ActiveFTUE.TapScreen) {
      ProgressFTUE();
      return true;
    }
    else {
      return false;
    }
  }

  protected override void OnShowComplete()
  {
    fullScreenButton.SetAction(ProgressFTUE);
    fullScreenButton.gameObject.SetActive(FTUEManager.ActiveFTUE.TapScreen);
    VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.FTUEModalAppear(FTUEManager.ActiveFTUE.Reference, FTUEManager.ActiveTriggerParameter);
  }

  protected override void OnHideComplete()
  {
    CanvasCleanUp();
  }

  private void PlayTypeWriterAnimation()
  {
    // Freezes the layout's minimum height at its current height so the panel keeps its size while
    // the text types out; ResetPanelSize sets it back to -1, which turns the minimum off.
    descriptionLayoutElement.minHeight = ((RectTransform)descriptionLayoutElement.gameObject.transform).rect.height;
    tweenAnimator.PlayAnimationByName("typewriter");
  }

  private void ResetPanelSize()
  {
    descriptionLayoutElement.minHeight = -1;
  }

  private void InitForFTUE(FTUE ftue, bool animateOpenWhenReady = false)
  {
    ResetPanelSize();
    CanvasCleanUp();

    tapAnywhereText.gameObject.SetActive(ftue.TapScreen);
    tapAnywhereText.SetAnchorYs(ftue.TapAnywhereHeight);

    if (ftue.Highlight.Length > 0)
    {
      HighlightObjects(ftue.Highlight, ftue.TapScreen == false);
    }
    // The Length == 0 check guards the null list, since canvases is only built when there are tags
    // to highlight.
    bool objectsReady = ftue.Highlight.Length == 0 || ftue.Highlight.Length <= canvases.Count;
    // Only multi-step tutorials wait; a single step with missing objects goes ahead without them.
    bool waitingOnObject = objectsReady == false && FTUEManager.ActiveIsMultiStep;

    if (waitingOnObject)
    {
      Listen(EventKeys.FTUEHighlightObjectReady, OnObjectReady);
      panel.gameObject.SetActive(false);
    }
    else
    {
      // After a wait or a step change, the modal is shown again here; with objects still missing,
      // only the panel is set up.
      if (animateOpenWhenReady && objectsReady)
      {
        Animator.Show(OnShowComplete);
      }

      if (string.IsNullOrEmpty(ftue.Text) == false)
      {
        InitializeHostDisplay(ftue);
        AnimatePanel(ftue);
      }
      else
      {
        panel.gameObject.SetActive(false);
      }
    }
  }

  private void AnimatePanel(FTUE ftue)
  {
    description.text = ftue.Text;
    panel.SetAnchorYs(ftue.PopupHeight);
    panel.gameObject.SetActive(true);

    // While the modal is inactive the typewriter is not scheduled here; OnEnable schedules it
    // instead.
    if (isActiveAndEnabled) { this.OnFrameEnd(PlayTypeWriterAnimation); }
    tweenAnimator.PlayAnimationByName("movepanel");
  }

  private void InitializeHostDisplay(FTUE ftue)
  {
    expertInstantiator.DestroyObject();
    gameHostInstantiator.DestroyObject();

    // The two expert-question steps always use the secondary expert; other steps pick by the
    // host_portrait test state: the classic host for any value but 0, the primary expert for 0.
    bool useExpert = ftue.Reference == "ftue_question_use_expert" || ftue.Reference == "ftue_question_use_expert_v2";

    if (useExpert)
    {
      UseExpertDisplay(false);
    }
    else if (!ABTestsNonBoolean.IsState("host_portrait", 0))
    {
      UseGameHostDisplay(GameHost.ChrisHarrison, GameHostPose.HeadAndShoulders);
    }
    else
    {
      UseExpertDisplay(true);
    }

  }

  private void UseExpertDisplay(bool isPrimary)
  {
    expertInstantiator.gameObject.SetActive(true);
    gameHostInstantiator.gameObject.SetActive(false);

    nameText.text = TranslationStore.Get(isPrimary ? "game_host.primary.name" : "game_host.secondary.name");
    expertInstantiator.InstantiateByDictionary<Transform>(isPrimary ? "primary" : "secondary");
  }

  private void UseGameHostDisplay(GameHost host, GameHostPose pose)
  {
    expertInstantiator.gameObject.SetActive(false);
    gameHostInstantiator.gameObject.SetActive(true);

    nameText.text = TranslationStore.Get("game_host.classic_host.name");
    GameHostDisplay display = gameHostInstantiator.Instantiate<GameHostDisplay>(); // instantiate the display
    display.SetImage(host, pose);
  }

  /// <summary>
  /// Stops listening before rebuilding, so one ready event triggers a single rebuild.
  /// </summary>
  private void OnObjectReady()
  {
    Ignore(EventKeys.FTUEHighlightObjectReady);
    InitForFTUE(FTUEManager.ActiveFTUE, true);
  }

  private void HighlightObjects(string[] objectsToHighlight, bool getButtons)
  {
    progressButtons = new List<JButton>();
    canvases = new List<CanvasInfo>();
    foreach (string obj in objectsToHighlight)
    {
      GameObject[] allObjsByTag;
      try{
      // Throws for a tag the project does not define; that tag is skipped.
      allObjsByTag = GameObject.FindGameObjectsWithTag(obj);
      }
      catch(System.Exception)
      {
        continue;
      }
      if (allObjsByTag.Length > 0)
      {
        foreach (GameObject gameObject in allObjsByTag)
        {
          Canvas existingCanvas = gameObject.GetComponent<Canvas>();

          if(existingCanvas != null)
          {
            // A canvas that was already there keeps its old order and override flag so CleanUp can
            // restore them.
            canvases.Add(new CanvasInfo(existingCanvas, existingCanvas.sortingOrder));
          }
          else
          {
            existingCanvas = gameObject.AddComponent<Canvas>();
            // Added components are marked for destruction; the raycaster lets the lifted object
            // still take clicks above the overlay.
            canvases.Add(new CanvasInfo(existingCanvas, gameObject.AddComponent<GraphicRaycaster>()));
          }
          existingCanvas.overrideSorting = true;
          existingCanvas.sortingOrder = canvasOrder;
          if (getButtons)
          {
            progressButtons.AddRange(gameObject.GetComponentsInChildren<JButton>());
          }
        }
      }
    }
    progressButtons.ForEach((button) => {
      button.ButtonComponent.onClick.AddListener(ProgressFTUE);
    });
  }

  private void OnEnable()
  {
    this.OnFrameEnd(PlayTypeWriterAnimation);
    Listen(EventKeys.ProgressFTUE, ProgressFTUE);
  }

  private void OnDisable()
  {
    Ignore(EventKeys.ProgressFTUE);
  }

  private void CanvasCleanUp()
  {
    if (canvases != null)
    {
      canvases.ForEach(canvas => canvas.CleanUp());
      canvases = null;
    }
  }

  private void ProgressFTUE()
  {
    // A click is only logged when the step had highlighted buttons, and their listeners are
    // removed so later clicks do not advance again.
    if (progressButtons != null && progressButtons.Count > 0)
    {
      VelrilixServices.SingletonMonoBehaviour<MillionaireLogger>.Instance.FTUEButtonClick(FTUEManager.ActiveFTUE.Reference);
      progressButtons.ForEach(button => {
        button.ButtonComponent.onClick.RemoveListener(ProgressFTUE);
      });
    }
    fullScreenButton.RemoveActions();
    fullScreenButton.gameObject.SetActive(true);
    progressButtons = null;

    // OnComplete moves the manager to the next step, or clears it when the tutorial is over.
    FTUEManager.OnComplete();
    if (FTUEManager.ActiveFTUE == null)
    {
      // Dismissability is changed before Dismiss so the modal is no longer NotDismissable when it
      // closes.
      Dismissability = ModalDismissability.Dismissable;
      Dismiss();
    }
    else
    {
      // The next step is captured now, so the hide callback sets up that step.
      FTUE next = FTUEManager.ActiveFTUE;
      Animator.Hide(() => InitForFTUE(next, true));
    }
  }

  /// <summary>
  /// Undo record for one highlighted canvas: either components to destroy or the sorting settings
  /// to restore.
  /// </summary>
  private struct CanvasInfo
  {
    public readonly bool Destroy;
    public readonly int Order;
    public readonly Canvas Canvas;
    public readonly GraphicRaycaster Raycaster;
    public readonly bool OverrideSorting;

    public CanvasInfo(Canvas newCanvas, GraphicRaycaster raycaster)
    {
      Canvas = newCanvas;
      Raycaster = raycaster;
      Destroy = true;
      Order = 0;
      OverrideSorting = false;
    }

    public CanvasInfo(Canvas existingCanvas, int order)
    {
      Canvas = existingCanvas;
      Raycaster = null;
      Destroy = false;
      Order = order;
      OverrideSorting = existingCanvas.overrideSorting;
    }

    public void CleanUp()
    {
      // Unity's bool check skips objects that were already destroyed, for example when the scene
      // object went away.
      if (Destroy)
      {
        if (Raycaster) { Object.Destroy(Raycaster); }
        if (Canvas) { Object.Destroy(Canvas); }
      }
      else if (Canvas)
      {
        Canvas.sortingOrder = Order;
        Canvas.overrideSorting = OverrideSorting;
      }
    }
  }
}
