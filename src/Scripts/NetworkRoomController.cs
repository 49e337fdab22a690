using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NetworkRoomController : NetworkBehaviour {
    public NetworkManager networkManager;
    public InputField portEntry;

    // Use this for initialization
    void Start () {
        networkManager = gameObject.GetComponent<NetworkManager>();
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public void PortValueChanged()
    {
        // int.Parse throws on empty or non-numeric text, which leaves the port unchanged.
        networkManager.networkPort = int.Parse(portEntry.text);
    }
}
