/*
 * A plain lazily created singleton, not a scene object, that holds every component registered
 * through the UI manager and pauses or resumes them together.
 */
using UnityEngine;
using System.Collections.Generic;

public class F2UUIPauseManager
{
    private static F2UUIPauseManager _instance;
    private List<IF2UPausable> _pausables = new List<IF2UPausable>();

    public static F2UUIPauseManager Instance
    {
        get
        {
            if(_instance == null) {
                _instance = new F2UUIPauseManager();
            }

            return _instance;
        }
    }

    public List<IF2UPausable> Pausables
    {
        get { return _pausables; }
    }

    public void AddPausable(F2UUIComponent component)
    {
        _pausables.Add(component);
    }

    public void RemovePausable(F2UUIComponent component)
    {
        _pausables.Remove(component);
    }

    /// <summary>
    /// Components whose IsPausable is false are skipped here, but ResumeAll sets IsPaused to false
    /// on every entry.
    /// </summary>
    public void PauseAll()
    {
        for (int i = 0; i < _pausables.Count; i++)
        {
            IF2UPausable tPausable = _pausables[i];
            if (tPausable.IsPausable)
            {
                tPausable.IsPaused = true;
            }
        }
    }

    public void ResumeAll()
    {
        for (int i = 0; i < _pausables.Count; i++)
        {
            _pausables[i].IsPaused = false;
        }
    }

}
