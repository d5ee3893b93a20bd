using UnityEngine;

/// <summary>
/// Flickers the attached light. It stays dark for a random SparkMin to SparkMax seconds, then burns
/// at m_Intensity for a random LengthMin to LengthMax seconds. It then goes dark, rolls both timers
/// again and turns the light about y.
/// </summary>
public class ElectricLightScript : MonoBehaviour 
{
    public float SparkMax = 0.4f;
    public float SparkMin = 0.2f;
    public float LengthMax = 0.2f;
    public float LengthMin = 0.1f;
	
    private float SparkTimer;
    private float LengthTimer;
    public float m_Intensity = 0;

	// Use this for initialization
	private void Start () 
    {
        SparkTimer = Random.Range(SparkMin, SparkMax);
        LengthTimer = Random.Range(LengthMin, LengthMax);
        light.intensity = 0;
	}
	
	// Update is called once per frame
    private void Update () 
    {
        SparkTimer -= Time.deltaTime;
        if (SparkTimer <= 0)
        {
            light.intensity = m_Intensity;
            LengthTimer -= Time.deltaTime;

            if (LengthTimer <= 0)
            {
                light.intensity = 0;
                SparkTimer = Random.Range(SparkMin, SparkMax);
                LengthTimer = Random.Range(LengthMin, LengthMax);
                // The integer Random.Range excludes its top value, so the turn is 90 to 269
                // degrees.
                Vector3 temp = new Vector3(0, Random.Range(90, 270), 0);
                light.transform.Rotate(temp);
            }
        }
	}
}
