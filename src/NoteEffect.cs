/*
 * Animates a note's peeling back. The offset of C from EB drives RenderMaths, which rotates the
 * back pivot and places and rotates the mask. Update runs three states. While isInEffect, the note
 * follows C and switches to isInSend once C is more than 500 units from EB. While sending, C flies
 * outward until it is 2300 units away and sendButton is clicked. Otherwise C eases back to EB and
 * interaction resumes. DragPoint supplies the transforms through SetMathsReference, and a
 * coroutine loops a hint gesture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NoteEffect : MonoBehaviour
{
    [Header("Touhcer et Contrainte")]

    [SerializeField] private Transform C; // Touehcer
	[SerializeField] private Transform SB; // Anchoring BasedOrigin
	[SerializeField] private Transform EB; // Anchoring BasedEnd  
	[SerializeField] private Transform ST; // Anchoring TopOfEffect 
	[SerializeField] private float R1;  // Rayon Du Cercle Contrainte SB & EB
	[SerializeField] private float R2; // Rayon Du Cercle Contrainte ST & EB


	[Header("Triangle critique")]

	[SerializeField] private Vector3 T0; //Centre Segment EB & C
	[SerializeField] private Vector3 T1; // Points de l'Axe Horizontale 1
	[SerializeField] private Vector3 T2; // Points de l'Axe Verticale qui complète le triangle (T0 + T1 + T2)

	[SerializeField] private float offset; // Offset of note
	[SerializeField] private float offsetMask; //Offset of the Mask in the back

    [Header("Note Object")]
    public List<Image> points = new List<Image>();
    public Transform noteBackPivot;
    public Transform mask;

    public bool isInEffect = false;
    public bool isInteractable = true;

    public  bool isInSend = false;
    public GameObject noteBack;

    public Vector3 p1;
    public Vector3 direction;

    public Button sendButton;

    public Transform signPoint;

    private bool signIsPlay = false;

    /// <summary>
    /// Stores the transforms and offsets used by RenderMaths, and records the SB–EB and ST–EB
    /// distances in R1 and R2. Outside the visual sign, every point not named like C stops
    /// receiving raycasts.
    /// </summary>
    public void SetMathsReference(Transform c, Transform sb, Transform eb, Transform st, GameObject noteBackPivot, float offsetAngle, float maskOffset, bool isVisualSign)
    {

            //Input Paramètres
            C = c;
            SB = sb;
            EB = eb;
            ST = st;
            this.noteBackPivot = noteBackPivot.transform;
            offset = offsetAngle;
            offsetMask = maskOffset;
            R1 = Vector3.Distance(SB.position, EB.position);
            R2 = Vector3.Distance(ST.position, EB.position);

            if (isVisualSign)
                return;

            foreach (Image point in points)
            {
                if (point.name != C.name)
                {
                    point.raycastTarget = false;
                }
            }
    }
    
    /// <summary>
    /// Makes point 3 the sign point and initialises it as the handle with isVisualSign true, which
    /// starts the hint loop through InitPoint. points needs at least four entries.
    /// </summary>
    public void PlayVisualSign()
    {
        points[3].GetComponent<DragPoint>().isSignPoint = true;
        points[3].GetComponent<DragPoint>().InitPoint(true);
        
        isInteractable = true;

        mask.gameObject.SetActive(true);
        noteBack.SetActive(true);
    }

    public void CallVisualSign(){
        if(!signIsPlay){
            signIsPlay = true;
            StartCoroutine(VisualSign());
        }
    }

    public void PublishWithButton()
    {
        StopVisualSign();
        mask.gameObject.SetActive(false);
        noteBack.SetActive(false);
    }

    /// <summary>
    /// Stops every coroutine on this component, returns each point to its originOfPoint and hides
    /// the back and mask. Clearing signIsPlay lets Update's easing branch move C again.
    /// </summary>
    public void StopVisualSign(){
        StopAllCoroutines();
        isInEffect = false;
        foreach (Image point in points)
        {
            point.gameObject.GetComponent<DragPoint>().ResetPoint();
        }
        points[3].GetComponent<DragPoint>().isSignPoint = false;
        signIsPlay = false;
        mask.gameObject.SetActive(false);
        noteBack.SetActive(false);
    }

    /// <summary>
    /// Loops C to signPoint and back to EB, pausing 0.3 s at each end, until StopVisualSign stops
    /// it.
    /// </summary>
    IEnumerator VisualSign(){
        while(signIsPlay){
            while(signIsPlay && Vector3.Distance(signPoint.localPosition, C.localPosition) > 2){
                // Each frame, C moves by a step proportional to the remaining gap, so it slows as
                // it nears the target; the loop ends within 2 units.
                C.Translate((signPoint.position - C.position) * Time.deltaTime * 3);
                yield return null;
            }
            yield return new WaitForSeconds(0.3f);
            while(signIsPlay && Vector3.Distance(EB.position, C.position) > 2){
                C.Translate((EB.position - C.position) * Time.deltaTime * 3);
                yield return null;
            }
                yield return new WaitForSeconds(0.3f);
        }
    }
    private void Update()
    {
        if (isInEffect)
        {
            RenderMaths();

            // For example, C 300 left and 420 above EB is about 516 units away, which triggers the
            // send.
            if (Vector3.Distance(EB.position, C.position) > 500){
                isInEffect = false;
                isInSend = true;
                direction = C.position - EB.position;
                // Reduced to signs, e.g. (-300, 420) gives (-1, 1); a zero axis stays 0.
                direction = new Vector3(System.Math.Sign(direction.x), System.Math.Sign(direction.y), 0);
            }
        }
        else if (isInSend)
        {
            // p1 is 10000 units out along the sign direction. C moves each frame by a small
            // fraction of p1, and interaction stays off until C is 2300 units from EB.
            p1 = EB.position + direction * 10000;
            C.Translate(p1 * (Time.deltaTime * 0.1f));
            RenderMaths();
            isInteractable = false;

            if (Vector3.Distance(C.position, EB.position) >= 2300)
            {
                isInSend = false;

                mask.gameObject.SetActive(false);
                noteBack.SetActive(false);

                foreach (Image point in points)
                {
                    point.raycastTarget = true;
                }

                sendButton.onClick.Invoke();
            }
        }
        else
        {
            if (C.position != EB.position)
            {
                // While the hint loop plays, the coroutine moves C, so this easing is skipped.
                if(signIsPlay){
                    return;
                }
                // Within 10 units of EB, C snaps onto it, and raycasts and interaction are
                // restored.
                C.Translate((EB.position - C.position) * (Time.deltaTime * 5));
                RenderMaths();
                isInteractable = false;

                if (Vector3.Distance(C.position, EB.position) < 10)
                {
                    C.position = EB.position;
                    RenderMaths();
                    isInteractable = true;
                    
                    mask.gameObject.SetActive(false);
                    noteBack.SetActive(false);

                    foreach (Image point in points)
                    {
                        point.raycastTarget = true;
                    }
                }
            }
        }
    }

    void RenderMaths()
    {

            // Mesure Axe Horizontale du triangle affilié à l'angle de la note
            T0.x = C.position.x + 0.5f * (EB.position.x - C.position.x);
            T0.y = C.position.y + 0.5f * (EB.position.y - C.position.y);

            float theta1 = Mathf.Atan2((EB.position.y - T0.y), (EB.position.x - T0.x));
            
            // For example, C (0,0) and EB (100,100) give T0 (50,50) and theta1 45°, so A = 50 −
            // 1×50 = 0 and T1 is (0,100).
            float A = T0.x - Mathf.Tan(theta1) * (EB.transform.position.y - T0.y);

            T1.x = A;
            T1.y = EB.position.y;

            // Calcul axe verticale triangle
            T2.x = T0.x;
            T2.y = T1.y;

            //Final calcul pour orientation de l'arrière de la note

            float theta2 = Mathf.Atan2((T1.y - C.position.y), (T1.x - C.position.x));

            float theta3 = Mathf.Atan2((T1.y - T0.y), (T1.x - T0.x));
            if (theta3 < 0)
            {
                theta3 += Mathf.PI; // ajoute 180° pour une valeur positive
            }
            theta3 -= Mathf.PI / 2; // soustrait 90°

            noteBackPivot.eulerAngles = new Vector3(0,0, (Mathf.Rad2Deg * theta2) + offset);
            mask.position = ((C.position + EB.position) / 2);
            mask.eulerAngles = new Vector3(0, 0, (Mathf.Rad2Deg * theta3) + offsetMask);

    }

    /// <summary>
    /// Indexes 0 to 4 pick a preset local offset for the hint target. Any other index puts
    /// signPoint at the local origin.
    /// </summary>
    public void changheSignPointPosition(int index){
        Vector3 signPointPosition = new Vector3();

        switch (index)
        {
            case 0:
                signPointPosition = new Vector3(-20,-20,0);
                break;
            case 1:
                signPointPosition = new Vector3(15,-25,0);
                break;
            case 2:
                signPointPosition = new Vector3(-5,-5,0);
                break;
            case 3:
                signPointPosition = new Vector3(-5,-5,0);
                break;
            case 4:
                signPointPosition = new Vector3(10,10,0);
                break;
        }

        signPoint.localPosition = signPointPosition;
    }

    private void OnDrawGizmos()
    {
    }
}
