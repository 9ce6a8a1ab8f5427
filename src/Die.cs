/*
 * Removes an object with a short pop. Once no user input is held on it, input is blocked, the
 * object swells to 1.1 times its x scale and then shrinks to zero, and after delay it is returned
 * to the object pool with its scale restored, or destroyed. Adding the component starts this in
 * Start, and pool deactivation cancels it and removes the component.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// This script is attached to an object and makes it disappear/die.
/// </summary>
public class Die : MonoBehaviour, IPoolable {
    /// <summary>
    /// Delay after the die animation before the object is removed
    /// </summary>
    public float delay;

    /// <summary>
    /// Duration how long the die animation last
    /// </summary>
    public float duration = 0.25f;

    private Vector3 mStartScale = Vector3.zero;
    private IEnumerator mDieAction;

	void Start () {
        mStartScale = transform.localScale;
        mDieAction = DieAction();
        StartCoroutine(mDieAction);
    }

    IEnumerator DieAction()
    {
        ModularInputHandler inputHandler = GetComponentInChildren<ModularInputHandler>();

        // Waits while the user is still touching the object.
        while (inputHandler != null && inputHandler.HasUserInput()) {
            yield return null;
        }

        if (inputHandler != null) {
            inputHandler.BlockInput(true);
        }

        float temporaryTargetScale = mStartScale.x * 1.1f;
        float time = 0;
        float scale = 1;
        float factor = 0;

        while (time < duration) {
            time += Time.deltaTime;
            factor = time / duration;

            // The first half eases from the start scale to 1.1 times via (1 - cos(2πf))/2, which
            // goes 0 to 1 as f goes 0 to 0.5. The second half scales 1.1 times by cos((f - 0.5)π),
            // reaching 0 at f = 1. Only x is used, so the scale stays uniform.
            if (factor < 0.5f) {
                scale = mStartScale.x + (temporaryTargetScale - mStartScale.x) * (1 - Mathf.Cos(2 * factor * Mathf.PI)) / 2.0f;
            } else {
                scale = temporaryTargetScale * Mathf.Cos((factor - 0.5f) * Mathf.PI);
            }

            transform.localScale = new Vector3(scale, scale, scale);

            yield return new WaitForEndOfFrame();
        }

        transform.localScale = Constant.Vector3.zero;

        if(delay > 0) {
            yield return new WaitForSeconds(delay);
        }

        if (inputHandler != null) {
            inputHandler.BlockInput(false);
        }

        SaveGameObjectPool sgop = GetComponent<SaveGameObjectPool>();
        // Pooled when it carries a pool type other than kNone; the scale is restored first so the
        // object comes back at full size.
        if (sgop != null && (int)sgop.type != (int)ObjectPool.ObjectType.kNone)
        {
            transform.localScale = mStartScale;
            ObjectPool.GetInstance().PoolObject(this.gameObject, sgop.type, sgop.variation);
        }
        else
        {
            Destroy(this.gameObject);
        }

        yield break;
	}

    public void OnActivated()
    {

    }

    public void OnDeactivated()
    {
        // cancel a running die animation and restore the original scale
        if (this.mDieAction != null)
        {
            this.StopCoroutine(this.mDieAction);
            this.mDieAction = null;
        }

        transform.localScale = this.mStartScale;
        Destroy(this);
    }

    public void OnCreated()
    {
    }

    public int GetPoolPriority()
    {
        return 1;
    }
}
