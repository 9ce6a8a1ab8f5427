/*
 * Base component for the timed messages that MessageSystem queues. Initialize builds a background,
 * sets an initial alpha, hooks tap input and starts a fade-in coroutine. Update then counts
 * timeActive down in real time; once it drops below zero, it runs the fade-out coroutine, which
 * ends in RemoveObject. A tap calls RemoveObject directly, without fading. Pausing halts only the
 * countdown, so running fades keep going, and CreateBackground must run before AddInputComponents,
 * which sizes its collider from the background renderer.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Don't derive from this class! Use text message for messages with a simple text content!
/// and derive from any child class for your own messae (lucky, star, etc.)
/// </summary>
public abstract class IMessageType : MonoBehaviour {
    /// <summary>
    /// Seconds left before the fade-out starts. MessageSystem sets it from displayDuration, and it
    /// goes negative as Update counts down.
    /// </summary>
    public float timeActive;

    protected Renderer mBackgroundRenderer;
    /// <summary>
    /// Guards Update so the ending coroutine starts only once.
    /// </summary>
    protected bool mIsRemoving = false;
    protected bool mPaused = false;

    #region akk
 
    /// <summary>
    /// Automatically start the message.
    /// If you want to start the message in a different way, you have to move the code to a different method and call this method explicitly
    /// </summary>
    public virtual void Initialize() {
        CreateBackground();
        InitializeRenderer();

        AddInputComponents();

        StartCoroutine(InitialCoroutine());
    }

    protected void AddInputComponents() {
        this.gameObject.AddComponent<ModularInputHandler>();
        this.gameObject.AddComponent<ButtonInputHandler>().OnInputEnd += OnTapped;
        // The collider matches the background's world bounds, so a tap anywhere on the box counts.
        // It needs mBackgroundRenderer, which CreateBackground sets.
        this.gameObject.AddComponent<BoxCollider>().size = mBackgroundRenderer.bounds.size;
    }

    #endregion

    #region methods
    private Camera ReferenceCamera {
        get { return GlobalGameObjects.UICamera; }
    }

    protected void InitializeRenderer() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>(true);

        foreach (Renderer r in renderers) {
            if (r.gameObject.GetComponent<CCText>() != null) {
                // Alpha is clamp(3 - timeActive, 0, 2) / 2: timeActive 5 gives 0, 2 gives 0.5, and
                // 1 or less gives 1.
                r.material.SetFloat(ShaderID.Alpha, Mathf.Clamp((3.0f - timeActive), 0.0f, 2.0f)/2.0f);
            } else {
                Color c = r.material.color;
                c.a = Mathf.Clamp((3.0f - timeActive), 0.0f, 2.0f)/2.0f;
                r.material.color = c;
            }
        }

    }
    
    /// Create rectangle for the background
    protected void CreateBackground() {
        gameObject.layer = LayerID.UI;

        Vector2 backgroundSize = new Vector2(1.2f, 0.25f);
        float borderSize = 0.05f;

        StretchBox background = new StretchBox(backgroundSize.x, backgroundSize.y, borderSize, GlobalGameObjects.MessageSystem.defaultBackground, PopupConfiguration.PopupBackgroundMaterial(), false);
        background.gameObject.name = "Background";
        background.gameObject.transform.parent = transform;
        background.gameObject.transform.localPosition = new Vector3(-backgroundSize.x*0.5f, -backgroundSize.y*0.5f, 0.0f);
        background.gameObject.layer = gameObject.layer;

        mBackgroundRenderer = background.gameObject.GetComponent<Renderer>();

        background.RecalculateMesh();

        Vector3 targetPos = GlobalGameObjects.ExperienceDisplay.GetTargetPosition(false);
        // Drops the message below the experience display's target by the background's half height
        // plus a 0.1 gap. A half height of 0.125 puts the message's origin 0.225 below the target.
        targetPos.y -= background.gameObject.GetComponent<Renderer>().bounds.extents.y + 0.1f;

        transform.position = targetPos;
    }

    protected virtual void Update() {
        if (!mPaused) {
            timeActive -= RealTimesystem.RealDeltaTime;
            
            if (timeActive < 0.0f && !mIsRemoving) {
                mIsRemoving = true;
                StartCoroutine(EndingCoroutine());
            }
        }
    }

    public virtual void PauseMessage() {
        mPaused = true;
    }

    public virtual void UnpauseMessage() {
        mPaused = false;
    }

    protected virtual IEnumerator InitialCoroutine() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();

        float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;
        
        float timer = 0.0f;
        // Alpha rises as timer/fadeTime. With fadeTime 0.5 and 0.2-second frames it goes 0.4, 0.8,
        // 1.2 before the loop exits.
        while (timer < fadeTime) {
            timer += RealTimesystem.RealDeltaTime;

            foreach (Renderer currentRenderer in renderers) {
                if (currentRenderer.gameObject.GetComponent<CCText>() != null) {
                    currentRenderer.material.SetFloat(ShaderID.Alpha, timer/fadeTime);
                } else {
                    Color tmpColor = currentRenderer.material.color;
                    tmpColor.a = timer/fadeTime;
                    currentRenderer.material.color = tmpColor;
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    protected virtual IEnumerator EndingCoroutine() {
        Renderer[] renderers = GetComponentsInChildren<Renderer>();
        
        float fadeTime = GlobalGameObjects.MessageSystem.fadeDuration;
        
        float timer = 0.0f;
        while (timer < fadeTime) {
            timer += RealTimesystem.RealDeltaTime;

            float fade = 1.0f-timer/fadeTime;

            foreach (Renderer currentRenderer in renderers) {
                // Text fades through the CCText colour here, while the fade-in drives the shader's
                // alpha property instead.
                CCText text = currentRenderer.gameObject.GetComponent<CCText>();
                if (text != null) {
                    Color c = text.Color;
                    c.a = fade;
                    text.Color = c;
                } else {
                    Color tmpColor = currentRenderer.material.color;
                    tmpColor.a = fade;
                    currentRenderer.material.color = tmpColor;
                }
            }

            yield return new WaitForEndOfFrame();
        }

        // Destroys the message after the fade, which empties MessageSystem's current slot so the
        // next message can start.
        RemoveObject();
    }
    
    protected virtual void OnTapped() {
        RemoveObject();
    }

    protected virtual void RemoveObject() {
        // Stops the fade coroutines first so none keeps touching renderers of a destroyed object.
        // It then detaches the tap handler before Destroy.
        StopAllCoroutines();

        ButtonInputHandler bih = GetComponent<ButtonInputHandler>();

        if (bih != null) {
            bih.OnInputEnd -= OnTapped;
        }

        Object.Destroy(gameObject);
    }
    #endregion
}
