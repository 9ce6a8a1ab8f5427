/*
 * Darkens and harvests a tree struck by lightning. Each accepted hit emits one item and starts a
 * 0.75-second tween to black, and a decayed tree reports destroy-tree progress. Hits are ignored
 * while the tree is being dragged.
 */
using UnityEngine;

public class TreeThunderTarget : ThunderTarget {

	[SerializeField]
	private BounceOnTap bouncer;
    public ColorizableObject colorizableObject;
    private TweenComponent mTween;

    public bool IsActive { get; protected set; }

    public override void Start()
    {
        base.Start();

        // Searched on this object, then children, then parents; without a Dragable the tree stays
        // active permanently.
        var dragable = GetComponent<Dragable>();
        if (dragable == null)
        {
            dragable = GetComponentInChildren<Dragable>();
        }
        if (dragable == null)
        {
            dragable = GetComponentInParent<Dragable>();
        }
        if (dragable != null)
        {
            dragable.startedDraggingCallback += SetInactive;
            dragable.draggingCanceledCallback += SetActive;
            dragable.draggingSuccessfulCallback += SetActive;
        }

        IsActive = true;
    }

    protected void SetInactive()
    {
        IsActive = false;
    }

    protected void SetActive()
    {
        IsActive = true;
    }

    public override void OnHitByThunder(int identifier)
    {
        base.OnHitByThunder(identifier);

        // Runs after the base call on every invocation, including strikes the base ignored as
        // repeats.
        var dc = GetComponent<TreeDecayHandler>();
        if (dc != null && dc.isDecayed)
        {
            if(mTween != null){
                mTween.Skip();
            }
            ChallengeController challengeController = GlobalGameObjects.ChallengeController;
            challengeController.OnChallengeProgress<ChallengeDestroyTree>(1, true, ItemEnum.PlaceHolder, transform.position + Checkmark.OFFSET_SHEEP);
        }
    }

    protected override void HitByThunder(int identifier)
    {
        if (!IsActive)
        {
            return;
        }

        var resourceSpawner = GetComponent<ResourceSpawner>();
        // Items appear half the first child renderer's height above the pivot.
        Vector3 position = transform.position + new Vector3(0, gameObject.GetComponentInChildren<Renderer>().bounds.size.y / 2.0f, 0);
	
		if (resourceSpawner != null)
			resourceSpawner.EmitItem(position, 5.0f);
		
        mTween = gameObject.AddComponent<TweenComponent>();
        // Each hit adds a new TweenComponent; mTween keeps only the latest so the decay branch can
        // skip it.
        mTween.RunInternally(new TweenValueCustom(progress => ColorizeBlack(progress), 0.75f, Tween.TweenType.kTweenQuartic));
    }

    private void ColorizeBlack(float progress){
        if (this.colorizableObject != null)
        {
			// Shadow goes from white at progress 0 to black at 1, e.g. progress 0.25 gives grey
			// 0.75.
			this.colorizableObject.SetShadow(this.gameObject, new Color(1f - progress, 1f - progress, 1f - progress, 1f), 1);
			this.colorizableObject.UpdateColor(true);
		}
    }
}
