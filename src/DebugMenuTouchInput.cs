/*
 * Toggles the debug menu panel, the third child of this object, when a drag ends in a debug build.
 * OnBeginDrag records the start position and OnEndDrag compares it with the end position. The
 * panel's visibility follows isShown, which starts false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Jalbelio.Base;
using System;

public class DebugMenuTouchInput : MHBehaviour, IDragHandler,  IBeginDragHandler,  IEndDragHandler  
{
    private bool isShown = false;
    private GameObject debugMenu;

    private Vector2 _startPosition;
    private SwipeManager mgr = new SwipeManager();
    
    private void Start()
    {
        debugMenu = this.gameObject.transform.GetChild(2).gameObject;
        mgr.ToString();
    }

    private void toggleMenu()
    {
        isShown = !isShown;
        debugMenu.SetActive(isShown); 
    }

    public void OnDrag(PointerEventData e)
    {

    }
    public void OnBeginDrag(PointerEventData e)
    {
        if (!Debug.isDebugBuild) { return; }

        _startPosition = e.position;
    }
    public void OnEndDrag(PointerEventData e)
    {
        if (!Debug.isDebugBuild) { return; }
        float stop = e.position.x;
        float dif = stop - _startPosition.x;

        if (dif > 0 && Math.Abs(dif) > 50)
        {
            toggleMenu();
        }
        else
        {
            toggleMenu();
        }
    }
}
