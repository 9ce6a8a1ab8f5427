/*
 * A pooled thought bubble that shows a sprite. Init must run before Show, Hide or SetAlarm,
 * because it caches the Animator they use. Show and Hide fire their animator triggers only when
 * visibility actually changes, and pool deactivation hides the bubble. Each LateUpdate reapplies
 * the flip to the x scale of both the bubble and its thought object.
 */
using UnityEngine;

public class ThoughtBubble : MonoBehaviour, IPoolable
{	
	public GameObject thoughtObject;
	
	private Animator mAnimator;
	private bool mFlipped;
	private bool mVisible;

	public void Init(Sprite sprite)
	{
		mAnimator = GetComponent<Animator>();
		
		SpriteRenderer rend = thoughtObject.GetComponent<SpriteRenderer>();
		rend.sprite = sprite;
	}
	
	public void SetPosition(Vector3 target)
	{
		transform.position = target;
	}

	public void SetFlip(bool flip)
	{
		mFlipped = flip;
	}

	void LateUpdate()
	{
		Vector3 scale = transform.localScale;
		// Taking the absolute value first makes the sign depend only on mFlipped. An x scale of -2
		// stays -2 when flipped and becomes 2 when not.
		scale.x = Mathf.Abs(scale.x);
		scale.x = mFlipped ? -scale.x : scale.x;
		transform.localScale = scale;

		Vector3 scaleThought = thoughtObject.transform.localScale;
		scaleThought.x = Mathf.Abs(scaleThought.x);
		scaleThought.x = mFlipped ? -scaleThought.x : scaleThought.x;
		thoughtObject.transform.localScale = scaleThought;
	}
	
	public void Show()
	{
		if(mVisible)
			return;
		
		mVisible = true;
		mAnimator.SetTrigger("Appear");
	}
	
	public void SetAlarm(bool alarm)
	{
		mAnimator.SetBool("Alarm",alarm);
	}
	
	public void Hide()
	{
		if(!mVisible)
			return;
		
		mVisible = false;
		mAnimator.SetTrigger("Disappear");
	}
	
	public bool IsVisible()
	{
		return mVisible;
	}
	
	public void OnActivated()
	{
		
	}
	
	public void OnDeactivated()
	{
		Hide();
	}
	
	public void OnCreated()
	{
		
	}
	
	public int GetPoolPriority()
	{
		// The pool priority is a fixed 1.
		return 1;
	}
}
