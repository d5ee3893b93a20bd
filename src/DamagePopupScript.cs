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
		// The drift is scaled by deltaTime but runs in OnGUI, so it happens once per GUI event,
		// which can be several times per frame.
		nPos = new Vector3(transform.position.x + horizontalOffset * Time.deltaTime, transform.position.y + scrollSpeed * Time.deltaTime, transform.position.z);

		transform.position = nPos;
		// Alpha is 1 - delay/timer when textTimer is 1; for example, at 0.5 s in, alpha is 0.5.
		guiText.color = new Color(basicColor.r, basicColor.g, basicColor.b, textTimer - (textDelay / textTimer));
	}
}
