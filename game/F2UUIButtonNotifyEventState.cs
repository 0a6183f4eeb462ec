/*
 * Carries out the click. On entry it activates the button and plays the click sound. NotifyEvent
 * then runs once per click: on the first OnExecute when ThrowEventOnPress is set, otherwise on
 * exit. While a started sound is being waited on, moves to rollover or idle are blocked until the
 * playback-complete callback clears the flag.
 */
using UnityEngine;

public class F2UUIButtonNotifyEventState : F2UUIButtonState
{
	private bool _isWaitingForSound;
	private bool _isEventNotified;

	public F2UUIButtonNotifyEventState(F2UUIButton button)
		: base(button)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		_isWaitingForSound = false;
		// Both flags are reset on every entry, so each click gets its own notification and wait.
		_isEventNotified = false;

		_button.Activate();

		if (_button.HasSound)
		{
			// Check if the sound manager is available
			if (F2USoundManager.Instance)
			{
				// Play the sound now
				var playingSoundChannel = F2USoundManager.Instance.PlaySound(_button.OnClickSound,
						                      _button.SoundGroupName,
						                      _button.SoundPriority,
						                      OnSoundPlaybackComplete);

				// Waiting needs both a returned channel and WaitForSound. A null channel leaves
				// the flag false, so the state can leave at once.
				_isWaitingForSound = playingSoundChannel != null && _button.WaitForSound;
			}
			else
			{
				F2ULogManager.F2ULog("Unable to play sound = '" + _button.OnClickSound + "' because there isn't sound manager instance", F2ULogManager.Type.Warning, _button.gameObject);
			}
		}
	}

	public override void OnExecute()
	{
		// notify Event
		if (_button.ThrowEventOnPress && !_isEventNotified)
		{
			// With ThrowEventOnPress the listeners hear the click once, on the first execute,
			// and not again on exit.
			_isEventNotified = true;
			_button.NotifyEvent();
		}

		base.OnExecute();
	}

	public override void OnExit()
	{
		base.OnExit();

		_button.Deactivate();

		// notify Event
		if (!_isEventNotified)
		{
			_button.NotifyEvent();
		}
	}

	private void OnSoundPlaybackComplete(F2USoundChannel sender)
	{
		_isWaitingForSound = false;
	}

	public override bool GoToRolloverState()
	{
		return !_isWaitingForSound && base.GoToRolloverState();
	}

	public override bool GoToIdleState()
	{
		return !_isWaitingForSound && base.GoToIdleState();
	}
}
