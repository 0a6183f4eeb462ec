/*
 * Shows a 0–1 progress value as one frame of its animation; a style sheet can supply the starting
 * value.
 */
using UnityEngine;

[ExecuteInEditMode]
public class F2UUIProgressBar : F2UUIComponent, IF2UStylizedObject
{
	[SerializeField]
	private string _styleKey;
	
	[SerializeField]
	protected float progress;
	public float Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = Mathf.Clamp(value, 0, 1); 
			if(_animation!=null)
			{
				// Maps linearly onto frames 0 to TotalFrames-1 and truncates; with 11 frames, 0.45
				// gives (int)(10*0.45) = 4.
				int frameToGo = (int)((_animation.TotalFrames-1)*progress);			
				_animation.GotoAndStop(frameToGo, true);
			}
		}
	}
	
	public string StyleKey { get { return _styleKey; } }
	
	
	public override bool BlockTouches { get { return false; } }
	public override bool IsSelectable { get { return false; } }	

	// Initialization
	protected override void Initialize()
	{
		base.Initialize();
		// Reassigning through the setter clamps the serialized value and shows its frame from the
		// start.
		Progress = progress;
		if(_styleKey != string.Empty)
		{
			F2UStyleSheetManager.Instance.ApplyStyle(this);
		}
	}
	public void SetAttributesFromStyle(F2UXMLTag styleTag)
	{
		// Goes through Progress, so the styled value is clamped and shown.
		Progress = styleTag.GetFloatAttribute("progress",progress);
	}
	Transform IF2UStylizedObject.transform { get { return transform; } }
}
