/*
 * Keeps the object on the terrain. Whenever its position changes, the y coordinate is replaced
 * with the ground height that WorldGenerator reports for that spot.
 */
using UnityEngine;

public class MoveToGround : MonoBehaviour
{
    /// <summary>
    /// Position seen at the last check. It is compared with Unity's Vector3 inequality, which
    /// tolerates tiny differences.
    /// </summary>
    private Vector3 mLastPosition = Constant.Vector3.zero;

    void OnEnable()
    {
        // Setting this to zero makes the first Update after enabling snap the object, unless the
        // object sits exactly at the origin.
        mLastPosition = Constant.Vector3.zero;
    }

    void Update()
    {
        if (mLastPosition != transform.position)
        {
            // Stores the position from before the snap. For example, (1,5,2) with ground height 3
            // becomes (1,3,2). The next frame sees a difference, re-checks and finds it already at
            // 3. After that nothing runs until the object moves.
            mLastPosition = transform.position;

            Vector3 targetPosition = transform.position;
            targetPosition.y = GlobalGameObjects.WorldGenerator.GetGroundHeight(targetPosition);
            transform.position = targetPosition;
        }
    }
}
