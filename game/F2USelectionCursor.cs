using UnityEngine;

/// <summary>
/// Base cursor; visibility follows the GameObject's own active flag.
/// </summary>
public class F2USelectionCursor : MonoBehaviour
{
    // public properties

    /**
	*	return true if the cursor is active and visible
	*
	*	@returns bool
	*/
    public virtual bool IsVisible
    {
        get { return gameObject.activeSelf; }
    }

    /**
	*	positions the object at the selected component position
	*
	*	@returns void
	*/
    public virtual void MoveToSelectedComponent()
    {
        // Keeps z so the cursor's depth order is unchanged.
        Bounds tComponentBounds = F2UUISelectionManager.Instance.SelectedComponent.GetWorldBounds();

        // move cursor to the center of the selected component
        transform.position = new Vector3(tComponentBounds.center.x, tComponentBounds.center.y, transform.position.z);
    }

    /**
	*	shows the cursor
	*
	*	@returns void
	*/
    public virtual void Show()
    {
        gameObject.SetActive(true);
    }

    /**
	*	hides the cursor
	*
	*	@returns void
	*/
    public virtual void Hide()
    {
        gameObject.SetActive(false);
    }
}
