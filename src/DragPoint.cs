/*
 * Turns a UI handle into a draggable corner of a note. On pointer down it re-parents the set of
 * points and the back under the touched point, passes the transforms to NoteEffect, and marks the
 * effect as active. Dragging moves the handle to the mouse until EB reaches about 50 local units
 * on an axis and the pointer passes beyond it; the drag then ends. Pointer up clears
 * NoteEffect.isInEffect, after which NoteEffect eases the handle back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class DragPoint : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IPointerUpHandler
{
    public List<GameObject> points = new List<GameObject>();
    GameObject currentPoint;
    public GameObject back;
    public GameObject mask;
    public GameObject parent;
    public NoteEffect noteEffect;
    public Transform SB;
    public Transform EB;
    public Transform ST;
    public float offset;
    public float offsetMask;
    public bool isSignPoint = false;

    public Vector3 originOfPoint;
    
    public void InitPoint(bool isVisualSign)
    {
        if (!noteEffect.isInteractable)
            return;
        
        // Every point and the back are first returned under parent, so the hierarchy is flat
        // whichever point was dragged last.
        foreach (GameObject point in points)
        {
            point.transform.SetParent(parent.transform);
            back.transform.SetParent(parent.transform);
        }

        // currentPoint is found by name, so one point's name must equal this handle's name.
        foreach (GameObject point in points)
        {
            if (point.name == gameObject.name)
            {
                currentPoint = point;
            }
        }

        back.transform.SetParent(currentPoint.transform);

        foreach (GameObject point in points)
        {
            if (point.name != currentPoint.name)
            {
                point.transform.SetParent(currentPoint.transform);
            }
        }

        // The chosen point is snapped onto this handle with its rotation cleared. EB is placed at
        // the same spot, so the drag starts from rest.
        currentPoint.transform.SetParent(gameObject.transform);
        currentPoint.transform.position = gameObject.transform.position;
        currentPoint.transform.eulerAngles = new Vector3(0,0,0);

        EB.position = gameObject.transform.position;

        noteEffect.SetMathsReference(gameObject.transform, SB, EB, ST, currentPoint, offset, offsetMask, isVisualSign);

        if (!noteEffect.isInteractable)
            return;
        
        noteEffect.isInEffect = true;
        
        if (isVisualSign)
        {
            noteEffect.CallVisualSign();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(noteEffect.enabled)
        {
            back.SetActive(false);
            mask.SetActive(false);    
            noteEffect.StopVisualSign();  
        if(!isSignPoint)
            {
                 InitPoint(false);   
            } 
        }
       
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (!noteEffect.isInteractable || !noteEffect.isInEffect) return;

        // Each of these four checks ends the drag when EB is in the 49 to 51 band on one side of
        // an axis and the pointer has passed EB's world position on that side. For example, EB at
        // local x 50 with the mouse further right ends the drag.
        if(EB.localPosition.x > 49 && EB.localPosition.x < 51 && Input.mousePosition.x > transform.parent.TransformPoint(EB.localPosition).x){
            noteEffect.isInEffect = false;
            return;
        }
        if(EB.localPosition.x < -49 && EB.localPosition.x > -51 && Input.mousePosition.x < transform.parent.TransformPoint(EB.localPosition).x){
            noteEffect.isInEffect = false;
            return;
        }
        if(EB.localPosition.y > 49 && EB.localPosition.y < 51 && Input.mousePosition.y > transform.parent.TransformPoint(EB.localPosition).y){
            noteEffect.isInEffect = false;
            return;
        }
        if(EB.localPosition.y < -49 && EB.localPosition.y > -51 && Input.mousePosition.y < transform.parent.TransformPoint(EB.localPosition).y){
            noteEffect.isInEffect = false;
            return;
        }

        gameObject.transform.position = Input.mousePosition;
        back.SetActive(true);
        mask.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        noteEffect.isInEffect = false;
    }
    
    public void ResetPoint(){
        gameObject.transform.localPosition = originOfPoint;
    }

    public void ResetIsSignPoint(){
        isSignPoint = true;
        noteEffect.isInteractable = true;
    }
}
