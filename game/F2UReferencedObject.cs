using UnityEngine;


/// <summary>
/// Abstract class used for objects that use call backs from UnityEngine
/// and that can be referenced many times so they don't release until all
/// references are realeased.
/// </summary>
public abstract class F2UReferencedObject
{
    protected int _referenceCount = 0;

    public int ReferenceCount 
    {
        get
        {
            return _referenceCount;
        }
    }

    public abstract string Name { get; }

    public virtual void AddReference()
    {
        _referenceCount++;
    }

    /// <summary>
    /// This method only release an object reference when it's not reference anymore.
    /// </summary>
    /// <returns>The boolean value that indicates if the reference was released or not.</returns>
    public virtual bool RemoveReference()
    {
        // Returns true whenever the count ends below 1. That is the first time on the call that
        // takes it from 1 to 0.
        _referenceCount--;

        if (_referenceCount < 1)
        {
            Release();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Overrides are expected to call this base. A release while references remain logs a warning
    /// and zeroes the count.
    /// </summary>
    protected virtual void Release()
    {
        if (_referenceCount > 0)
        {
            F2ULogManager.F2ULog("Releasing referenced object = '" + Name + "' that is still being referenced _referenceCount = '" + _referenceCount + "'", F2ULogManager.Type.Warning);
            _referenceCount = 0;
        }
    }
}
