/*
 * A scroll-panel item that, when selected, passes itself to its panel's ScrollToItem, which
 * records it as the selected item.
 */
using UnityEngine;

public class F2UUIScrollItem : F2UUIComponent
{
	protected F2UUIScrollPanel _parentScrollPanel;
	
	public F2UUIScrollPanel ParentScrollPanel
	{
		get { return _parentScrollPanel; }
		set { _parentScrollPanel = value; }
	}
	
	public override bool BlockTouches { get { return false; } }
	
	public override void OnSelected ()
	{
		base.OnSelected ();
		if(_parentScrollPanel!=null)
		{
			_parentScrollPanel.ScrollToItem(this);
		}
	}
	
	protected override void Uninitialize ()
	{
		_parentScrollPanel = null;
		base.Uninitialize ();
	}
}
