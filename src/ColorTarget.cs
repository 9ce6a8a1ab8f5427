/*
 * Holds a target SheepColor that the listed sprites are tinted with, and ChangeColor blends them
 * from the old colour to the new one over two seconds. The same call also fires an optional
 * animator trigger, an item effect and progress for each challenge named by a TextAsset. The
 * property setter remembers the first colour it replaces, so Reset can restore it. The colour is
 * saved with savegames and re-applied on load. While a blend runs, GetHighlightMask returns 0
 * instead of the colour highlight flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ColorTarget : MonoBehaviour, Highlightable, IResetable, ISavegameSerializeable
{
    [SerializeField]
    private SpriteRenderer[] targetRenderer;
    [SerializeField]
    private string trigger;

    /// <summary>
    /// Written only on the first assignment to targetColor; after that firstChange stays false.
    /// </summary>
    private SheepColor mDefaultColor;
    [SaveGameValue]
    public SheepColor targetColor
    {
        get
        {
            return _targetColor;
        }
        set
        {
            if (firstChange)
            {
                firstChange = false;
                mDefaultColor = _targetColor;
            }
            _targetColor = value;
        }
    }
    private bool firstChange = true;
    [SerializeField]
    private SheepColor _targetColor;
    [SerializeField]
    private TextAsset[] solvesChallenges;
    private Coroutine mColorAction;

    public int GetHighlightMask()
    {
        if (mColorAction == null)
        {
            return HighlightProperties.HIGHLIGHT_COLOR;
        }

        return 0;
    }

    private void Start()
    {
        SetColor(targetColor);        
    }


    private void SetColor(SheepColor color)
    {
        SetColor(CustomColor.GetColor(color));
    }


    /// <summary>
    /// Each tint is also stored as that renderer's default on ColorizableObject, so its light and
    /// shadow math starts from the new colour; without a ColorizableObject nothing is changed.
    /// </summary>
    private void SetColor(Color color)
    {
        ColorizableObject obj = GetComponent<ColorizableObject>();
        if (obj != null)
        {
            for (int i = 0; i < targetRenderer.Length; i++)
            {
                targetRenderer[i].color = color;
                obj.UpdateDefaultColorForRenderer(targetRenderer[i], color);
            }
            obj.UpdateColor(false);
        }
    }

    public void ChangeColor(ItemEnum itemIdentifier, SheepColor color)
    {
        // Stopping the running blend keeps two coroutines from writing at once; the new blend
        // starts from the previous target colour, not from the half-blended tint on screen.
        if (mColorAction != null)
        {
            StopCoroutine(mColorAction);
        }
        mColorAction = StartCoroutine(ChangeColorOverTime(color, 2.0f));
        if (!string.IsNullOrEmpty(trigger))
        {
            Animator anim = GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger(trigger);
            }
        }

        ItemEffectController itemEffect = GetComponent<ItemEffectController>();
        if (itemEffect != null)
        {
            itemEffect.PlayItemEffect("item_brush_man", new Vector3(0, 0, -0.05f), CustomColor.GetColor(color), new string[] { "fx7_sprite" });
        }

        for (int i = 0; i < solvesChallenges.Length; i++)
        {
            // Each challenge TextAsset's name is resolved as a type name, and names that resolve
            // to no type are skipped.
            Type type = Type.GetType(solvesChallenges[i].name);

            if (type != null)
            {
                GlobalGameObjects.ChallengeController.OnChallengeProgress(type, 1, true, itemIdentifier, transform.position + Checkmark.OFFSET_SHEEP);
            }
        }
    }

    private IEnumerator ChangeColorOverTime(SheepColor color, float time)
    {
        Color startColor = CustomColor.GetColor(targetColor);
        // targetColor holds the end colour from the first frame of the blend, so a save taken
        // mid-blend stores the end colour.
        targetColor = color;

        Color endColor = CustomColor.GetColor(color);
        float currentTime = time;
        float reciprocalTotalTime = 1f / time;

        // Example: with time 2 and a 0.5 s frame, currentTime becomes 1.5 and t = 1 - 1.5 * 0.5 =
        // 0.25; on the last step t can pass 1, which Color.Lerp clamps.
        do
        {
            currentTime -= Time.deltaTime;

            SetColor(Color.Lerp(startColor, endColor, 1 - currentTime * reciprocalTotalTime));
 
            yield return new WaitForEndOfFrame();
        }
        while (currentTime > 0.0f);

        mColorAction = null;
    }

    #region ISavegameSerializeable implementation

    public void OnLoad(List<Type> attributes)
    {
        SetColor(targetColor);
    }

    #endregion

    #region IResetable

    public void Reset()
    {
        // If targetColor was never assigned, nothing is restored, because the serialized colour is
        // still in place.
        if (!firstChange)
        {
          targetColor = mDefaultColor;
          SetColor(mDefaultColor);
        }
    }

    #endregion
}
