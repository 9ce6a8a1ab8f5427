using System.Collections.Generic;

/// <summary>
/// Resource bar manager is used to manages the order of any resource bar object.
/// </summary>
public static class ResourceBarManager
{
    private static List<IResourceBarElement> mElements = new List<IResourceBarElement>();

    /// <summary>
    /// Adds the element to the current resource bar.
    /// </summary>
    /// <param name="element">The element, which should be added. This element will be automatically sqnaced into the hold bar after adding.</param>
    public static void AddElement(IResourceBarElement element)
    {
        // Duplicate adds are ignored, so each element appears at most once.
        if (!mElements.Contains(element))
        {
            mElements.Add(element);
            // Ascending by GetOrder; List.Sort is not stable, so elements with equal order may
            // swap on any later add or remove.
            mElements.Sort(delegate(IResourceBarElement o1, IResourceBarElement o2)
            {
                return o1.GetOrder().CompareTo(o2.GetOrder());
            });
        }
    }

    /// <summary>
    /// Removes the object from the current resource bar. The list will be automatically updated after removing.
    /// </summary>
    /// <param name="element">The element, which should be removed.</param>
    public static void RemoveObject(IResourceBarElement element)
    {
        if (mElements.Contains(element))
        {
            mElements.Remove(element);
            // Removing keeps the list sorted, so this re-sort only matters if an element's
            // GetOrder value changed since it was added.
            mElements.Sort(delegate(IResourceBarElement o1, IResourceBarElement o2)
            {
                return o1.GetOrder().CompareTo(o2.GetOrder());
            });
        }
    }

    /// <summary>
    /// Gets the list of resource bar.
    /// </summary>
    /// <returns>The sorted list of resource bar.</returns>
    public static List<IResourceBarElement> GetList()
    {
        // Returns the live list, not a copy; callers that add to or remove from it bypass the
        // duplicate check and the sort.
        return mElements;
    }

    /// <summary>
    /// Resets the resource bar. Removes all elements of the current resource bar.
    /// </summary>
    public static void Reset()
    {
        mElements.Clear();
    }
}
