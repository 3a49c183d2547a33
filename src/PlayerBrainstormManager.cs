using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class PlayerBrainstormManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
      
    }

}
