/*
 * Animates a found adventure map piece on the UI camera. It grows from its spawn point to the
 * screen centre and, when earlier pieces exist, assembles them with the new one. It then shrinks
 * into the adventure book and returns to the pool. OnCreated must run before OnActivated, because
 * it captures the default child positions that OnActivated restores. OnActivated chooses the piece
 * and the start and target points, and Update then steps a stage machine with mTimer. Leftover
 * time carries from one stage into the next within the same frame. The start position and its flag
 * are saved, so a loaded piece keeps its stored UI-space start.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapPieceInputHandler : MonoBehaviour, IPoolable, ISavegameSerializeable {

    [SerializeField]
    private GameObject[] mMapPieces;
    /// <summary>
    /// Zero-based piece to show, taken as mapPiecesFound - 1 on each activation.
    /// </summary>
    private int mMapPieceIndex = 0;
    
    /// <summary>
    /// Per-piece offset tables indexed by prevIndex. Each holds four entries, so the assembly path
    /// needs prevIndex between 0 and 3.
    /// </summary>
    private Vector3[] mOldPiecePositions;
    private Vector3[] mNewPiecePositions;
    private Vector3[] mDefaultPiecePositions;
    
    private Vector3 mTargetPosition;
    private float mTimer;
    private float startScale;
    private float targetScale = 0.5f;
    
    /// <summary>
    /// Stages: 0 fly in, 1 grow earlier pieces, 2 slide pieces together, 3 pulse, 4 fly to the
    /// book. After stage 4 the value becomes 5, which no case handles, so Update then only advances
    /// the timer.
    /// </summary>
    private int mStage = 0;

    #region override ISavegameSerializeable

    [SaveGameValue]
    private Vector3 mStartPosition { get; set; }
    [SaveGameValue]
    public bool startPositionIsScreenPosition { get; set; }
    public void OnLoad(List<System.Type> attributes) { }

    #endregion

    #region Event Handler
    
    private void OnCollected()
	{
        // Each map piece counts one step toward all three map-piece challenges.
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureMapParrot>(1, true);
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureMapScarecrow>(1, true);
        GlobalGameObjects.ChallengeController.OnChallengeProgress<ChallengeAdventureMapStake>(1, true);

        TutorialSystem.GetInstance().EnqueueTutorial<AdventurePiratesParrot>(1.0f);
        // The shear-sheep adventure finishes only once its tutorial is done. In that case the
        // finish tutorial is shown and the adventure picture is unlocked.
        if(TutorialSystem.GetInstance().GetTutorialState<AdventureShearSheep>() == Tutorial.TutorialState.kStateDone)
        {
            TutorialSystem.GetInstance().ShowTutorial<AdventureShearSheepFinish>();
            GlobalGameObjects.AdventureDisplay.UnlockAdventurePicture((int) Adventures.ShearSheeps);
        }

        ObjectPool.GetInstance().PoolObject(gameObject, ObjectPool.ObjectType.kPropMapPiece, 0, true);
	}
    
    #endregion

    #region implement IPoolable

    #region Mutator Methods

    public void OnActivated()
    {
        mMapPieceIndex = GlobalGameObjects.AdventureDisplay.mapPiecesFound - 1;

        for (int i = 0, cnt = mMapPieces.Length; i < cnt; ++i)
        {
            // Only the newly found piece is visible at first. The earlier pieces are switched on
            // at the end of stage 0.
            mMapPieces[i].SetActive(i == mMapPieceIndex);
            mMapPieces[i].transform.localPosition = mDefaultPiecePositions[i];
        }

        startScale = 0.1f;
        targetScale = 0.5f;
        transform.localScale = Constant.Vector3.one * startScale;

        mStage = 0;
        mTimer = 0.0f;
        
        DarkTonic.MasterAudio.MasterAudio.PlaySound3DAtVector3("AdventureJingle", Camera.main.transform.position);

        // A piece loaded with the flag set keeps its saved UI-space start. Otherwise the world
        // position is projected to the screen, z is dropped, and the point is turned into a
        // UI-camera world point.
        if (!startPositionIsScreenPosition)
        {
            startPositionIsScreenPosition = true;
            mStartPosition = Camera.main.WorldToScreenPoint(transform.position);
            mStartPosition = new Vector3(mStartPosition.x, mStartPosition.y, 0.0f);
            mStartPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(mStartPosition);
        }
        // Target is the screen centre measured above the ad area. For example, with a height of
        // 1000 and an ad of 100, it sits at y = 450.
        mTargetPosition = GlobalGameObjects.UICamera.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, (Screen.height - Config.GetAdHeight(false)) * 0.5f));
    }

    private void Update()
    {
        mTimer += Time.deltaTime;
        float duration = 0.0f;
        float normalizedTime;

        float currentPositionProgress, currentScaleProgress;

        // Negative when this is the first piece. In that case stages 0–2 skip the assembly steps
        // and stage 3 is skipped entirely.
        int prevIndex = mMapPieceIndex - 1;

        switch (mStage)
        {
            case 0:
                duration = 1.0f;
                normalizedTime = Mathf.Clamp01(mTimer / duration);
                currentPositionProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenSineInOut);
                transform.localPosition = Vector3.LerpUnclamped(mStartPosition, mTargetPosition, currentPositionProgress);
                currentScaleProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenElasticOut);
                // The elastic curve overshoots, so the scale briefly goes past 0.5 before
                // settling.
                transform.localScale = Vector3.LerpUnclamped(Constant.Vector3.one * startScale, Constant.Vector3.one * targetScale, currentScaleProgress);

                if(mTimer > duration)
                {
                    if(prevIndex >= 0)
                    {
                        // Pushes the new piece 0.1 toward the camera so that it draws in front of
                        // the earlier pieces.
                        mMapPieces[mMapPieceIndex].transform.localPosition = mDefaultPiecePositions[mMapPieceIndex] + new Vector3(0, 0, -0.1f);

                        for (int i = 0; i < mMapPieceIndex; ++i)
                        {
                            mMapPieces[i].transform.localScale = Constant.Vector3.zero;
                            // Every earlier piece starts at the new piece's default position,
                            // shifted by that piece's old-minus-new offset, at zero scale. For
                            // prevIndex 0 the shift is (0,-0.2) - (0.2,-0.2) = (-0.2, 0).
                            mMapPieces[i].transform.localPosition = mDefaultPiecePositions[mMapPieceIndex] + mOldPiecePositions[prevIndex] - mNewPiecePositions[prevIndex];
                            mMapPieces[i].SetActive(true);
                        }
                    }
                    // Subtracting the duration rather than zeroing keeps the overshoot, and goto
                    // runs the next stage in the same frame.
                    mTimer -= duration;
                    mStage = 1;
                    goto case 1;
                }
                break;

            case 1:
                duration = 0.5f;
                normalizedTime = Mathf.Clamp01(mTimer / duration);
                currentScaleProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenElasticOut);

                if (prevIndex >= 0)
                {
                    for (int i = 0; i < mMapPieceIndex; ++i)
                    {
                        mMapPieces[i].transform.localScale = Vector3.LerpUnclamped(Constant.Vector3.zero, Constant.Vector3.one * targetScale, currentScaleProgress);
                    }
                }
                if(mTimer > duration)
                {
                    mTimer -= duration;
                    mStage = 2;
                    goto case 2;
                }
                break;

            case 2:
                duration = 0.5f;
                normalizedTime = Mathf.Clamp01(mTimer / duration);
                currentPositionProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenSineInOut);

                if (prevIndex >= 0)
                {
                    for (int i = 0; i < (mMapPieceIndex + 1); ++i)
                    {
                        Vector3 firstPosition, secondPosition;
                        if (i == mMapPieceIndex)
                        {
                            // The new piece slides to the local origin but keeps z -0.1, so it
                            // stays in front while the earlier pieces slide to zero.
                            secondPosition = new Vector3(0, 0, -0.1f);
                            firstPosition = mDefaultPiecePositions[mMapPieceIndex] + secondPosition;
                        }
                        else
                        {
                            firstPosition = mDefaultPiecePositions[mMapPieceIndex] + mOldPiecePositions[prevIndex] - mNewPiecePositions[prevIndex];
                            secondPosition = Constant.Vector3.zero;
                        }
                        mMapPieces[i].transform.localPosition = Vector3.LerpUnclamped(firstPosition, secondPosition, currentPositionProgress);
                    }
                }
                if(mTimer > duration)
                {
                    mTimer -= duration;
                    if(prevIndex >= 0)
                    {
                        mMapPieces[mMapPieceIndex].transform.localPosition = Constant.Vector3.zero;
                        mStage = 3;
                        goto case 3;
                    }
                    else
                    {
                        // With no earlier pieces, the piece shrinks straight from its current 0.5
                        // to 0.1 in stage 4.
                        startScale = targetScale;
                        targetScale = 0.1f;
                        mStage = 4;
                        goto case 4;
                    }
                }
                break;

            case 3:
                duration = 0.25f;
                normalizedTime = Mathf.Clamp01(mTimer / duration);
                // Pulses around targetScale: the factor goes 1.05 at the start, 1.15 at the
                // midpoint and back to 1.05. With 0.5 that is 0.525, then 0.575, then 0.525.
                transform.localScale = Constant.Vector3.one * (targetScale * (1.0f + 0.05f * (2.0f - Mathf.Cos(normalizedTime * 2.0f * Mathf.PI))));
                if (mTimer > duration)
                {
                    startScale = targetScale;
                    targetScale = 0.1f;
                    mTimer -= duration;
                    mStage = 4;
                    goto case 4;
                }
                break;
            case 4:
                duration = 1.0f;
                normalizedTime = Mathf.Clamp01(mTimer / duration);
                currentPositionProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenSineInOut);
                // Book position is read every frame, so the piece follows the book if it moves.
                transform.localPosition = Vector3.LerpUnclamped(mTargetPosition, GlobalGameObjects.AdventureDisplay.GetBook().transform.position, currentPositionProgress);
                currentScaleProgress = TweenValue.CalculateProgress(normalizedTime, Tween.TweenType.kTweenSineIn);
                transform.localScale = Vector3.LerpUnclamped(Constant.Vector3.one * startScale, Constant.Vector3.one * targetScale, currentScaleProgress);

                if (mTimer > duration)
                {
                    // Runs once, because the stage counter then leaves every case.
                    OnCollected();
                    mStage++;
                }
                break;
        }
    }

    public void OnDeactivated()
    {
        // Clearing the flag makes the next activation work out its start from the new world
        // position.
        startPositionIsScreenPosition = false;
    }
    
    public void OnCreated()
    {
        // Fixed offsets per earlier-piece count. These are combined in stages 0 and 2.
        mOldPiecePositions = new[] { new Vector3(0.0f, -0.2f), new Vector3(0.0f, -0.13f), new Vector3(0.0f, 0.5f), new Vector3(0.12f, 0.05f) };
        mNewPiecePositions = new[] { new Vector3(0.2f, -0.2f), new Vector3(0.125f, -0.25f), new Vector3(0.1f, -0.2f), new Vector3(-0.15f, -0.1f) };

        mDefaultPiecePositions = new Vector3[mMapPieces.Length];
        for(int i = 0, cnt = mMapPieces.Length; i < cnt; ++i)
        {
            mDefaultPiecePositions[i] = mMapPieces[i].transform.localPosition;
        }
    }

    public int GetPoolPriority()
    {
        return -100;    
    }

    #endregion

    #endregion
}
