/*
 * Drifts a main menu cloud sideways and wraps it to the opposite bound when it leaves the band.
 * Its speed comes from the wind and its random size. ActivateBackgroundObject enables it, rolls a
 * size, sprite, speed factor and shadow shape, and takes the wind direction. Update moves it each
 * frame in real time and re-rolls all of that on each wrap. CreatedBackgroundObject must run first
 * to fetch the renderer and shadow, and SetBounds supplies the wrap limits.
 */
using System;
using UnityEngine;

public class MainMenuCloud : MonoBehaviour, INullableUnityObject, IMenuBackgroundObject
{
    private float mSpeedFactor = 1.0f;
    private SpriteRenderer mRenderer;
    private CloudShadowMeshGenerator mShadow;
    private float mWindForce;
    private float mLeftBound;
    private float mRightBound;

    /// <summary>
    /// Picks a size band from one random value: below 0.275 small, below 0.55 medium, below 0.825
    /// big, otherwise large, so the last band gets 17.5% of rolls. Smaller clouds move faster, and
    /// the factor is then jittered by up to 0.1 either way.
    /// </summary>
    private void SetRandomCloudSize()
    {
        Cloud.SizeCategory cloudSize = Cloud.SizeCategory.kNone;

        float rndValue = UnityEngine.Random.value;

        if (rndValue < 0.275f)      //1st quarter of the things
        {
            cloudSize = Cloud.SizeCategory.kSmall;
            mSpeedFactor = 1.5f;
        }
        else if (rndValue < 0.55f)  //2nd quarter of the things
        {
            cloudSize = Cloud.SizeCategory.kMedium;
            mSpeedFactor = 1.25f;
        }
        else if (rndValue < 0.825f) //3rd quarter of the things
        {
            cloudSize = Cloud.SizeCategory.kBig;
            mSpeedFactor = 1.15f;
        }
        else                        //4th quarter of the things
        {
            cloudSize = Cloud.SizeCategory.kLarge;
            mSpeedFactor = 1.0f;
        }

        mSpeedFactor += UnityEngine.Random.Range(-0.1f, 0.1f);

        //shadow settings
        float maxCloudSizes = 8;
        float curCloudSizes = Mathf.Min((int)cloudSize, maxCloudSizes);
        // Maps the size's enum value, capped at 8, onto a quarter sine wave, so growth flattens
        // near the cap. A value of 4 gives sin(pi/4) ≈ 0.707, a shadow size of about (2.48, 1.26)
        // and an opacity of about 0.82.
        float percentOfMax = Mathf.Sin(curCloudSizes / maxCloudSizes * Mathf.PI / 2);
        if (mShadow != null)
        {
            mShadow.SetSize(new Vector2(0.5f, 0.2f) + new Vector2(2.8f, 1.5f) * percentOfMax);
            mShadow.SetDefaultOpacity(Mathf.Lerp(0.4f, 1f, percentOfMax));
            mShadow.DeactivateShadowZone();
        }

        Cloud.CloudSpriteProvider spriteProvider = GlobalGameObjects.CloudSpriteProvider;
        Sprite[] cloudFrames = spriteProvider.GetSpritesForCloud(cloudSize, Cloud.CloudSpriteProvider.FrameType.kNormal);
        mRenderer.sprite = cloudFrames[UnityEngine.Random.Range(0, cloudFrames.Length)];
    }

    private void Update()
    {
        // RealDeltaTime keeps the drift independent of scaled game time.
        transform.position += new Vector3(mWindForce * mSpeedFactor * RealTimesystem.RealDeltaTime, 0f, 0f);
        mShadow.SetDirty();

        // Only the bound in the direction of travel is checked; with zero wind the cloud never
        // wraps.
        if(mWindForce < 0)
        {
            if(transform.position.x < mLeftBound)
            {
                transform.position = new Vector3(mRightBound, transform.position.y, transform.position.z);
                SetRandomCloudSize();
            }
        }
        else if(mWindForce > 0)
        {
            if(transform.position.x > mRightBound)
            {
                transform.position = new Vector3(mLeftBound, transform.position.y, transform.position.z);
                SetRandomCloudSize();
            }
        }
    }
    
    public void SetBounds(float boundLeft, float boundRight)
    {
        mLeftBound = boundLeft;
        mRightBound = boundRight;
    }

    public void CreatedBackgroundObject()
    {
        mRenderer = GetComponentInChildren<SpriteRenderer>();
        mShadow = GetComponent<CloudShadowMeshGenerator>();
    }
    
    public void ActivateBackgroundObject()
    {
        enabled = true;
        SetRandomCloudSize();
        // Uses the master's maximum cloud speed and only the sign of its wind force, so every
        // cloud shares the same direction and base speed before its own factor is applied.
        mWindForce = GlobalGameObjects.CloudMaster.GetCloudMaxSpeed() * Mathf.Sign(GlobalGameObjects.CloudMaster.windForce);
    }
    
    public void DeactivateBackgroundObject()
    {
        enabled = false;
    }
    
    public GameObject GetGameObject()
    {
        return gameObject;
    }
}
