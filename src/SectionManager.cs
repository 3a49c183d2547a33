/*
 * Lets a user drag out rectangular board sections and keeps them in sync with other clients over
 * the WS_Client socket. StartSectionCreation enables a screen-sized collider. Unity's OnMouseDown,
 * OnMouseDrag and OnMouseUp callbacks then spawn, stretch and finish one section, and OnMouseUp
 * sends it as JSON. SectionReceived applies create, update and destroy messages from others by
 * looking up sections and notes by id. Most methods work on a shared "current section": instance
 * and the components that ActiveSectionVariable caches from it, so instance must be set before any
 * of them is read.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
public class SectionManager : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] private Camera cam;
    [SerializeField] private CameraController cameraController;

    [Header("Section Mode")]
    [SerializeField] private GameObject sectionImageBorder;
    [SerializeField] private Button sectionModeBtn;



    [Header("Server")]
    [SerializeField] private WS_Client ws;
    public GameManager gameManager;



    [Header("Section")]
    [SerializeField] private GameObject instance;
    [SerializeField] private TextMeshPro sectionText;
    [SerializeField] private GameObject sectionPrefab;
    [SerializeField] private SpriteRenderer sectionSpriteRenderer;
    /// <summary>
    /// The SectionObject of the current section, refreshed by ActiveSectionVariable together with
    /// sectionText, sectionCollider and sectionSpriteRenderer.
    /// </summary>
    private SectionObject sectionObject;

    /// <summary>
    /// Highest section number seen from any member; it gives the default label "Section N" on
    /// creation.
    /// </summary>
    private int globalSectionsNumber = 0;
    /// <summary>
    /// Highest section number this member has used; it forms the suffix of new ids,
    /// "&lt;idMember&gt;#Section&lt;n&gt;".
    /// </summary>
    private int localSectionsNumber = 0;
    /// <summary>
    /// Common parent of all top-level sections, created on demand in OnMouseDown or SectionReceived
    /// if it is missing.
    /// </summary>
    public GameObject sectionParent;

    [Header("Panel")]
    public SectionPanel sectionPanel;
    [SerializeField] private GameObject modifySectionPanel;
    [SerializeField] private TMP_InputField sectionTextPanel;
    [SerializeField] private Image sectionImagePanel;


    /// <summary>
    /// World point where the current drag began; OnMouseDrag measures the rectangle from it.
    /// </summary>
    private Vector3 areaStartPosition;
    private Vector3 ActualMousePosition;
    /// <summary>
    /// Collider size per unit of orthographic size, taken in Start so StartSectionCreation can
    /// scale the collider to any later zoom.
    /// </summary>
    private float ratioX;
    private float ratioY;
    private ColorConverter colorConverter;
    /// <summary>
    /// Records whether the press came from the mouse or from a touch, so OnMouseDrag reads the same
    /// input device.
    /// </summary>
    private bool ClickWithMouse;


    [Header("Collider")]
    [SerializeField] private BoxCollider2D managerCollider;
    [SerializeField] private BoxCollider2D sectionCollider;
    public NewNoteSystemManager newNoteSystemManager;


    /// <summary>
    /// Looks up the shared managers in the scene and captures the collider-to-zoom ratios from the
    /// inspector size. The section button is enabled only if the user's role has createSection.
    /// </summary>
    void Start()
    {

        gameManager = FindFirstObjectByType<GameManager>();
        ws = FindFirstObjectByType<WS_Client>();

        colorConverter = FindFirstObjectByType<ColorConverter>();
        newNoteSystemManager = FindFirstObjectByType<NewNoteSystemManager>();

        // Example: collider width 20 at orthographic size 5 gives ratioX 4; at size 10,
        // StartSectionCreation then makes the collider 40 wide.
        ratioX = managerCollider.size.x / cam.orthographicSize;
        ratioY = managerCollider.size.y / cam.orthographicSize;

        sectionModeBtn.interactable = gameManager.userRole.createSection;
    }

    /// <summary>
    /// Arms the press area. The camera is frozen so a drag draws a rectangle instead of panning,
    /// and the collider is centred on the camera (its z is dropped) and scaled to the current zoom.
    /// </summary>
    public void StartSectionCreation()
    {
        cameraController.SetCanMove(false);
        managerCollider.offset = cam.transform.position;
        managerCollider.size = new Vector2(cam.orthographicSize * ratioX, cam.orthographicSize * ratioY);
        managerCollider.enabled = true;
    }

    /// <summary>
    /// Unfreezes the camera and disables the capture collider, so further presses no longer start a
    /// section.
    /// </summary>
    public void EndSectionCreation()
    {
        cameraController.SetCanMove(true);
        managerCollider.enabled = false;
    }




    /// <summary>
    /// Called by Unity on a press over this object's collider. It spawns a new section at z 1 under
    /// sectionParent, raises both counters and makes the new object current. It then records the
    /// press point and labels the section with the global number.
    /// </summary>
    private void OnMouseDown()
    {
        instance = Instantiate(sectionPrefab, new Vector3(0, 0, 1), Quaternion.identity);

        if (!sectionParent)
        {
            sectionParent = new GameObject("--- SECTIONS ---");
        }
        instance.transform.SetParent(sectionParent.transform);

        globalSectionsNumber++;
        localSectionsNumber++;
        // Must run before the lines below, which write to the new section's text, renderer and
        // SectionObject.
        ActiveSectionVariable();

        // A touch is checked first. If there is neither a touch nor a mouse press this frame,
        // ActualMousePosition keeps its previous value.
        if (UnityEngine.Input.touchCount > 0)
        {
            ClickWithMouse = false;
            ActualMousePosition = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else if (Input.GetMouseButtonDown(0))
        {
            ClickWithMouse = true;
            ActualMousePosition = cam.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        }
        areaStartPosition = ActualMousePosition;
        // Puts the label 0.5 right of and 0.3 below the press point, the same top-left inset that
        // OnMouseDrag and ResetSectionSize use.
        sectionText.transform.position = new Vector2(ActualMousePosition.x + .5f, ActualMousePosition.y - 0.3f);
        sectionText.text = $"Section {globalSectionsNumber}";

        sectionObject.sectionProperties.color = colorConverter.ColorToString(sectionSpriteRenderer.color);
    }

    /// <summary>
    /// Resizes the section to the rectangle between the start point and the pointer, for a drag in
    /// any direction.
    /// </summary>
    private void OnMouseDrag()
    {
        if (!ClickWithMouse)
        {
            ActualMousePosition = cam.ScreenToWorldPoint(Input.GetTouch(0).position);
        }
        else
        {
            ActualMousePosition = cam.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        }

        // Centre is the midpoint of the start and current points; z is forced back to 1 on the
        // next line.
        instance.transform.position = areaStartPosition + (ActualMousePosition - areaStartPosition) / 2;
        instance.transform.position = new Vector3(instance.transform.position.x, instance.transform.position.y, 1);
        // Sprite size keeps the drag's sign and may be negative; the collider takes absolute
        // values because it needs a positive size.
        sectionSpriteRenderer.size = ActualMousePosition - areaStartPosition;
        sectionCollider.size = new Vector2(Mathf.Abs(sectionSpriteRenderer.size.x), Mathf.Abs(sectionSpriteRenderer.size.y));
        // Places the label at the rectangle's top-left corner whatever the drag direction.
        // Example: start (0,0), pointer (-4,3) gives size (-4,3), so x = 0 - 4 + 0.5 = -3.5 and y
        // = 0 + 3 - 0.3 = 2.7.
        sectionText.transform.position = new Vector2(sectionSpriteRenderer.size.x < 0 ? areaStartPosition.x + sectionSpriteRenderer.size.x + .5f : areaStartPosition.x + .5f, sectionSpriteRenderer.size.y > 0 ? areaStartPosition.y + sectionSpriteRenderer.size.y - 0.3f : areaStartPosition.y - 0.3f);

        if (!sectionCollider.enabled)
        {
            sectionCollider.enabled = true;
        }
    }

    /// <summary>
    /// Finishes a drag. The rectangle is enlarged to at least 2 by 2, creation mode ends, the final
    /// properties are written and the new section is sent to the server.
    /// </summary>
    private void OnMouseUp()
    {
        // Either side under 2 world units, e.g. 5 by 1.2, is raised to 2 in that dimension only.
        if (sectionCollider.size.x < 2 || sectionCollider.size.y < 2)
        {
            ResetSectionSize();
        }
        EndSectionCreation();

        // Init du SectionObject
        sectionObject.sectionProperties = new SectionProperties
        {
            name = sectionText.text,
            id = gameManager.idMember + "#Section" + localSectionsNumber,
            color = colorConverter.ColorToString(sectionSpriteRenderer.color),
            position = instance.transform.localPosition,
            size = sectionCollider.size,
            childrenInformation = new SectionChildrenList()
        };
        // The false argument separates this local creation from the remote update path, which
        // passes true.
        sectionObject.CheckAddOrRemoveObject(false);
        sectionImageBorder.SetActive(false);
        SendNewSection();
    }

    /// <summary>
    /// Serializes the current section and sends it with the action "new section".
    /// childrenInformation goes in as a JSON string made by JsonUtility, and the whole property
    /// object is then embedded as a string inside the DataEmit envelope.
    /// </summary>
    private void SendNewSection()
    {
        var newSection = new JObject
        {
            ["id"] = sectionObject.sectionProperties.id,
            ["name"] = sectionObject.sectionProperties.name,
            ["color"] = sectionObject.sectionProperties.color,
            ["position"] = new JObject { ["x"] = sectionObject.sectionProperties.position.x, ["y"] = sectionObject.sectionProperties.position.y, ["z"] = sectionObject.sectionProperties.position.z },
            ["size"] = new JObject { ["x"] = sectionObject.sectionProperties.size.x, ["y"] = sectionObject.sectionProperties.size.y },
            ["childrenInformation"] = JsonUtility.ToJson(sectionObject.sectionProperties.childrenInformation)
        };

        var data = new DataEmit
        {
            action = "new section",
            properties = newSection.ToString()
        };
        UserLogManager.Instance.AddLog("Section created !");
        ws.SendData(JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Sends a partial update that carries only the fields whose flag is set, always keyed by id.
    /// pickedUpdated takes precedence: it sends only isPicked and position under its own action and
    /// returns, so any other flags in that call are not sent.
    /// </summary>
    public void SendUpdatedSection(SectionProperties actualProperties, bool nameUpdated, bool colorUpdated, bool sizeUpdated, bool positionUpdated, bool childrenUpdated, bool pickedUpdated, bool parentIDUpdated)
    {
        var updateSection = new JObject
        {
            ["id"] = actualProperties.id,
        };

        if (pickedUpdated)
        {
            updateSection["isPicked"] = actualProperties.isPicked;
            updateSection["position"] = new JObject { ["x"] = actualProperties.position.x, ["y"] = actualProperties.position.y, ["z"] = actualProperties.position.z };

            var data = new DataEmit
            {
                action = "section pickState update",
                properties = updateSection.ToString()
            };
            ws.SendData(JsonUtility.ToJson(data));
            return;
        }

        // Only name and color changes add an entry to the user log; the other fields are sent
        // silently.
        if (nameUpdated)
        {
            UserLogManager.Instance.AddLog("Section name updated !");
            updateSection["name"] = actualProperties.name;
        }
        if (colorUpdated)
        {
            UserLogManager.Instance.AddLog("Section color updated !");
            updateSection["color"] = actualProperties.color;
        }
        if (positionUpdated)
        {
            updateSection["position"] = new JObject { ["x"] = actualProperties.position.x, ["y"] = actualProperties.position.y, ["z"] = actualProperties.position.z };
        }

        if (sizeUpdated)
        {
            updateSection["size"] = new JObject { ["x"] = actualProperties.size.x, ["y"] = actualProperties.size.y };
        }

        if (childrenUpdated)
        {
            updateSection["childrenInformation"] = JsonUtility.ToJson(actualProperties.childrenInformation);
        }

        if (parentIDUpdated)
        {
            updateSection["parentId"] = actualProperties.parentId;
        }


        var updateData = new DataEmit
        {
            action = "update section",
            properties = updateSection.ToString()
        };
        ws.SendData(JsonUtility.ToJson(updateData));
    }

    /// <summary>
    /// Tells the server to remove a section; the message carries only the id.
    /// </summary>
    private void SendDestroySection(SectionProperties actualProperties)
    {
        var destroySection = new JObject
        {
            ["id"] = actualProperties.id,
        };
        var data = new DataEmit
        {
            action = "destroy section",
            properties = destroySection.ToString()
        };
        UserLogManager.Instance.AddLog("Section Destroyed !");
        ws.SendData(JsonUtility.ToJson(data));
    }

    /// <summary>
    /// Raises each collider dimension to at least 2, makes the sprite match, and puts the label at
    /// the top-left inside the box. Example: a 2 by 2 box puts the label at local (-0.5, 0.7).
    /// </summary>
    private void ResetSectionSize()
    {
        sectionCollider.size = new Vector2(sectionCollider.size.x < 2 ? 2 : sectionCollider.size.x, sectionCollider.size.y < 2 ? 2 : sectionCollider.size.y);
        // The sprite size is taken from the collider here, so a negative size left by a reversed
        // drag becomes positive.
        sectionSpriteRenderer.size = sectionCollider.size;
        sectionText.transform.localPosition = new Vector2(-(sectionCollider.size.x / 2) + .5f, sectionCollider.size.y / 2 - .3f);
    }

    /// <summary>
    /// Repoints the cached components at the current instance. GetComponentInChildren also searches
    /// instance itself, so the first TextMeshPro and SpriteRenderer found are used.
    /// </summary>
    private void ActiveSectionVariable()
    {
        sectionCollider = instance.GetComponent<SectionObject>().sectionCollider;
        sectionText = instance.GetComponentInChildren<TextMeshPro>();
        sectionObject = instance.GetComponent<SectionObject>();
        sectionSpriteRenderer = instance.GetComponentInChildren<SpriteRenderer>();
    }

    // Brodcastes
    public void SectionReceived(SectionProperties properties, string action)
    {
        // Every note and section in the scene is collected once per message. selectedSectionObject
        // is null for an id that is not present, such as a new section.
        NoteGestion[] noteGestions = FindObjectsByType<NoteGestion>(FindObjectsSortMode.None);
        SectionObject[] sectionsObjects = FindObjectsByType<SectionObject>(FindObjectsSortMode.None);
        SectionObject selectedSectionObject = sectionsObjects.FirstOrDefault(item => item.sectionProperties.id == properties.id);

        switch (action)
        {
            case "new section":
                instance = Instantiate(sectionPrefab, new Vector3(0, 0, 1), Quaternion.identity);

                if (!sectionParent)
                {
                    sectionParent = new GameObject("--- SECTIONS ---");
                }

                // Ids have the form "<memberId>#Section<n>". An id without that marker makes
                // idParts[1] throw, and a non-numeric suffix makes Parse throw.
                string[] idParts = properties.id.Split("#Section");
                // Example: "abc#Section7" splits into "abc" and "7", giving sectionNumber 7.
                int sectionNumber = int.Parse(idParts[1]);

                // Keeps this member's numbering ahead of its own sections that come back from the
                // server, so the next local id does not reuse a number; with local 3, the 7 above
                // makes the next local id "#Section8".
                if (gameManager.idMember == idParts[0] && localSectionsNumber < sectionNumber)
                {
                    localSectionsNumber = sectionNumber;
                }

                if (globalSectionsNumber < sectionNumber)
                {
                    globalSectionsNumber = sectionNumber;
                }

                instance.transform.SetParent(sectionParent.transform);
                // The received x and y are applied relative to sectionParent, and z is forced to 1
                // as in local creation.
                instance.transform.localPosition = new Vector3(properties.position.x, properties.position.y, 1);

                ActiveSectionVariable();
                // The received object itself becomes this section's properties, so the reset of
                // childrenInformation below also changes the stored properties.
                sectionObject.sectionProperties = properties;
                sectionCollider.enabled = true;
                sectionCollider.size = sectionObject.sectionProperties.size;
                sectionSpriteRenderer.size = sectionObject.sectionProperties.size;
                sectionText.text = sectionObject.sectionProperties.name;
                sectionText.transform.localPosition = new Vector2(-(sectionCollider.size.x / 2) + .5f, sectionCollider.size.y / 2 - .3f);

                sectionSpriteRenderer.color = colorConverter.StringToColor(properties.color);
                // Any parentId other than the empty string hands the new section to
                // CheckIfParentExists for placement under that parent.
                if (properties.parentId != string.Empty)
                {
                    newNoteSystemManager.CheckIfParentExists(instance, properties.parentId, false);
                }
                // This clears only the incoming properties object that sectionObject now
                // references. Children arrive through later "update section" messages and are
                // diffed against this empty list; on arrival, the notes that name it as their
                // parent list themselves in it (NewNoteSystemManager.CheckIfParentExists).
                properties.childrenInformation = new SectionChildrenList();
                break;
            // Both update actions share this branch; a pick-state message carries isPicked and
            // position, which are applied like any other fields.
            case "section pickState update":
            case "update section":
                if (selectedSectionObject)
                {
                    instance = selectedSectionObject.gameObject;
                    ActiveSectionVariable();

                    // Fields left out of the message arrive as null or zero and are skipped, so a
                    // section can never be moved to exactly (0,0,0) or resized to (0,0) by this
                    // path.
                    if (properties.name != null)
                    {
                        sectionText.text = properties.name;
                        sectionObject.sectionProperties.name = properties.name;
                    }
                    if (properties.position != Vector3.zero)
                    {
                        instance.transform.localPosition = properties.position;
                        sectionObject.sectionProperties.position = properties.position;
                    }
                    if (properties.size != Vector2.zero)
                    {
                        sectionCollider.size = properties.size;
                        sectionSpriteRenderer.size = properties.size;
                        sectionObject.sectionProperties.size = properties.size;
                    }
                    if (properties.color != null)
                    {
                        sectionSpriteRenderer.color = colorConverter.StringToColor(properties.color);
                        sectionObject.sectionProperties.color = properties.color;
                    }

                    // The label is re-anchored to the top-left whenever position or size was
                    // applied, using the collider size now in place.
                    if (properties.position != Vector3.zero || properties.size != Vector2.zero)
                    {
                        sectionText.transform.localPosition = new Vector2(-(sectionCollider.size.x / 2) + .5f, sectionCollider.size.y / 2 - .3f);
                    }

                    // isPicked is not skippable like the fields above; the received value always
                    // ends up stored.
                    if (properties.isPicked != sectionObject.sectionProperties.isPicked)
                    {
                        sectionObject.sectionProperties.isPicked = properties.isPicked;
                    }

                    // The sender's full child list is diffed against the local one by length: more
                    // entries means additions, fewer means removals, and equal means only
                    // positions may have changed.
                    if (properties.childrenInformation != null)
                    {
                        Debug.Log(properties.childrenInformation.iDList.Count + " > " + sectionObject.sectionProperties.childrenInformation.iDList.Count);

                        if (properties.childrenInformation.iDList.Count > sectionObject.sectionProperties.childrenInformation.iDList.Count)
                        {
                            // Each id not yet known locally is looked up, as a section if it
                            // contains "Section" and as a note otherwise. A found object is queued
                            // in tempChildrensToAdd, appended to both lists and moved to its sent
                            // local position; ids with no matching object are skipped.
                            for (int i = 0; i < properties.childrenInformation.iDList.Count; i++)
                            {
                                if (!sectionObject.sectionProperties.childrenInformation.iDList.Contains(properties.childrenInformation.iDList[i]))
                                {
                                    if (!properties.childrenInformation.iDList[i].Contains("Section"))
                                    {
                                        NoteGestion selectedNote = noteGestions.FirstOrDefault(item => item.note.id == properties.childrenInformation.iDList[i]);
                                        if (selectedNote)
                                        {
                                            sectionObject.tempChildrensToAdd.Add(selectedNote.gameObject);
                                            sectionObject.sectionProperties.childrenInformation.iDList.Add(selectedNote.note.id);
                                            sectionObject.sectionProperties.childrenInformation.positionList.Add(properties.childrenInformation.positionList[i]);

                                            selectedNote.transform.localPosition = properties.childrenInformation.positionList[i];
                                        }
                                    }
                                    else
                                    {

                                        SectionObject selectedChildren = sectionsObjects.FirstOrDefault(item => item.sectionProperties.id == properties.childrenInformation.iDList[i]);


                                        Debug.Log("children found : " + selectedChildren);
                                        if (selectedChildren)
                                        {
                                            sectionObject.tempChildrensToAdd.Add(selectedChildren.gameObject);
                                            sectionObject.sectionProperties.childrenInformation.iDList.Add(selectedChildren.sectionProperties.id);
                                            sectionObject.sectionProperties.childrenInformation.positionList.Add(properties.childrenInformation.positionList[i]);

                                            selectedChildren.transform.localPosition = properties.childrenInformation.positionList[i];
                                        }
                                    }
                                }
                            }
                        }
                        else if (properties.childrenInformation.iDList.Count < sectionObject.sectionProperties.childrenInformation.iDList.Count)
                        {
                            // Runs backwards, so an entry dropped below does not shift the
                            // next one out of the loop's reach.
                            for (int i = sectionObject.sectionProperties.childrenInformation.iDList.Count - 1; i >= 0; i--)
                            {
                                // A child missing from the sent list is queued for removal if it
                                // still sits under notesParentInSection; otherwise only its list
                                // entries are dropped.
                                if (!properties.childrenInformation.iDList.Contains(sectionObject.sectionProperties.childrenInformation.iDList[i]))
                                {
                                    if (!sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section"))
                                    {
                                        NoteGestion selectedNote = noteGestions.FirstOrDefault(item => item.note.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                        if (selectedNote)
                                        {
                                            if (selectedNote.gameObject.transform.parent == instance.GetComponent<SectionObject>().notesParentInSection)
                                            {
                                                sectionObject.tempChildrensToRemove.Add(selectedNote.gameObject);
                                            }
                                            else
                                            {
                                                // The position is removed first because IndexOf
                                                // needs the id to still be in iDList.
                                                sectionObject.sectionProperties.childrenInformation.positionList.RemoveAt(sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(selectedNote.note.id));
                                                sectionObject.sectionProperties.childrenInformation.iDList.Remove(selectedNote.note.id);
                                            }
                                        }
                                    }
                                    else
                                    {

                                        SectionObject selectedChildren = sectionsObjects.FirstOrDefault(item => item.sectionProperties.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                        if (selectedChildren)
                                        {
                                            if (selectedChildren.gameObject.transform.parent == instance.GetComponent<SectionObject>().notesParentInSection)
                                            {
                                                sectionObject.tempChildrensToRemove.Add(selectedChildren.gameObject);
                                            }
                                            else
                                            {
                                                sectionObject.sectionProperties.childrenInformation.positionList.RemoveAt(sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(selectedChildren.sectionProperties.id));
                                                sectionObject.sectionProperties.childrenInformation.iDList.Remove(selectedChildren.sectionProperties.id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else // check for modif dans les positions
                        {
                            // Assumes both lists have the same order, so the entry at index i is
                            // the same child on both sides; a changed position is stored and
                            // applied to that child's local position.
                            for (int i = 0; i < sectionObject.sectionProperties.childrenInformation.positionList.Count; i++)
                            {
                                if (sectionObject.sectionProperties.childrenInformation.positionList[i] != properties.childrenInformation.positionList[i])
                                {
                                    if (!properties.childrenInformation.iDList[i].Contains("Section"))
                                    {
                                        NoteGestion selectedNote = noteGestions.FirstOrDefault(item => item.note.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                        if (selectedNote)
                                        {
                                            sectionObject.sectionProperties.childrenInformation.positionList[sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(selectedNote.note.id)] = properties.childrenInformation.positionList[i];
                                            selectedNote.transform.localPosition = properties.childrenInformation.positionList[i];
                                        }
                                    }
                                    else
                                    {
                                        SectionObject selectedChildren = sectionsObjects.FirstOrDefault(item => item.sectionProperties.id == sectionObject.sectionProperties.childrenInformation.iDList[i]);
                                        if (selectedChildren)
                                        {
                                            sectionObject.sectionProperties.childrenInformation.positionList[sectionObject.sectionProperties.childrenInformation.iDList.IndexOf(selectedChildren.sectionProperties.id)] = properties.childrenInformation.positionList[i];
                                            selectedChildren.transform.localPosition = properties.childrenInformation.positionList[i];
                                        }
                                    }
                                }
                            }
                        }
                        // Runs only when childrenInformation was sent; true marks this as the
                        // remote update path.
                        sectionObject.CheckAddOrRemoveObject(true);
                    }
                }
                break;

            case "destroy section":
                if (selectedSectionObject)
                {
                    instance = selectedSectionObject.gameObject;
                    // A remote destroy does not touch the children's parentId. The owner sends
                    // those updates through UpdateChildrenWhenSectionDestroy. The children stay
                    // on the board, out of the section, as they do for the owner.
                    foreach (Transform child in selectedSectionObject.notesParentInSection.Cast<Transform>().ToList())
                    {
                        SectionObject childSection = child.GetComponent<SectionObject>();
                        // Child sections go back under sectionParent; notes go to the notes parent
                        // and are flagged as out of a section.
                        if (childSection) childSection.actualSectionParent = sectionParent.transform;
                        else child.GetComponent<NoteMovement>().noteInSection = false;
                        child.SetParent(childSection ? sectionParent.transform : newNoteSystemManager.notesParent.transform);
                    }
                    Destroy(instance);
                }
                break;
            default:
                // Unrecognized actions are only logged, locally and in the user log.
                Debug.Log("Unknown action: " + action);
                UserLogManager.Instance.AddLog("Action not recognized :  " + action);
                break;
        }
    }

    // Panel Fonction
    public void SetModifyPanel(GameObject actualSection)
    {
        instance = actualSection;
        ActiveSectionVariable();

        modifySectionPanel.SetActive(true);
        sectionTextPanel.text = sectionObject.sectionProperties.name;
        sectionImagePanel.color = colorConverter.StringToColor(sectionObject.sectionProperties.color);
    }

    /// <summary>
    /// Deletes the current section locally and for the others. Its children are first released and
    /// announced, then the destroy is sent, the object is destroyed at the end of the frame and the
    /// settings panel is closed.
    /// </summary>
    public void DestroyLocalSection(GameObject actualSection)
    {
        instance = actualSection;
        ActiveSectionVariable();
        UpdateChildrenWhenSectionDestroy();
        SendDestroySection(sectionObject.sectionProperties);
        Destroy(instance);
        sectionPanel.sectionSettings.gameObject.SetActive(false);
    }
    /// <summary>
    /// Stores a color 0.2 lighter per channel than the picked swatch, e.g. (0.5, 0.3, 0.1) becomes
    /// (0.7, 0.5, 0.3), with alpha 1. Color does not clamp, so a channel above 0.8 ends above 1.
    /// Only the stored property changes until SetNewValue.
    /// </summary>
    public void NewColor(Image newColor)
    {
        Color color = new Color(newColor.color.r + .2f, newColor.color.g + .2f, newColor.color.b + .2f);
        sectionObject.sectionProperties.color = colorConverter.ColorToString(color);
    }
    /// <summary>
    /// Stores the new name in the properties only; the label changes in SetNewValue.
    /// </summary>
    public void newName(TextMeshProUGUI text)
    {
        sectionObject.sectionProperties.name = text.text;
    }
    /// <summary>
    /// Applies the stored color and name to the current section's sprite and label and sends both
    /// as one update.
    /// </summary>
    public void SetNewValue()
    {
        sectionSpriteRenderer.color = colorConverter.StringToColor(sectionObject.sectionProperties.color);
        sectionText.text = sectionObject.sectionProperties.name;
        SendUpdatedSection(sectionObject.sectionProperties, true, true, false, false, false, false, false);
    }

    /// <summary>
    /// Removes one child id, and the position at the same index, from the section with sectionID,
    /// then sends the new child list. If childrenID is not in the list, IndexOf returns -1 and
    /// RemoveAt throws.
    /// </summary>
    public void GetSectionByID(string sectionID, string childrenID)
    {
        SectionObject selectedSection = FindObjectsByType<SectionObject>(FindObjectsSortMode.None).FirstOrDefault(item => item.sectionProperties.id == sectionID);

        if (selectedSection)
        {
            int selectedIndex = selectedSection.sectionProperties.childrenInformation.iDList.IndexOf(childrenID);
            selectedSection.sectionProperties.childrenInformation.iDList.RemoveAt(selectedIndex);
            selectedSection.sectionProperties.childrenInformation.positionList.RemoveAt(selectedIndex);
            SendUpdatedSection(selectedSection.sectionProperties, false, false, false, false, true, false, false);
        }
    }

    /// <summary>
    /// Releases every child of the current section before it is destroyed. Each child's parentId is
    /// cleared, the change is sent as an "update note" message for notes and sections alike, and
    /// the child is moved back to the board's top level.
    /// </summary>
    private void UpdateChildrenWhenSectionDestroy()
    {
        // Runs backwards because SetParent at the end of each pass takes the child out of
        // notesParentInSection and shifts later indices. Child i is paired with iDList[i], so
        // transform order must match list order.
        for (int i = sectionObject.notesParentInSection.childCount - 1; i >= 0; i--)
        {
            if (sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section"))
            {
                sectionObject.notesParentInSection.GetChild(i).GetComponent<SectionObject>().sectionProperties.parentId = string.Empty;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<SectionObject>().actualSectionParent = sectionParent.transform;
            }
            else
            {
                sectionObject.notesParentInSection.GetChild(i).GetComponent<NoteGestion>().note.parentId = string.Empty;
                sectionObject.notesParentInSection.GetChild(i).GetComponent<NoteMovement>().noteInSection = false;
            }

            var updateNote = new JObject
            {
                ["id"] = sectionObject.sectionProperties.childrenInformation.iDList[i],
                ["parentId"] = string.Empty,
            };
            newNoteSystemManager.SendNote("update note", updateNote.ToString());
            // The "Section" test on the id selects the new parent: sectionParent for sections and
            // the notes parent for notes.
            sectionObject.notesParentInSection.GetChild(i).SetParent(sectionObject.sectionProperties.childrenInformation.iDList[i].Contains("Section") ? sectionParent.transform : newNoteSystemManager.notesParent.transform);
        }
    }
}
