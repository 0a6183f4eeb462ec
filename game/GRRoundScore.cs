/*
 * Fills and animates the round score panel for the player and the bot. The child texts and icon
 * animations are looked up by name once, on first need, from Start, Hide or UpdateData. UpdateData
 * writes the round number and each side's score and bonus, and plays the icon state that matches
 * each side's round result. Show plays the panel's shown state and expects the lookup to have
 * happened already.
 */
using UnityEngine;

public class GRRoundScore : MonoBehaviour
{
  private F2UAnimation _animation;

  private GRRoundScoreData _playerData;
  private GRRoundScoreData _botData;
  /// <summary>
  /// Guards the lazy lookup so Initialize runs only once, whichever entry point comes first.
  /// </summary>
  private bool _initialized = false;

  // Elements
  private F2UText _roundText;
  private F2UText _playerScoreText;
  private F2UText _playerBonusText;
  private F2UAnimation _playerResultAnimation;
  private F2UText _botScoreText;
  private F2UText _botBonusText;
  private F2UAnimation _botResultAnimation;

  private void Start()
  {
    if (!_initialized)
    {
      Initialize();
    }
  }

  private void Initialize()
  {
    _animation = GetComponent<F2UAnimation>();

    // All elements are searched for under the animation component's transform by their names in
    // the panel hierarchy.
    _roundText = F2UUIUtils.Find<F2UText>("round", _animation.transform);
    _playerScoreText = F2UUIUtils.Find<F2UText>("player_1_score", _animation.transform);
    _playerBonusText = F2UUIUtils.Find<F2UText>("player_1_bonus", _animation.transform);
    _playerResultAnimation = F2UUIUtils.Find<F2UAnimation>("player_1_scoring_icon", _animation.transform);
    _botScoreText = F2UUIUtils.Find<F2UText>("player_2_score", _animation.transform);
    _botBonusText = F2UUIUtils.Find<F2UText>("player_2_bonus", _animation.transform);
    _botResultAnimation = F2UUIUtils.Find<F2UAnimation>("player_2_scoring_icon", _animation.transform);

    _initialized = true;
  }

  /// <summary>
  /// Unlike Hide and UpdateData, this does not initialize, so _animation is set only if Start or
  /// one of those ran first.
  /// </summary>
  public void Show()
  {
    _animation.GotoAndPlay("shown", false);
  }

  public void Hide()
  {
    if (!_initialized)
    {
      Initialize();
    }

    _animation.GotoAndPlay("hidden", false);
  }

  public void UpdateData(int round, GRRoundScoreData playerData, GRRoundScoreData botData)
  {
    if (!_initialized)
    {
      Initialize();
    }

    _playerData = playerData;
    _botData = botData;

    // Both update methods read the stored data fields, so the two assignments above must come
    // first.
    UpdatePlayerScore();
    UpdateBotScore();
    _roundText.Text = round.ToString();
  }

  private void UpdatePlayerScore()
  {
    _playerScoreText.Text = _playerData.score.ToString();
    _playerBonusText.Text = _playerData.bonus.ToString();

    string resultLabel = GetResultLabelByRoundResult(_playerData);

    _playerResultAnimation.GotoAndPlay(resultLabel, false);
  }

  private void UpdateBotScore()
  {
    _botScoreText.Text = _botData.score.ToString();
    _botBonusText.Text = _botData.bonus.ToString();

    string resultLabel = GetResultLabelByRoundResult(_botData);

    _botResultAnimation.GotoAndPlay(resultLabel, false);
  }

  private string GetResultLabelByRoundResult(GRRoundScoreData data)
  {
    // Any result value without a case below falls back to the hidden label for the icon.
    string label = "hidden";

    switch (data.roundResult)
    {
      case GRRoundScoreData.RoundResult.Knock:
        label = "knock";
        break;
      case GRRoundScoreData.RoundResult.Gin:
        label = "gin";
        break;
      case GRRoundScoreData.RoundResult.BigGin:
        label = "big_gin"; 
        break;
      case GRRoundScoreData.RoundResult.Undercut:
        label = "undercut";
        break;
      case GRRoundScoreData.RoundResult.Tie:
        label = "tie";
        break;
    }

    return label;
  }
}
