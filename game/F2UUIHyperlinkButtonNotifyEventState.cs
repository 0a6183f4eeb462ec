using UnityEngine;

public class F2UUIHyperlinkButtonNotifyEventState : F2UUIHyperlinkButtonState
{
	private bool _isWaitingForSound;
	private bool _isEventNotified;

	public F2UUIHyperlinkButtonNotifyEventState(F2UUIHyperlinkButton hyperlinkButton)
		: base(hyperlinkButton)
	{
	}

	public override void OnEnter()
	{
		base.OnEnter();

		// Cleared on each entry so an earlier unfinished sound cannot block this click.
		_isWaitingForSound = false;
		_isEventNotified = false;

		_hyperlinkButton.Activate();

		// The address opens once the click is complete.
		_hyperlinkButton.OpenURL();

		if ( _hyperlinkButton.HasSound )
		{
			// Check if the sound manager is available
			if (F2USoundManager.Instance)
			{
				// Play the sound now
				var playingSoundChannel = F2USoundManager.Instance.PlaySound(_hyperlinkButton.OnClickSound,
					_hyperlinkButton.SoundGroupName, 
					_hyperlinkButton.SoundPriority,
					OnSoundPlaybackComplete);

				// Waits only when a channel started and WaitForSound is set.
				_isWaitingForSound = playingSoundChannel != null && _hyperlinkButton.WaitForSound;
			}
			else
			{
				F2ULogManager.F2ULog("Unable to play sound = '" + _hyperlinkButton.OnClickSound + "' because there isn't sound manager instance", F2ULogManager.Type.Warning, _hyperlinkButton.gameObject);
			}
		}
	}
	
	public override void OnExecute()
	{
		// notify Event
		if ( _hyperlinkButton.ThrowEventOnPress && !_isEventNotified )
		{
			// With ThrowEventOnPress listeners are told once, on the first execute, and not again
			// on exit.
			_isEventNotified = true;
			_hyperlinkButton.NotifyEvent();
		}
		
		base.OnExecute();
	}
	
	public override void OnExit()
	{
		base.OnExit();

		// Unlike F2UUIButton, listeners are notified before Deactivate.
		if ( !_isEventNotified )
		{
			_hyperlinkButton.NotifyEvent();
		}

		_hyperlinkButton.Deactivate();
	}

	private void OnSoundPlaybackComplete(F2USoundChannel sender)
	{
		_isWaitingForSound = false;
	}

	public override bool GoToRolloverState()
	{
		// Stays in this state until the click sound completes.
		return !_isWaitingForSound && base.GoToRolloverState();
	}

	public override bool GoToIdleState()
	{
		return !_isWaitingForSound && base.GoToIdleState();
	}
}
