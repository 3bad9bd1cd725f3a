/*
 * Carries mini-store settings. The currency, logging trigger, optional info message and context
 * data come from the constructor, while the logging location, stage, match, round and completion
 * callback are set afterwards. Any of these left unset stays null.
 */
using UnityEngine;
using UnityEngine.Events;
using PromotionStock = System.Collections.Generic.Dictionary<string, string>;

public class MiniStoreData
{
  public string Currency { get; private set; }

  public string LoggingTrigger { get; private set; }

  public string LoggingLocationShown { get; private set; }

  public string LoggingCurrentStageRef { get; private set; }

  public string LoggingMatchId { get; private set; }

  public string ContextData { get; private set; }

  public string OptionalInfoMessage { get; private set; }

  public string LoggingRound { get; private set; }

  public UnityAction OnComplete { get; private set; }

  public MiniStoreData(string currency, string loggingTrigger, string optionalInfoMessage = null, string contextData = null)
  {
    this.Currency = currency;
    this.LoggingTrigger = loggingTrigger;
    this.OptionalInfoMessage = optionalInfoMessage;
    this.ContextData = contextData;
  }

  /// <summary>
  /// Sets the four logging fields together, overwriting any earlier values.
  /// </summary>
  public void SetLoggingLocationShown(string loggingLocationShown, string stage, string matchId, string round)
  {
    LoggingLocationShown = loggingLocationShown;
    LoggingCurrentStageRef = stage;
    LoggingMatchId = matchId;
    LoggingRound = round;
  }

  /// <summary>
  /// Replaces any earlier completion callback.
  /// </summary>
  public void SetOnComplete(UnityAction onComplete)
  {
    OnComplete = onComplete;
  }
}
