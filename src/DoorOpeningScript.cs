using UnityEngine;

/// <summary>
/// Raises or lowers a door between StartPosition and StartPosition + UpAmount, placing it at
/// StartPosition + UpAmount * OpenRatio, where OpenRatio = OpenAmount / RequiredAmount. OpenTheDoor
/// flips Open. Each Update then moves OpenAmount toward RequiredAmount or toward 0 and plays a
/// moving sound. On reaching either end it spawns three Particle copies, which are removed later
/// once the door rests and their systems stop.
/// </summary>
public class DoorOpeningScript : MonoBehaviour 
{
    public bool Open;
    private float OpenRatio;
    public float OpenAmount;
    private Vector3 StartPosition;
    public Vector3 UpAmount = Vector3.up * 1.5f;
    public AudioClip DoorMiddleSound;
    public AudioClip DoorLockSound;
    public float ClosingRate = 0.01f;
    public float RequiredAmount = 5.0f;
    public float OpenRate = 2;

    private float OpenShakeTime;
    private float ClosingRateModifier = 1;

	private void Start () 
    {
        StartPosition = transform.position;
        audio.Stop();
        audio.clip = DoorMiddleSound;
        audio.volume = 0.3f;
	}
	
	// Update is called once per frame
	private void Update ()
    {
        // At rest, fully open or fully closed, particle objects whose systems have stopped are
        // removed. The exact tests against 1 and 0 hold because OpenAmount is clamped to
        // RequiredAmount or 0, which divides to exactly 1 or 0.
        if ((Open == true && OpenRatio == 1) || (Open == false && OpenRatio == 0))
        {
            if (partone != null)
            {
                if (partone.particleSystem.isPlaying == false)
                {
                    Destroy(partone);
                }
            }

            if (parttwo != null)
            {
                if (parttwo.particleSystem.isPlaying == false)
                {
                    Destroy(parttwo);
                }
            }

            if (partthree != null)
            {
                if (partthree.particleSystem.isPlaying == false)
                {
                    Destroy(partthree);
                }
            }
        }

        if (Open == true)
        {
            if (OpenRatio < 1)
            {
                if(audio.isPlaying == false)
                {
                    audio.Play();
                }

                // Opening advances by OpenRate each frame. With OpenRate 2 and RequiredAmount 5
                // the amount goes 2, 4, then 6 clamped to 5, so the ratio goes 0.4, 0.8, 1.
                OpenAmount += OpenRate;

                if (OpenAmount >= RequiredAmount)
                {
                    OpenAmount = RequiredAmount;
                    if (partone != null)
                    {
                        Destroy(partone);
                    }

                    partone = Instantiate(Particle, transform.position - new Vector3(0, 1, 0), transform.rotation) as GameObject;

                    if (parttwo != null)
                    {
                        Destroy(parttwo);
                    }

                    parttwo = Instantiate(Particle, transform.position + transform.right * 0.5f - new Vector3(0, 1, 0), transform.rotation) as GameObject;

                    if(partthree != null)
                    {
                        Destroy(partthree);
                    }

                    partthree = Instantiate(Particle, transform.position - transform.right * 0.5f - new Vector3(0, 1, 0), transform.rotation) as GameObject;
                }

                OpenRatio = OpenAmount / RequiredAmount;

                // At the top the moving sound is replaced by DoorLockSound; OpenTheDoor swaps
                // DoorMiddleSound back in.
                if (OpenRatio == 1)
                {
                    audio.Stop();
                    audio.clip = DoorLockSound;
                    audio.Play();
                }

                transform.position = StartPosition + UpAmount * OpenRatio;
            }

            // For 0.25 seconds after fully opening, the door wobbles sideways by up to 0.2 along
            // its right axis. It is then put back exactly on its open position.
            if (OpenRatio == 1 && OpenShakeTime < 0.25f)
            {
                Vector3 temp = transform.position;

                temp += transform.right * Mathf.Sin(Time.time * 50) * 0.2f;

                transform.position = temp;

                OpenShakeTime += Time.deltaTime;

                if (OpenShakeTime >= 0.25f)
                {
                    transform.position = StartPosition + UpAmount * OpenRatio;
                }
            }
        }

        if (Open == false)
        {
            if (OpenRatio > 0)
            {
                // No restart in the last 0.05, where the sound is cut below.
                if (audio.isPlaying == false && OpenRatio >= 0.05f)
                {
                    audio.Play();
                }

                // Closing speeds up each frame because ClosingRateModifier grows by 0.15 per
                // frame. With ClosingRate 0.01 the steps are 0.01, 0.0115, 0.013 and so on.
                OpenAmount -= ClosingRate * ClosingRateModifier;

                ClosingRateModifier += 0.15f;

                if (OpenAmount <= 0)
                {
                    OpenAmount = 0;
                    ClosingRateModifier = 1;
                    if (partone != null)
                    {
                        Destroy(partone);
                    }

                    partone = Instantiate(Particle, transform.position - new Vector3(0, 1, 0), transform.rotation) as GameObject;

                    if (parttwo != null)
                    {
                        Destroy(parttwo);
                    }

                    parttwo = Instantiate(Particle, transform.position + transform.right * 0.5f - new Vector3(0, 1, 0), transform.rotation) as GameObject;

                    if (partthree != null)
                    {
                        Destroy(partthree);
                    }

                    partthree = Instantiate(Particle, transform.position - transform.right * 0.5f - new Vector3(0, 1, 0), transform.rotation) as GameObject;
                }

                OpenRatio = OpenAmount / RequiredAmount;

                if (OpenRatio < 0.05f)
                {
                    audio.Stop();
                }

                transform.position = StartPosition + UpAmount * OpenRatio;
            }
        }
	}

    private void OpenTheDoor()
    {
        // Each call reverses direction and resets the shake and the closing speed-up. It also puts
        // DoorMiddleSound back in case the lock sound played last.
        Open = !Open;
        OpenShakeTime = 0;
        ClosingRateModifier = 1;
        audio.Stop();
        audio.clip = DoorMiddleSound;
    }

    public GameObject Particle;

    /// <summary>
    /// The three spawned particle instances. They are replaced at each full stop and removed once
    /// they have finished while the door rests.
    /// </summary>
    private GameObject partone;

    private GameObject parttwo;

    private GameObject partthree;
}
