/*
 * Blocks taps and clicks around a popup. A box collider on the UI layer, twice the screen's world
 * size, catches presses, and WantsToClaim always returns true. A press that lands outside the
 * covered area runs the fallback delegate. The covered area is either the custom renderer's bounds
 * or the bounds of the child renderer with the largest x-by-y area, projected through the UI
 * camera. Presses inside that area do nothing here. A press is acted on only after the owning
 * popup has finished opening and before it starts closing.
 */
using UnityEngine;

public class InputPreventer : InputHandler
{
  public delegate void FallbackAction();

  public FallbackAction fallbackAction;
  public Renderer customRenderer;
  private Popup mPopup;
  private Renderer[] mRenderers;

  public override bool WantsToClaim()
  {
    return true;
  }
  
  public override bool ContinueOnPause()
  {
    return true;
  }

  protected override void Start()
  {
    base.Start();
    mPriority = 11999f;
    gameObject.layer = LayerID.UI;
    
    BoxCollider collider = gameObject.AddComponent<BoxCollider>();

    float screenWidth = ScreenHelper.GetScreenWorldWidth();
    float screenHeight = ScreenHelper.GetScreenWorldHeight(true);

    // Twice the visible world width and height, centred on this object, so the collider still
    // covers the screen when the object is up to half a screen away from the centre.
    collider.size = new Vector3(screenWidth * 2f, screenHeight * 2f, 0.25f);
    collider.center = Constant.Vector3.zero;

    // Collected once in Start, with inactive children included. Renderers added later are never
    // considered, and destroyed ones appear as null and are skipped in the loop.
    mRenderers = GetComponentsInChildren<Renderer>(true);
    mPopup = GetComponentInChildren<Popup>();

    if (mPopup == null)
    {
      Debug.Log("when using an input preventer, there needs to be a popup somewhere on that gameobject");
    }
  }

  protected override void MouseBegin(int mouseBtn)
  {
    if (CheckIfInputShouldBeHandled(Input.mousePosition))
    {
      if (fallbackAction != null)
      {
        fallbackAction();
      }
    }
  }

  protected override void TouchBegin(int fingerId)
  {
    Touch touch;
    
    if (Helper.GetTouchByFingerId(fingerId, out touch) && CheckIfInputShouldBeHandled(touch.position))
    {
      if (fallbackAction != null)
      {
        fallbackAction();
      }
    }
  }

  private bool CheckIfInputShouldBeHandled(Vector2 screenPosition)
  {
    float maxSize = 0f;

    Bounds coverBounds = new Bounds();
    if( customRenderer != null )
    {
      coverBounds = customRenderer.bounds;
    }
    else
    {
      for (int i = 0; i < mRenderers.Length; i++)
      {
        Renderer renderer = mRenderers[i];

        if (renderer != null)
        {
          // Only x and y sizes count, so depth is ignored. If no renderer qualifies, the default
          // zero-size Bounds at the origin is kept, and almost every press counts as outside.
          float area = renderer.bounds.size.x * renderer.bounds.size.y;
          if (area > maxSize)
          {
            maxSize = area;
            coverBounds = renderer.bounds;
          }
        }
      }
    }

    Camera camera = GlobalGameObjects.UICamera;
    // Projects the max and min corners of the bounds to screen pixels. Only x and y are compared,
    // and a press exactly on an edge counts as outside.
    Vector3 right = camera.WorldToScreenPoint(coverBounds.center + new Vector3(coverBounds.extents.x, coverBounds.extents.y));
    Vector3 left = camera.WorldToScreenPoint(coverBounds.center - new Vector3(coverBounds.extents.x, coverBounds.extents.y));
    bool isInX = screenPosition.x > left.x && screenPosition.x < right.x;
    bool isInY = screenPosition.y > left.y && screenPosition.y < right.y;

    return ((isInX && isInY) == false && mPopup.CanProcessInputs());
  }
}
