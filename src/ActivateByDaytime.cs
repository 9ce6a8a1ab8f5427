/*
 * Switches groups of GameObjects on and off at configured points of the day cycle, read from
 * GlobalGameObjects.DayController.timeValue, which the code treats as wrapping from 1 back to 0.
 * Start initialises each Activatable from the current time and keeps the usable ones in a linked
 * list ordered by next trigger point. Update tests only the head of that list, and each element
 * that fires is reinserted at its new position. The shared mLastTrigger holds the last point fired
 * and controls both double-trigger suppression and ordering across midnight.
 */
using System.Collections.Generic;

using UnityEngine;

public class ActivateByDaytime : MonoBehaviour
{
    [System.Serializable]
    public class Activatable
    {
        public string            name = "Element";
        /// <summary>
        /// Expected in ascending order of min; reaching an entry's point sets gameObjects to its
        /// active flag.
        /// </summary>
        public List<TimeSpan>    times = new List<TimeSpan>();
        public List<GameObject>  gameObjects = new List<GameObject>();

        /// <summary>
        /// Index of the next entry to fire.
        /// </summary>
        private int              mIndex;
        /// <summary>
        /// Concrete point picked for that entry inside its min..max window.
        /// </summary>
        private float            mNextPointInTime;

        public bool Initialize(float timeValue)
        {
            // Elements without times or objects are rejected and never added to the update list.
            if (times.Count == 0 || gameObjects.Count == 0) return false;

            // Find First Future Point
            for (int i = 0; i < times.Count; i++)
            {
                // If no min lies after the current time, mIndex keeps its initial 0 and wraps to
                // the first entry of the next day.
                if (times[i].min > timeValue)
                {
                    mIndex = i;
                    break;
                }
            }


            // Set Next Point In Time
            SetNextPointInTime(mIndex);


            // Set Activated State
            int lastIndex = (mIndex == 0) ? times.Count - 1 : mIndex - 1;
            // Applies the state of the entry before the next one. With mins 0.25 (active) and 0.75
            // (inactive) at time 0.5, mIndex is 1 and lastIndex is 0, so the objects start active.
            UpdateGameObjects(times[lastIndex].active);

            return true;
        }

        public bool UpdateActivatable(float time, ref float lastTrigger)
        {
            // Example across midnight with next point 0.1 and lastTrigger 0.9: at 0.95 the outer
            // test passes but neither inner part does, and once time wraps to 0.1 it is below
            // lastTrigger, so the point fires.
            if (time >= mNextPointInTime)
            {
                // verhindern, dass die Punkte in einem Tag zweimal getriggert werden
                if (mNextPointInTime >= lastTrigger || time < lastTrigger)
                {
                    // Shared by all elements through ref, which keeps the sorted list order
                    // consistent.
                    lastTrigger = mNextPointInTime;

                    // Set new Activation State
                    UpdateGameObjects(times[mIndex].active);

                    // Increase Index
                    mIndex = (mIndex == times.Count - 1) ? 0 : mIndex + 1;

                    // Set next Point In Time
                    SetNextPointInTime(mIndex);

                    return true;
                }
            }

            return false;
        }

        private void SetNextPointInTime(int index)
        {
            float min = times[index].min;
            float max = times[index].max;

            if (min == max)
            {
                mNextPointInTime = min;
            }
            else if (min < max)
            {
                // Random.Range with float arguments can return either end.
                mNextPointInTime = Random.Range(min, max);
            }
            else
            {
                // min above max means the window wraps past midnight; e.g. min 0.9, max 0.1 draws
                // in 0.9 to 1.1, and a result of 1.05 becomes 0.05.
                mNextPointInTime = Random.Range(min, max + 1f);
                if (mNextPointInTime >= 1f) mNextPointInTime -= 1f;
            }
        }

        public float GetNextPointInTime()
        {
            return mNextPointInTime;
        }

        private void UpdateGameObjects(bool active)
        {
            for (int i = 0; i < gameObjects.Count; i++)
                gameObjects[i].SetActive(active);
        }
    }


    [System.Serializable]
    public class TimeSpan
    {
        public float min;
        public float max;
        public bool  active;
    }



    /// <summary>
    /// The head is the element whose next point comes first at or after mLastTrigger; points before
    /// mLastTrigger belong to the following day and sort behind the rest.
    /// </summary>
    private LinkedList<Activatable> sortedElements;
    private float                   mLastTrigger;

    public List<Activatable>        elements = new List<Activatable>();

    void Start()
    {
        sortedElements = new LinkedList<Activatable>();

        for (int i = 0; i < elements.Count; i++)
        {
            // Every element starts from the same current time.
            if (elements[i].Initialize(GlobalGameObjects.DayController.timeValue))
            {
                AddElementToSortedList(elements[i]);
            }
        }

        // After Start only the linked list holds the elements, so later changes to this list have
        // no effect.
        elements.Clear();
    }

    void Update()
    {
        Activatable firstElement = sortedElements.First.Value;
        // The loop lets several elements fire in one frame when their points have all passed, for
        // example after a large jump in time.
        float time = GlobalGameObjects.DayController.timeValue;

        // Update First Activatable
        while (firstElement.UpdateActivatable(time, ref mLastTrigger))
        {
            // Remove First Element
            sortedElements.RemoveFirst();

            // Add Element sorted
            AddElementToSortedList(firstElement);

            // Get First Element
            firstElement = sortedElements.First.Value;
        }
    }

    private void AddElementToSortedList(Activatable element)
    {
        float nextPointInTime = element.GetNextPointInTime();

        for (LinkedListNode<Activatable> node = sortedElements.First; node != null; node = node.Next)
        {
            float nodeNextPointInTime = node.Value.GetNextPointInTime();

            // Inserts before the first node that fires later in wrapped order. With mLastTrigger
            // 0.5 and list 0.6, 0.2, a new 0.7 passes 0.6 and lands before 0.2, because 0.7 is
            // still today and 0.2 is tomorrow.
            if ((nodeNextPointInTime >= nextPointInTime) || (nextPointInTime >= mLastTrigger && nodeNextPointInTime < mLastTrigger))
            {
                // Rejects a node that is numerically later but still today when the new point
                // already belongs to tomorrow.
                if ((nextPointInTime >= mLastTrigger) || (nodeNextPointInTime < mLastTrigger))
                {
                    sortedElements.AddBefore(node, element);
                    return;
                }
            }
        }

        // Reached for an empty list or when every node fires earlier.
        sortedElements.AddLast(element);
    }
}
