/*
 * Builds a list in descending order of a float sort value by inserting items one at a time into a
 * result list. That list is either new or supplied by the caller, and it keeps growing across
 * calls to InsertSort.
 */
using System.Collections.Generic;

public class F2UListSorter<T>
{
    public delegate float GetSortValueDelegate(T item);

    private List<T> _result;
    private GetSortValueDelegate _getSortValue;

    public F2UListSorter(GetSortValueDelegate getSortValue)
    {
        _getSortValue = getSortValue;
        _result = new List<T>();
    }

    /// <summary>
    /// Items are merged into this list as it stands; the order holds only if the list is already
    /// descending.
    /// </summary>
    public F2UListSorter(GetSortValueDelegate getSortValue, List<T> result)
    {
        _getSortValue = getSortValue;
        _result = result;
    }

    public void InsertSort(List<T> source)
    {
        for (int i = 0; i < source.Count; i++)
        {
            InsertSorted(source[i]);
        }
    }

    private void InsertSorted(T item)
    {
        float currentItemSortValue = _getSortValue(item);

        for (int i = 0; i < _result.Count; i++)
        {
            float sortValue = _getSortValue(_result[i]);

            // Strict greater-than places an item after existing equal values, so ties keep arrival
            // order: inserting 3 into [5,3] gives [5,3,3].
            if (currentItemSortValue > sortValue)
            {
                _result.Insert(i, item);
                return;
            }
        }

        _result.Add(item);
    }
}
