/*
 * Holds the difficulty and key count that other objects change through SendMessage. Its HUD shows
 * difficulty plus one, so difficulty 0 reads as strength 1.
 */
using UnityEngine;

public class LevelControllerScript : MonoBehaviour {
	
	public int current_difficulty;
	private GUIText timerHUD;
	private GUIText levelHUD;

	public int keysPlaced;
	
	void Start () {

		levelHUD = Instantiate(Resources.Load<GUIText>("Flask HUD Text"), Vector3.zero, Quaternion.identity) as GUIText;
		levelHUD.text = "Spawner Strength: " + (current_difficulty + 1).ToString("0");
		levelHUD.transform.position = new Vector3(0.75f, 0.085f, 0.0f);
		levelHUD.alignment = TextAlignment.Left;
		levelHUD.color = Color.yellow;
		levelHUD.fontSize = 20;
	}

	void Update () {
	
	}

	void IncreaseDifficulty()
	{
		current_difficulty += 1;
		levelHUD.text = "Spawner Strength: " + (current_difficulty + 1).ToString("0");
	}

	void KeyPlaced()
	{
		keysPlaced += 1;
		// Only the sixth key opens the boss door; later calls pass 6 and do nothing.
		if(keysPlaced == 6)
		{
			GameObject bossDoor = GameObject.Find("BossDoor");
			bossDoor.SendMessage("OpenDoor");
		}
	}
}
