/*
 * Base component for input modules. Every handler does nothing and returns false by default, and
 * subclasses override the ones they need. Start sets priority, calls Init, then registers with the
 * first InputHandler dispatcher found on this object or a parent. Later priority changes re-sort
 * the dispatcher's modules, and CompareTo orders modules by priority.
 */
using System;
using UnityEngine;

public abstract class IInputModule : MonoBehaviour, IComparable<IInputModule>
{
    public enum InputPriorities
	{
		kPriorityCheat = 900,
		kPriorityToyModule = 800,
		kPriorityLongpressable = 700,
		kPrioritySelectedShopItemHandler = 600,
		kPriorityPlacingProp = 550,
        kPriorityTutorialElement = 500,
		kPrioritySheepChallengeHandler = 400,
		kPriorityPopup = 300,
		kPriorityShopHud = 200,
	    kPriorityPullTail = 100,
	    kPriorityDefault = 0,
		kPrioritySheepInputHandler = -100,
    }

    private int _prio;
    public int priority {
        get { return _prio; }
        // Writing the priority asks the registered dispatcher to re-sort. Before registration,
        // nothing is re-sorted.
        protected set
        {
            _prio = value;
            if (mModuleDispatcher != null) {
                mModuleDispatcher.SortModules();
            }
        }
    }

    protected IInputModuleDispatcher mModuleDispatcher;

    // Use this for initialization
    protected virtual void Start()
    {
        // Init runs before registration, so a subclass is set up before the dispatcher can call
        // it.
        priority = 0;
        Init();
        AddToInputHandler();
    }

    public void AddToInputHandler()
    {
        IInputModuleDispatcher dispatcher = null;
        // Searches this object and then its parents, and uses the first handler that is also a
        // dispatcher. If none is found, the module stays unregistered.
        InputHandler[] handlers = GetComponentsInParent<InputHandler>();
        for(int i = 0; i < handlers.Length && dispatcher == null; ++i) {
            dispatcher = handlers[i] as IInputModuleDispatcher;
        }
        if(dispatcher != null) {
            mModuleDispatcher = dispatcher;
            dispatcher.AddInputModule(this);
        }
    }

    public virtual void RemoveFromInputHandler()
    {
        IInputModuleDispatcher dispatcher = null;
        // Searches this object and its parents, like AddToInputHandler.
        InputHandler[] handlers = GetComponentsInParent<InputHandler>();
        for (int i = 0; i < handlers.Length && dispatcher == null; ++i)
        {
            dispatcher = handlers[i] as IInputModuleDispatcher;
        }
        if (dispatcher != null)
        {
            dispatcher.RemoveInputModule(this);
        }
    }

    public virtual bool ApplyCameraScrolling(Vector3 screenPosition, Vector3 startPosition, bool scrollUpwards = false, bool zoomOutAtBottomEdge = false)
    {
        return false;
    }

    public virtual bool WantsToClaim() {
        return false;
    }

    public virtual float GetInputValue(Vector3 screenPosition) {
        return 0f;
    }

    public virtual bool ContinueOnPause(){
        return false;
    }

    public virtual bool MouseBegin(int mouseBtn)
    {
        return false;
    }

    public virtual bool MouseEnded(int mouseBtn, bool justCleanUp)
    {
        return false;
    }

    public virtual bool MouseUpdate(int btnId, Vector3 movement)
    {
        return false;
    }

    public virtual bool MouseWheelUpdate(float wheel)
    {
        return false;
    }

    public virtual bool TouchBegin(int fingerId)
    {
        return false;
    }

    public virtual bool TouchEnded(int fingerId, Touch t, bool justCleanUp)
    {
        return false;
    }

    public virtual bool TouchUpdate(int fingerId, Vector3 movement, Touch touch)
    {
        return false;
    }



    public virtual bool GamePadBegin(int index)
    {
        return false;
    }

    public virtual bool GamePadEnd(int index, bool justCleanUp)
    {
        return false;
    }

    public virtual bool GamePadUpdate(GamePadDevice gamePad, Vector3 movement)
    {
        return false;
    }

    protected virtual void Init()
    {
    }

    public virtual void HitTouch(int fingerId)
    {
    }

    public virtual void HitMouseInput(int buttonNumber)
    {
    }
	
	public virtual void HitControllerInput(int number)
    {
    }

	public virtual void OnBackButtonPressed(){
	
	}

    public virtual bool AllowResourceShopToBeOpened()
    {
        return false;
    }

    public virtual bool AllowShopHudToBeOpened()
    {
        return false;
    }

    public virtual void ReleaseMouseInput(int mouseBtn)
    {

    }

    public virtual void ReleaseTouchInput(int fingerId)
    {

    }

    public virtual void ReleaseControllerInput(int number)
    {

    }
	/// <summary>
	/// Read through ShouldReleaseGamePadInputWhenButtonAIsReleased. It is true unless changed.
	/// </summary>
	public bool releaseGamepadOnAButtonRelease = true;
    
	public bool ShouldReleaseGamePadInputWhenButtonAIsReleased(){
		return releaseGamepadOnAButtonRelease;
	}
    
    public virtual Func<Vector3> GetHighlightPositionMethodPointer()
    {
        return null;
    }
    public virtual Func<Vector3> GetHighlightSizeMethodPointer()
    {
        return null;
    }

    /// <summary>
    /// Orders by ascending priority. Example: 700 against 100 gives 1, equal priorities give 0, and
    /// any module compares above null.
    /// </summary>
    public int CompareTo(IInputModule obj)
    {
        if (obj != null) {
            if (priority == obj.priority) {
                return 0;
            }
            return priority > obj.priority ? 1 : -1;
        }

        return 1;
    }
}
