using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One member line: a toggle with a label, a dropdown and the member id.
/// </summary>
public class MemberSelector : MonoBehaviour
{
    public Toggle toggle;
    public TMP_Dropdown dropdown;
    public int idMember;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetText(string text)
    {
        toggle.GetComponentInChildren<TextMeshProUGUI>().text = text;
    }
}
