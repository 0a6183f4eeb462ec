/*
 * Moves ScrollPercentage toward the selected item's place in the list at one full range per
 * second. On arrival it clears SelectedItem, so GotoScrollingToItemState stops firing.
 */
using UnityEngine;

public class F2UUIScrollPanelScrollingToItemState : F2UUIScrollPanelState
{
    private float currentPercentage;
    private float destinationPercentage;
    private bool isDownMovement;

    public F2UUIScrollPanelScrollingToItemState(F2UUIScrollPanel scrollPanel) : base(scrollPanel) { }

    public override void OnEnter()
    {
        base.OnEnter();
        currentPercentage = _scrollPanel.ScrollPercentage;

        float currentScrollingIndex = _scrollPanel.ScrollItems.IndexOf(_scrollPanel.SelectedItem);
        // Items are spread evenly: index 2 of 5 gives 2 / 4 = 0.5, and a single item gives 0.
        destinationPercentage = _scrollPanel.ScrollItems.Count > 1 ? currentScrollingIndex / (_scrollPanel.ScrollItems.Count - 1) : 0;
        // Compared against the current scroll position, so a panel scrolled by hand still moves
        // towards the item.
        isDownMovement = destinationPercentage > currentPercentage;
        _scrollPanel.LastSelectedItemIndex = (int)currentScrollingIndex;
    }

    public override void OnExecute()
    {
        if (isDownMovement) {
            // The clamp lands exactly on destinationPercentage, which lets GotoIdleState compare
            // with ==.
            currentPercentage = Mathf.Min(currentPercentage + Time.deltaTime, destinationPercentage);
        } else {
            currentPercentage = Mathf.Max(destinationPercentage, currentPercentage - Time.deltaTime);
        }

        _scrollPanel.ScrollPercentage = currentPercentage;
        _scrollPanel.UpdateScrollerScrollingPercentage();
    }

    public override bool GotoIdleState()
    {
        // Idle is reached on arrival alone, without the base check for a released touch.
        if (currentPercentage == destinationPercentage) {            
            _scrollPanel.SelectedItem = null;
            return true;
        }
        return false;
    }
}
