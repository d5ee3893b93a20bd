using UnityEngine;

/// <summary>
/// Floating number that drifts upward and fades out over textTimer seconds before destroying
/// itself.
/// </summary>
public class DamagePopupScript : MonoBehaviour 
{
	public float textTimer = 1;
	public float scrollSpeed = 0.05f;
	float textDelay = 0;
	public Color basicColor = Color.white;
	float horizontalOffset;

	// Use this for initialization
	void Start () 
	{
		guiText.color = basicColor;
		horizontalOffset = Random.Range(-0.01f, 0.01f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		textDelay += Time.deltaTime;
		if (textDelay > textTimer)
		{
			Destroy(gameObject);
		}
	}

	void OnGUI()
	{
		Vector3 nPos;
		// The drift is scaled by deltaTime and made on the repaint event only, once a frame,
		// though OnGUI can run several times a frame.
		nPos = new Vector3(transform.position.x + horizontalOffset * Time.deltaTime, transform.position.y + scrollSpeed * Time.deltaTime, transform.position.z);

		if (Event.current.type == EventType.Repaint)
		{
			transform.position = nPos;
		}
		// Alpha is 1 - delay/timer; for example, halfway through textTimer, alpha is 0.5.
		guiText.color = new Color(basicColor.r, basicColor.g, basicColor.b, 1 - (textDelay / textTimer));
	}
}
