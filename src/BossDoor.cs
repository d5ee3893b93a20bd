/*
 * Raises a door 5 units from its starting position with a sideways shudder once OpenDoor is
 * invoked. Movement runs in Update while openUp is true and ends when the door comes within one
 * unit of the open height, which also plays the stop sound. The object needs at least two
 * AudioSources: the first for opening, the second for stopping.
 */
using UnityEngine;

public class BossDoor : MonoBehaviour {

    public int numSpawnersTotal;
    private int numSpawnersAlive;
    public bool Unlocked;
	public bool openUp;
	Vector3 startPosition;
    Vector3 openPosition;

    int currentSlot;

    public GameObject[] holes;

    public GameObject flameEffect;


	// Use this for initialization
	void Start () {
		numSpawnersAlive = numSpawnersTotal;
        startPosition = transform.position;
        openPosition = new Vector3(startPosition.x, startPosition.y+5, startPosition.z);
	}
	
	// Update is called once per frame
	void Update () {

        if (openUp && Vector3.Distance (transform.position,openPosition) > 0.1)
        {
            // The x is re-picked each frame within ±0.1 of the start, so the door shakes sideways
            // as it rises.
            float randomWiggle = Random.Range(startPosition.x - 0.1f, startPosition.x + 0.1f);

            Vector3 randomToPosition = new Vector3(randomWiggle, transform.position.y, transform.position.z);
            // Lerp covers 0.25·deltaTime of the remaining gap per frame, about 0.4% at 60 fps, so
            // the door slows as it approaches.
            transform.position = Vector3.Lerp(randomToPosition, openPosition, Time.deltaTime * 0.25f);
        }

        //Play the stop sound once the door nears its open position.
        if (Mathf.Abs(transform.position.y - openPosition.y) < 1.0f)
        {
            if (openUp)
            {
                GetComponents<AudioSource>()[1].Play();
                // Clearing openUp here also halts the movement above, so the door settles about
                // one unit short of openPosition.
                openUp = false;
            }
        }
	}

	private void SpawnerDied(){
        
	}

    //Opens the boss room gates.
    private void OpenDoor()
    {
        openUp = true;
        GetComponents<AudioSource>()[0].Play();
    }
}
