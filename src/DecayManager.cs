/*
 * Builds the floating durability bars used by DecayHandler, using the sprites and material set on
 * this component.
 */
using UnityEngine;

using System;

public class DecayManager : MonoBehaviour {

    public Material decayBarMaterial;
    public Sprite decayBarFrontA;
    public Sprite decayBarFrontB;
    public Sprite decayBarBack;

    #region Object Decay Bar

    /// <summary>
    /// Each bar is 0.48 by 0.075 units, spans 0 to 1 and starts at the given value, so it takes
    /// decayValue directly.
    /// </summary>
    public ProgressBar CreateDecayBar(float decayValue)
    {
        Vector3 offset = new Vector3(0, 0.0045f, 0);

        Vector3 center = Constant.Vector3.zero;
        Vector3 dimension = new Vector3(0.48f, 0.075f);

        Sprite backgroundSprite = decayBarBack;
        Sprite decaySpriteA = decayBarFrontA;
        Sprite decaySpriteB = decayBarFrontB;
        float minValue = 0;
        float maxValue = 1;
        bool showAsProgressBar = false;
        bool centerOnChildren = false;

        return ProgressBar.Create(center, dimension, backgroundSprite, decaySpriteA, decaySpriteB, minValue, maxValue, decayValue, decayBarMaterial, showAsProgressBar, centerOnChildren, offset);
    }

    #endregion
}
