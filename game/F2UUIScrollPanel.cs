/*
 * A scrolling list that lays its items out in a row or column inside its hit area, driven by one
 * offset value. SetScrollingOffset does the work: it rotates items when looping, places each one
 * after the previous from the leading edge shifted by the offset, hides off-area items during
 * play, then notifies listeners and any attached scroller. Touch handling is a state machine,
 * stepped each frame only while the panel is draggable and activatable, whose states read and
 * write the drag fields exposed here.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public sealed class F2UUIScrollPanel : F2UUIComponent, IF2UStylizedObject, IF2UUIHorizontalScrollable, IF2UUIVerticalScrollable
{	
	[SerializeField]
	private bool _enableMultitouch = false;
	
	[SerializeField]
	private string _styleKey;
	[SerializeField]
	private float _itemsDistance;
	public Orientation _orientation = Orientation.Vertical;
	[SerializeField]
	private bool _isDraggable=true;
	[SerializeField]
	private bool _isLoopable;
	[SerializeField]
	private float _startDragMovement=0.07f;
	/// <summary>
	/// The decelerating state multiplies the swipe speed by this each frame; 0.96 keeps 96% per
	/// frame.
	/// </summary>
	[SerializeField]
	private float _swipeDeceleration = 0.96f; // values between 0 a 1, 1 means non deceleration
	/// <summary>
	/// Exposed through ReturningDeceleration for the state machine; read the same way as
	/// _swipeDeceleration.
	/// </summary>
	[SerializeField]
	private float _returningDeceleration = 0.85f; // values between 0 a 1, 1 means non deceleration
	[SerializeField]
	private List<F2UUIScrollItem> _scrollItems=new List<F2UUIScrollItem>();
	
	[SerializeField]
	private float _selectedScrollingToItemSpeed = 0.0005f;
	
	private F2UFSM _fsm = new F2UFSM();
	
	/// <summary>
	/// World-space distance the content has moved; 0 puts the first item at the leading edge and
	/// GetScrollingSize() reaches the end.
	/// </summary>
	private float _scrollingOffset;
	private Vector3 _itemsScale = Vector3.one;
	
	private Vector2 _lastMousePosition;
	private Vector2 _startDragPosition;
	private float _currentDecelerationOffset;
	
	public System.Action<F2UUIScrollPanel> OnScrolling;
	
	
	// Scroller
	private IF2UUIScroller _scroller;
	
	
	
	// Selected Item
	private F2UUIScrollItem _selectedItem;
	
	private int _lastSelectedItemIndex;
	
	
	
	// Properties	
	
	public Vector3 ItemsScale
	{
		get { return _itemsScale; }
		set { _itemsScale = value; }
	}
	
	public List<F2UUIScrollItem> ScrollItems
	{
		get { return _scrollItems; }
		set
		{
			// Only items absent from the new list are released and destroyed; kept items survive
			// and are laid out again by ResetScrolling.
			for(int i = 0; i < _scrollItems.Count; i++)
			{
				F2UUIScrollItem item = _scrollItems[i];
				if(!value.Contains(item))
				{
					item.Release();
					Object.DestroyImmediate(item.gameObject, true);
				}
			}
			_scrollItems = value;
			ResetScrolling();
		}
	}
	
	public float ScrollPercentage
	{
		// Offset as a fraction of GetScrollingSize(); meaningful only when HasContentToScroll.
		get { return _scrollingOffset/GetScrollingSize(); }
		set
		{
			// Ignored when the content fits, since there is nothing to scroll.
			if(HasContentToScroll)
			{
				float offset = GetScrollingSize()*value;
				SetScrollingOffset(offset);				
			}
		}
	}
	
	public override bool IsActivatable { get { return !_isDisabled && !IsPaused; } }
	
	public bool IsHorizontalScrollEnabled
	{
		get { return _orientation==Orientation.Horizontal; }
	}
	public float HorizontalScrollPercentage
	{
		get { return ScrollPercentage; }
		set { ScrollPercentage = value; }
	}
	
	public bool IsVerticalScrollEnabled
	{
		get { return _orientation==Orientation.Vertical; }
	}
	public float VerticalScrollPercentage
	{
		get { return ScrollPercentage; }
		set { ScrollPercentage = value; }
	}
	
	public bool HasContentToScroll { get { return GetVisibleAreaSize()<GetContentSize(); } }
	
	public float ScrollingOffset
	{
		get { return _scrollingOffset; }
		set
		{
			// An equal value skips the relayout and notifications.
			if(_scrollingOffset!=value)
			{
				SetScrollingOffset(value);
			}
		}
	}
	
	public Vector2 LastTouchPosition
	{
		get{ return _lastMousePosition; }
		set{ _lastMousePosition = value; }
	}
	public Vector2 StartDragPosition
	{
		get{ return _startDragPosition; }
		set{ _startDragPosition = value; }
	}
	public float CurrentDecelerationOffset
	{
		get{ return _currentDecelerationOffset; }
		set{ _currentDecelerationOffset = value; }
	}
	public float StartDragMovement { get{ return _startDragMovement; } }
	public float SwipeDeceleration { get{ return _swipeDeceleration; } }
	public float ReturningDeceleration { get{ return _returningDeceleration; } }

	
	public string StyleKey { get { return _styleKey; } }
	
	
	
	public enum Orientation
	{
		Vertical,
		Horizontal
	}
	
	public override bool IsSelectable { get { return false; } }
	
	public IF2UUIScroller Scroller { get { return _scroller; } set { _scroller = value; } }
	public override bool BlockTouches { get { return false; } }
			
	public F2UUIScrollItem SelectedItem { get { return _selectedItem; } set { _selectedItem = value; } }
	public float ScrollingToItemSpeed { get { return _selectedScrollingToItemSpeed; } }

	public int LastSelectedItemIndex { get { return _lastSelectedItemIndex; } set { _lastSelectedItemIndex = value; } }
	
	public override bool EnableMultitouch
	{
		get { return _enableMultitouch; }
	}
	
	// Initialization
	protected override void Initialize ()
	{
		base.Initialize ();		
		ResetScrolling();
		InitializeFSM();
		
		if(_styleKey != string.Empty)
		{
			F2UStyleSheetManager.Instance.ApplyStyle(this);
		}
	}
	
	
	// FSM Stuffss
	private void InitializeFSM()
	{
		F2UUIScrollPanelIdleState idleState = new F2UUIScrollPanelIdleState(this);
		F2UUIScrollPanelCheckingForStartDraggingState checkingDraggingState = new F2UUIScrollPanelCheckingForStartDraggingState(this);
		F2UUIScrollPanelDraggingState draggingState = new F2UUIScrollPanelDraggingState(this);
		F2UUIScrollPanelDeceleratingState deceleratingState = new F2UUIScrollPanelDeceleratingState(this);
		F2UUIScrollPanelReturningState returningState = new F2UUIScrollPanelReturningState(this);
		F2UUIScrollPanelScrollingToItemState scrollingToItemState = new F2UUIScrollPanelScrollingToItemState(this);
		
		
		// Each transition pairs a target state with a condition method of the source state.
		// Dragging is only entered from the check-for-drag state, and scrolling-to-item can only
		// go back to idle.
		idleState.AddTransition(checkingDraggingState,idleState.GotoCheckForDraggingState);
		idleState.AddTransition(scrollingToItemState,idleState.GotoScrollingToItemState);
		
		checkingDraggingState.AddTransition(draggingState, checkingDraggingState.GotoDraggingState);
		checkingDraggingState.AddTransition(returningState, checkingDraggingState.GotoReturningState);
		checkingDraggingState.AddTransition(idleState, checkingDraggingState.GotoIdleState);
		
		draggingState.AddTransition(returningState, draggingState.GotoReturningState);
		draggingState.AddTransition(deceleratingState, draggingState.GotoDeceleratingState);
		draggingState.AddTransition(idleState, draggingState.GotoIdleState);
		
		deceleratingState.AddTransition(idleState, deceleratingState.GotoIdleState);
		deceleratingState.AddTransition(checkingDraggingState, deceleratingState.GotoCheckForDraggingState);
		
		returningState.AddTransition(idleState, returningState.GotoIdleState);
		returningState.AddTransition(checkingDraggingState, returningState.GotoCheckForDraggingState);
		
		scrollingToItemState.AddTransition(idleState, scrollingToItemState.GotoIdleState);
		
		_fsm.CurrentState = idleState;		
	}
    
	// Scrolling Stuffs
	public void ResetScrolling()
	{
		for(int i = 0; i < _scrollItems.Count; i++)
		{
			F2UUIScrollItem item = _scrollItems[i];
			// Items are reparented under the panel and given its item scale; local x and y are
			// zeroed before layout, keeping z.
			item.transform.parent = transform;			
			item.transform.localScale = _itemsScale;
			item.transform.localPosition = new Vector3(0,0,item.transform.localPosition.z);
					
			// The back link lets a selected item reach ScrollToItem.
			item.Init();			
			item.ParentScrollPanel = this;
			
		}
		
		SetScrollingOffset(0);		
	}
	
	public void SetScrollingOffset(float offset)
	{
		_scrollingOffset = offset;
		float worldItemsDistance = GetWorldItemsDistance();
		if(_scrollItems.Count>0)
		{
			if(_isLoopable)
			{
				LoopItems();
			}
			F2UUIScrollItem firstItem = _scrollItems[0];	
			// Vertical layout places the first item's centre half its height below the top edge,
			// and a growing offset moves it up; horizontal layout places it half its width right
			// of the left edge, moving left. For example, top 5, height 2 and offset 1 give y = 5
			// - 1 + 1 = 5.
			float currentPosition = _orientation==Orientation.Vertical ? GetMaxY()-firstItem.GetWorldBounds().size.y/2 + _scrollingOffset : GetMinX()+firstItem.GetWorldBounds().size.x/2 - _scrollingOffset;
			float maxEdge = _orientation==Orientation.Vertical ? GetMaxY() : GetMaxX();
			float minEdge = _orientation==Orientation.Vertical ? GetMinY() : GetMinX();			
			for(int i = 0; i < _scrollItems.Count; i++)
			{
				F2UUIScrollItem item = _scrollItems[i];
				item.transform.position = _orientation==Orientation.Vertical ? 
					new Vector3 (item.transform.position.x, currentPosition, item.transform.position.z) :
					new Vector3 (currentPosition, item.transform.position.y, item.transform.position.z);
					
					
					
				Bounds itemBounds = item.GetWorldBounds();
				
				bool isVisible = _orientation==Orientation.Vertical ? 
					itemBounds.max.y>minEdge && itemBounds.min.y<maxEdge :
					itemBounds.max.x>minEdge && itemBounds.min.x<maxEdge;
					
					
				// Culling applies only in play mode; in the editor every item stays visible.
				item.Animation.IsVisible = !Application.isPlaying || isVisible;
				
				
				// Steps by this item's size plus the gap; the step is negative in vertical layout
				// because the items run downward.
				float itemLength = _orientation==Orientation.Vertical ?
					-(itemBounds.size.y + worldItemsDistance) :
					itemBounds.size.x + worldItemsDistance;
				
				currentPosition += itemLength;
			}
		}
		NotifyOnScrolling();
		UpdateScrollerScrollingPercentage();
	}
	/// <summary>
	/// Keeps the offset within 0..GetScrollingSize() by moving items between the ends of the list.
	/// A negative offset moves the last item to the front and adds its size plus the gap; an offset
	/// past the end moves the first item to the back and subtracts. For example, items 2 high with
	/// a 0.5 gap at offset -1: one move gives 1.5.
	/// </summary>
	private void LoopItems()
	{
		float worldItemsDistance = GetWorldItemsDistance();
		if(_scrollingOffset<0)
		{
			while(_scrollingOffset<0)
			{
				F2UUIScrollItem last = _scrollItems[_scrollItems.Count-1];
				Bounds lastBounds = last.GetWorldBounds();
				_scrollItems.Remove(last);
				_scrollItems.Insert(0, last);
				_scrollingOffset += (_orientation==Orientation.Vertical ? lastBounds.size.y : lastBounds.size.x) + worldItemsDistance;
			}
		}
		else
		{
			float scrollingSize = GetScrollingSize();
			while(_scrollingOffset>scrollingSize)
			{
				F2UUIScrollItem first = _scrollItems[0];
				Bounds firstBounds = first.GetWorldBounds();
				
				_scrollItems.Remove(first);
				_scrollItems.Add(first);
				_scrollingOffset -= (_orientation==Orientation.Vertical ? firstBounds.size.y : firstBounds.size.x) + worldItemsDistance;
			}
		}
	}
	
	/// <summary>
	/// Maximum offset, the content length minus the visible length: 300 - 100 = 200. It is zero or
	/// negative when the content fits.
	/// </summary>
	public float GetScrollingSize()
	{
		return GetContentSize() - GetVisibleAreaSize();
	}
	
	public float GetVisibleAreaSize()
	{
		return _orientation==Orientation.Vertical ? GetMaxY()-GetMinY() : GetMaxX()-GetMinX();
	}
	
	public float GetContentSize()
	{		
		if(_scrollItems.Count>0)
		{			
			Bounds firstBounds = _scrollItems[0].GetWorldBounds();
			Bounds lastBounds = _scrollItems[_scrollItems.Count-1].GetWorldBounds();
			
			// Measured from the first item's leading edge to the last item's trailing edge, so it
			// reflects the current layout.
			return _orientation==Orientation.Vertical ? firstBounds.max.y-lastBounds.min.y : lastBounds.max.x-firstBounds.min.x;
		}		
		return 0;
	}
	
	private float GetMaxX()
	{
		return _hitArea.GetWorldBounds().max.x;
	}
	private float GetMaxY()
	{
		return _hitArea.GetWorldBounds().max.y;
	}
	private float GetMinX()
	{
		return _hitArea.GetWorldBounds().min.x;
	}
	private float GetMinY()
	{
		return _hitArea.GetWorldBounds().min.y;
	}
	
	// Per frame Stuffss
	public override void OnComponentUpdate ()
	{		
		// Touch scrolling advances only while draggable and not disabled or paused.
		if(_isDraggable && IsActivatable)
		{
			_fsm.Update();
		}
	}
	public void ClearAll()
	{
		for(int i = 0; i < _scrollItems.Count; i++)
		{
			Object.DestroyImmediate(_scrollItems[i].gameObject, true);
		}
        _scrollItems.Clear();
	}
	
	
	private void NotifyOnScrolling()
	{
		if(OnScrolling!=null)
		{
			OnScrolling(this);
		}
	}
	
	
	private float GetWorldItemsDistance()
	{
		// Converts the local gap into world units with the panel's lossy scale on the scrolling
		// axis; a gap of 10 under scale 0.01 gives 0.1.
		Vector3 worldItemsDistancePoint = new Vector3(_itemsDistance, _itemsDistance, _itemsDistance);
		worldItemsDistancePoint.Scale(transform.lossyScale);
		return _orientation == Orientation.Vertical ? worldItemsDistancePoint.y : worldItemsDistancePoint.x;
	}
	
	
	// Destruction
	protected override void Uninitialize ()
	{
		base.Uninitialize ();
		// Items are released before ClearAll destroys their objects.
		for(int i = 0; i < _scrollItems.Count; i++)
		{
			_scrollItems[i].Release();
		}
        ClearAll();
	}
	
	public void SetAttributesFromStyle(F2UXMLTag styleTag)
	{
		_itemsDistance = styleTag.GetFloatAttribute("itemsDistance",_itemsDistance);
		// The cast through int maps the tag's enum onto Orientation by numeric value.
		_orientation = (Orientation)(int)styleTag.GetEnumAttribute("orientation",_orientation);
		_isDraggable = styleTag.GetBoolAttribute("isDraggable",_isDraggable);
		_isLoopable = styleTag.GetBoolAttribute("isLoopable",_isLoopable);
		_startDragMovement = styleTag.GetFloatAttribute("startDragMovement",_startDragMovement);
		_swipeDeceleration = styleTag.GetFloatAttribute("swipeDeceleration",_swipeDeceleration);
		_returningDeceleration = styleTag.GetFloatAttribute("returningDeceleration",_returningDeceleration);
	}
	
	/// <summary>
	/// Only records the item; moving toward it is left to the state machine, whose idle state can
	/// switch to scrolling-to-item.
	/// </summary>
	public void ScrollToItem(F2UUIScrollItem selected)
	{		
		_selectedItem = selected;
	}
	
	public void UpdateScrollerScrollingPercentage()
	{
		if(_scroller!=null)
		{
			_scroller.UpdateScrollableScrollingPercentage();	
		}	
	}
	Transform IF2UStylizedObject.transform { get { return transform; } }
}
