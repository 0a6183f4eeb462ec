using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// A container for a group of functions of F2UUICheckBox.
/// </summary>
public class F2UUICheckBoxGroup : F2UUIComponent
{
    private F2UUICheckBox _selectedCheckBox;
    public Action<F2UUICheckBoxGroup> OnSelectedCheckBoxChanged;
    
    /// <summary>
    /// Retrieves and sets SelectedCheckBox
    /// </summary>
    public F2UUICheckBox SelectedCheckBox
    {
        get
        {
            return _selectedCheckBox;
        }

        set
        {
            if (_selectedCheckBox != value)
            {
                SetSelectedCheckBox(value);
            }
        }
    }

    /// <summary>
    /// Is this UI component selectable via controller input?
    /// </summary>
    public override bool IsSelectable
    {
        get { return false; }
    }
    /// <summary>
    /// Represents if inputs pass this component.
    /// </summary>
    public override bool BlockTouches
    {
        get { return false; }
    }
    public F2UUICheckBoxGroup checkBoxGroup;
    /// <summary>
    /// Retrieves CheckBoxes
    /// </summary>
    public List<F2UUICheckBox> CheckBoxes
    {
        get { return _checkBoxes; }
    }
    [SerializeField]
    private List<F2UUICheckBox> _checkBoxes = new List<F2UUICheckBox>();

    /// <summary>
    /// Overrides the F2UUIComponent Method. Called when this component gets initialized.
    /// </summary>
    protected override void Initialize()
    {
        base.Initialize();
        UpdateCheckBoxes();
    }

    /// <summary>
    /// Updates all checkboxes in this container to listen to state changes.
    /// </summary>
    private void UpdateCheckBoxes()
    {
        // An empty list or a null first entry leaves the group with no selection and no listeners
        // wired.
        if (_checkBoxes.Count > 0)
        {
            F2UUICheckBox checkBox = _checkBoxes[0];
            if (checkBox != null)
            {
                checkBox.Init();
                // Setting the first box runs SetSelectedCheckBox, which unchecks every other box
                // and raises OnSelectedCheckBoxChanged before any box listens for state changes.
                SelectedCheckBox = checkBox;
                for(int i=0; i<_checkBoxes.Count; i++)
                {
                    // The handler is assigned, not added, so each box reports to this group only
                    // and any earlier listener is replaced.
                    _checkBoxes[i].OnCheckBoxStateChanged = OnCheckBoxStateChanged;
                }
            }
        }
    }

    /// <summary>
    /// A listener to the CheckBox's event OnCheckBoxStateChanged
    /// </summary>
    /// <param name="sender"></param>
    protected virtual void OnCheckBoxStateChanged(F2UUICheckBox sender)
    {
        // A box checked by the user becomes the selection; the rest are unchecked through
        // SetSelectedCheckBox.
        if (sender.IsChecked)
        {
            SelectedCheckBox = sender;
        }
        else if (sender == _selectedCheckBox)
        {
            // Unchecking the selected box is undone, so exactly one box stays checked once a
            // selection exists.
            sender.IsChecked = true;
        }

    }

    /// <summary>
    /// Makes the current checkbox selected and the rest deselected.
    /// </summary>
    /// <param name="checkBox"></param>
    protected virtual void SetSelectedCheckBox(F2UUICheckBox checkBox)
    {
        // The field is set before the boxes change, so state-change callbacks raised below see the
        // new selection and are not treated as a user unchecking it.
        _selectedCheckBox = checkBox;
        _selectedCheckBox.IsChecked = true;
        for (int i = 0; i < _checkBoxes.Count; i++ )
        {
            F2UUICheckBox cBox = _checkBoxes[i];
            if (cBox != _selectedCheckBox)
            {
                cBox.IsChecked = false;
            }
        }

        if (OnSelectedCheckBoxChanged != null)
        {
            OnSelectedCheckBoxChanged(this);
        }
    }

    /// <summary>
    /// Overrides the F2UUIComponent Method, and called when this component gets uninitialized.
    /// </summary>
    protected override void Uninitialize()
    {
        base.Uninitialize();
        for(int i=0; i<_checkBoxes.Count; i++)
        {
            // Boxes are released and the list cleared, so the group cannot be initialized again
            // with the same boxes.
            _checkBoxes[i].Release();
        }

        _checkBoxes.Clear();
    }
}
