/*
 * Returns a new WaitForSeconds for a coroutine to yield.
 */
using UnityEngine;

public static class WaitFor {

    public static YieldInstruction Seconds(float time)
    {
        return new WaitForSeconds(time);
    }
}
