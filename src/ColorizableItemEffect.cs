/*
 * A ColorizableObject variant that gives a named subset of its sprites a second base colour.
 * SetSecondaryColor tags sprites whose names appear in parts as "AnimatedObject". UpdateColor
 * gives tagged sprites the secondary colour and the others the default, both passed through the
 * same shadow multiply and light add. ResetColors untags every sprite and returns the secondary
 * colour to white.
 */
using UnityEngine;
using System;

public class ColorizableItemEffect : ColorizableObject
{

    private Color mSecondaryColor = Constant.Color.white;

    public override void UpdateColor(bool forceUpdate)
    {
        if (this != null)
        {
            // Unlike the base class, the per-renderer colours in mRendererColor are not multiplied
            // in.
            Color c = mDefaultColor * mShadowColor + mLightColor;
            Color cSecondary = mSecondaryColor * mShadowColor + mLightColor;
            c.a = mLightIntensity;
            cSecondary.a = mLightIntensity;
            if (mRenderer != null)
            {
                for (int i = 0; i < mRenderer.Length; i++)
                {
                    if (mRenderer[i].CompareTag("AnimatedObject"))
                        mRenderer[i].color = cSecondary;
                    else
                        mRenderer[i].color = c;
                }
            }
        }
    }
    public void SetSecondaryColor(Color color, string[] parts)
    {
        // Init fills mRenderer, so this works even before Start has run.
        Init();
        mSecondaryColor = color;

        for (int i = 0; i < mRenderer.Length; i++)
        {
            if (Array.Exists(parts, x => x == mRenderer[i].name))
                mRenderer[i].tag = "AnimatedObject";
            else
                mRenderer[i].tag = "Untagged";

        }

        UpdateColor(true);
    }
    public void ResetColors()
    {
        mSecondaryColor = Constant.Color.white;
        for (int i = 0; i < mRenderer.Length; i++)
        {
            mRenderer[i].tag = "Untagged";
        }
        UpdateColor(true);
    }
}
