/*
 * Keeps this camera above the player by following its x and z at its own height. It uses
 * ambient_color as the scene's ambient light only while it renders, then restores the saved value.
 */
using UnityEngine;

public class MinimapScript : MonoBehaviour {

	public GameObject player;
    Color previous_color;
    public Color ambient_color;

	// Use this for initialization
	void Start () {
		player = GameObject.FindGameObjectWithTag("Player");
		
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 newvect=new Vector3(player.transform.position.x,transform.position.y,player.transform.position.z);
        transform.position = newvect;
	}

    void OnPreRender() {
        previous_color = RenderSettings.ambientLight;
        RenderSettings.ambientLight = ambient_color;
    }

    void OnPostRender() {
        RenderSettings.ambientLight = previous_color;
    }
}
