/*
 * Keeps the list of UI components, drives their per-frame callbacks and decides which component
 * owns a touch. AddComponent and RemoveComponent also register each component with the pause and
 * selection managers. Update and FixedUpdate forward to components whose game objects are active
 * in the hierarchy. A touch id is handed out by FindAvailablePressedTouchId and held in a map from
 * AssignTouchId until ReleaseTouchId, so a claimed id is not offered again. The active component
 * is static, shared by every instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class F2UUIManager : MonoBehaviour
{
    /// <summary>
    /// Changed in this class only through the ActiveComponent setter.
    /// </summary>
    protected static F2UUIComponent _activeComponent;

    private List<F2UUIComponent> _uiComponents = new List<F2UUIComponent>();
    /// <summary>
    /// Touch id to the component that claimed it. Dictionary.Add in AssignTouchId throws if the id
    /// is already present.
    /// </summary>
    private Dictionary<int, F2UUIComponent> _touchesPerComponent = new Dictionary<int, F2UUIComponent>();

    private static F2UUIManager _instance = null;

    public static F2UUIManager Instance
    {
        get
        {
            // Created lazily through the managers object. If that object is missing, null is
            // returned and the next access tries again.
            if (_instance == null)
            {
                if (F2UManagers.Instance != null)
                {
                    _instance = F2UManagers.Instance.CreateNewManagerInstance<F2UUIManager>();
                }
            }

            return _instance;
        }
    }

    /// <summary>
    /// Only one components can have this property active at once
    /// </summary>
    public F2UUIComponent ActiveComponent
    {
        get { return _activeComponent; }
        set
        {
            // Assigning the same component again does nothing, so OnActivate is never repeated.
            // The old component is deactivated before the new one is activated.
            if (_activeComponent != value)
            {
                // call ondeactivate of of the old component
                if (_activeComponent != null)
                    _activeComponent.OnDeactivate();
                    
                _activeComponent = value;

                // call onactivate of the new component
                if (_activeComponent != null)
                    _activeComponent.OnActivate();
            }
        }
    }
    
    /**
    *   Returns true if there is a component active
    */
    public bool IsAnActiveComponent
    {
        get
        {
            return _activeComponent != null;
        }
    }

    public void AddComponent(F2UUIComponent component)
    {
        F2UUIPauseManager.Instance.AddPausable(component);
        F2UUISelectionManager.Instance.AddSelectable(component);

        _uiComponents.Add(component);
    }

    public void RemoveComponent(F2UUIComponent component)
    {
        F2UUIPauseManager.Instance.RemovePausable(component);
        F2UUISelectionManager.Instance.RemoveSelectable(component);

        _uiComponents.Remove(component);
    }

    private void Update()
	{
		// Count is read on each pass, so a component appended during a callback is updated in the
		// same frame.
		for (int i = 0; i < _uiComponents.Count; i++)
		{
			F2UUIComponent tComponent = _uiComponents[i];

			if (tComponent.gameObject.activeInHierarchy) {
				tComponent.OnComponentUpdate();
			}
		}
	}

    private void FixedUpdate()
    {
        for (int i = 0; i < _uiComponents.Count; i++)
        {
            F2UUIComponent tUiComponent = _uiComponents[i];
            if (tUiComponent.gameObject.activeInHierarchy)
            {
                tUiComponent.OnComponentFixedUpdate();
            }
        }
    }

	public bool IsTopComponent(F2UUIComponent component, Vector3 worldPosition)
	{
		F2UUIComponent tPossibleTopComponent = FindTopComponent(worldPosition);

		// If both are null, meaning nothing was hit and null was passed, this returns true.
		return (tPossibleTopComponent == component);
	}

	public F2UUIComponent FindTopComponent(Vector3 worldPosition)
	{
		F2UUIComponent tTopComponent = null;

		// check which is the top component
		for (int i = 0; i < _uiComponents.Count; i++)
		{
			F2UUIComponent tUiComponent = _uiComponents[i];
			// Only active, enabled, touch-blocking components whose hit area contains the point
			// compete.
			if(tUiComponent.gameObject.activeInHierarchy && 
               !tUiComponent.IsDisabled &&
			   tUiComponent.BlockTouches && 
			   tUiComponent.HitArea != null &&
			   tUiComponent.HitArea.HitTest(worldPosition)
			)
			{
				// The smallest z wins. On equal z the component earlier in the list is kept.
				if(tTopComponent == null || tUiComponent.transform.position.z < tTopComponent.transform.position.z)
				{
					tTopComponent = tUiComponent;
				}
			}
		}

		return tTopComponent;
	}

	public int FindAvailablePressedTouchId(F2UUIComponent component, bool checkForTopComponent)
	{
        List<int> tTouchIds = F2UInputManager.Instance.ScreenInput.TouchIds;
		for (int i = 0; i < tTouchIds.Count; i++)
		{
			int tTouchId = tTouchIds[i];

            // is touch id available
			if(!_touchesPerComponent.ContainsKey(tTouchId) && F2UInputManager.Instance.ScreenInput.IsScreenTouchPressed(tTouchId)
				&& component.IsTouchOverHitArea(checkForTopComponent, tTouchId))
            {
				return tTouchId;
			}
		}

		// -1 means no pressed, unclaimed touch lies over the component's hit area.
		return -1;
	}

	public void AssignTouchId(int touchId, F2UUIComponent component)
	{
		_touchesPerComponent.Add(touchId, component);
	}

	public void ReleaseTouchId(int touchId)
	{
		_touchesPerComponent.Remove(touchId);
	}
}
