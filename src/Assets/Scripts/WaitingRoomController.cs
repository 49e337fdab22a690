using UnityEngine;

public class WaitingRoomController : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void OnClosedClicked()
    {
        // Application.Quit is ignored inside the Unity editor.
        Application.Quit();
    }
}
