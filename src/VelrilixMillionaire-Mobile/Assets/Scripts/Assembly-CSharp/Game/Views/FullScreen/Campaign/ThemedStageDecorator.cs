/*
 * Supplies a stage's title and background sprite for display, taking the background from the
 * attached event's "GameBG" asset rather than from the stage.
 */
using Model;
using System;
using UnityEngine;

namespace Game {
  public class ThemedStageDecorator : IDecorator {
    private Stage stage;
    private IEvent evnt;

    public String Title {
      get { return (String)stage.Name; }
    }

    public ThemedStageDecorator(Stage stage, IEvent evnt) {
      this.stage = stage;
      this.evnt = evnt;
    }

    public Sprite StageBG(SpriteDictionary campaignStageBgs) {
      return evnt.GetAsset<Sprite>("GameBG");
    }
  }
}
