/*
 * Tracks the selectable UI components, which one is selected, and moves the selection with
 * controller direction buttons. Components arrive through the UI manager's AddSelectable and
 * RemoveSelectable calls. A direction button released while controller input is enabled gathers
 * the candidates strictly on that side of the current selection and picks the one with the lowest
 * weighted distance; with no selection it takes the first selectable instead. Each selection
 * change runs deselect, select, cursor visibility and the change event in that order, and Update
 * keeps a visible cursor on the selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/**
*	Class responsible for holding ui components that can be selected and keeps track of which one is selected
*/
public class F2UUISelectionManager : MonoBehaviour, IF2UControllerButtonListener
{
	// constants
	public const float SELECTION_2D_DISTANCE_MULTIPLIER = 0.3f;

	// events
	public Action<F2UUISelectionManager> OnSelectedComponentChanged;

	// managers and controllers
	private static F2UUISelectionManager _instance = null;
	
	// pools and lists
	private List<IF2UUISelectable> _selectables = new List<IF2UUISelectable>();
    
	// objects and components
	private IF2UUISelectable _selectedComponent;
	/// <summary>
	/// Taken with _isSelectionCursorEnabled from the build settings' selection cursor prefab when the
	/// manager is created; without that setting the cursor Show, Hide and follow code does not run.
	/// </summary>
	private F2USelectionCursor _selectionCursor;

	// var
    private bool _isControllerInputEnabled;
	private bool _isSelectionCursorEnabled;
	
	/*
	 * singleton instance getter
	 */
	public static F2UUISelectionManager Instance
	{
		get
		{
			if (_instance == null)
			{
				if (F2UManagers.Instance != null)
				{
					// The cursor and flags are set before Initialize registers the instance for
					// controller buttons.
					_instance = F2UManagers.Instance.CreateNewManagerInstance<F2UUISelectionManager>();
					// The cursor and the starting controller input come from the build settings.
					_instance._isSelectionCursorEnabled = F2UBuildSettings.Instance.HasSelectionCursor;
					if (_instance._isSelectionCursorEnabled)
					{
						_instance._selectionCursor = F2UBaseManager.AttachPrefabToManagerInstance<F2USelectionCursor>(_instance.gameObject, F2UBuildSettings.Instance.SelectionCursorPrefabPath);
						// Loaded active, it is hidden until something is selected.
						_instance.UpdateSelectionCursorVisibility();
					}
					_instance._isControllerInputEnabled = F2UBuildSettings.Instance.IsControllerInputEnabled;
					_instance.Initialize();
				}
			}
			
			return _instance;
		}
	}
	
	public List<IF2UUISelectable> Selectables { get { return _selectables; } }
	public IF2UUISelectable SelectedComponent { get { return _selectedComponent; } }
    /// <summary>
    /// Other components toggle this flag. While it is false, direction buttons do nothing, and
    /// SelectComponent ignores calls that keep the default check.
    /// </summary>
    public bool IsControllerInputEnabled { get { return _isControllerInputEnabled; } set { _isControllerInputEnabled = value; } }

    private void Initialize()
    {
        F2UInputManager.Instance.ControllerInputListeners.Add(this);
    }

    public void SelectComponent(IF2UUISelectable value, bool checkForControllerInputEnabled = true)
	{
		// Passing false skips the flag, which lets RemoveSelectable clear the selection even while
		// controller input is off.
		if (!checkForControllerInputEnabled || _isControllerInputEnabled)
		{
			// Selecting the current component again does nothing: no callbacks, no cursor change
			// and no event.
			if (_selectedComponent != value)
			{
				if (_selectedComponent != null)
				{
					_selectedComponent.OnDeselected();
				}
					
				_selectedComponent = value;

				if (_selectedComponent != null)
				{
					_selectedComponent.OnSelected();
				}

				UpdateSelectionCursorVisibility();

				if (OnSelectedComponentChanged != null)
				{
					OnSelectedComponentChanged(this);
				}
			}
		}
	}

	private void UpdateSelectionCursorVisibility()
	{
		if (_isSelectionCursorEnabled && _selectionCursor != null)
		{
			if (_selectedComponent != null)
			{
				_selectionCursor.Show();
			}
			else
			{
				_selectionCursor.Hide();
			}
		}
	}

	public virtual void OnControllerButtonStateChanged(F2UControllerButton sender)
	{
        // Only the release moves the selection, so holding a direction moves it once.
        if (_isControllerInputEnabled && sender.ButtonState == F2UControllerButton.State.Up)
        {
            MoveSelection(sender.ButtonType);
        }
    }

	public void AddSelectable(F2UUIComponent component)
	{
        _selectables.Add(component);
    }

	public void RemoveSelectable(F2UUIComponent component)
	{
        // Clearing first means the removed component receives OnDeselected and the cursor is
        // hidden before the component leaves the list.
        if (component == (F2UUIComponent)_selectedComponent)
		{
			SelectComponent(null, false);
		}

        _selectables.Remove(component);
    }

	private void MoveSelection(F2UControllerInput.ButtonType direction)
    {
		// With nothing selected, any direction button selects the first selectable component.
		if(_selectedComponent != null)
		{
			List<IF2UUISelectable> tSelectablesAtDirection = FindSelectablesAtDirection(direction);
			IF2UUISelectable tNearestSelectableAtDirection = FindNearestSelectableAtDirection(tSelectablesAtDirection, direction);
			
			if (tNearestSelectableAtDirection != null)
			{
				SelectComponent(tNearestSelectableAtDirection);
			}
		}
		else
		{
			FindUISelectable();
		}
	}

    /// <summary>
    /// Score = distance off the movement axis + 0.3 × straight-line distance. Example: from (0,0)
    /// pressing Right, a candidate at (4,0) scores 0 + 1.2 = 1.2, and one at (1,2) scores 2 + 0.67
    /// ≈ 2.67, so the aligned candidate wins although it is farther away.
    /// </summary>
    private IF2UUISelectable FindNearestSelectableAtDirection(List<IF2UUISelectable> selectables, F2UControllerInput.ButtonType direction)
    {
        IF2UUISelectable tSelectableCandidate = null;
        float tMinDistance = float.MaxValue;

        // find selectable with shortest distance
        for (int i = 0; i < selectables.Count; i++)
        {
            IF2UUISelectable tSelectable = selectables[i];

            // find distance based on direction
            float tDistance = 0;

            switch (direction)
            {
                case F2UControllerInput.ButtonType.Left:
                case F2UControllerInput.ButtonType.Right:
                    tDistance = Mathf.Abs(tSelectable.WorldPosition.y - _selectedComponent.WorldPosition.y);
                    break;
                case F2UControllerInput.ButtonType.Up:
                case F2UControllerInput.ButtonType.Down:
                    tDistance = Mathf.Abs(tSelectable.WorldPosition.x - _selectedComponent.WorldPosition.x);
                    break;
            }

            // sum 2d distance
            tDistance += Vector2.Distance(tSelectable.WorldPosition, _selectedComponent.WorldPosition) * SELECTION_2D_DISTANCE_MULTIPLIER;
            
            // get nearest selectable
            if (tDistance < tMinDistance)
            {
                tSelectableCandidate = tSelectable;
                tMinDistance = tDistance;
            }
        }

        // Null for an empty list, which leaves the selection unchanged. On equal scores the
        // earlier candidate is kept.
        return tSelectableCandidate;
    }

    private List<IF2UUISelectable> FindSelectablesAtDirection(F2UControllerInput.ButtonType direction)
    {
        List<IF2UUISelectable> tSelectablesAtDirection = new List<IF2UUISelectable>();

        // find selectables at direction
        for (int i = 0; i < _selectables.Count; i++)
        {
            IF2UUISelectable tSelectable = _selectables[i];

            // The comparisons are strict, so the selection itself, and any component level with it
            // on the tested axis, never qualifies. Up means greater world y.
            if (tSelectable.IsSelectable)
            {
                switch (direction)
                {
                    case F2UControllerInput.ButtonType.Down:
                        if (tSelectable.WorldPosition.y < _selectedComponent.WorldPosition.y)
                        {
                            tSelectablesAtDirection.Add(tSelectable);
                        }
                        break;
                    case F2UControllerInput.ButtonType.Left:
                        if (tSelectable.WorldPosition.x < _selectedComponent.WorldPosition.x)
                        {
                            tSelectablesAtDirection.Add(tSelectable);
                        }
                        break;
                    case F2UControllerInput.ButtonType.Right:
                        if (tSelectable.WorldPosition.x > _selectedComponent.WorldPosition.x)
                        {
                            tSelectablesAtDirection.Add(tSelectable);
                        }
                        break;
                    case F2UControllerInput.ButtonType.Up:
                        if (tSelectable.WorldPosition.y > _selectedComponent.WorldPosition.y)
                        {
                            tSelectablesAtDirection.Add(tSelectable);
                        }
                        break;
                }
            }
        }

        return tSelectablesAtDirection;
    }

    private void Update()
	{
		// Repositioned every frame, so the cursor follows a selection that moves.
		if(_isSelectionCursorEnabled && _selectionCursor != null && _selectionCursor.IsVisible)
		{
			_selectionCursor.MoveToSelectedComponent();
		}
	}

	/**
	 *	find over the list of ui components the first UISelectable
	 */
	public void FindUISelectable()
	{
		// Goes through SelectComponent with the default check, so nothing is selected while
		// controller input is disabled.
		for (int i = 0; i < _selectables.Count; i++)
		{
			IF2UUISelectable tUISelectable = _selectables[i];

			if (tUISelectable.IsSelectable)
			{
				SelectComponent(tUISelectable);
				return;
			}
		}
	}
}
