using UnityEngine;

/// <summary>
/// Draws fadeOutTexture over the whole screen with an alpha that starts at 1 and falls at fadeSpeed
/// per second, about 3.3 seconds to clear at 0.3. fadeOut with a level index or name reverses the
/// direction. Once alpha reaches 0.95, that level is loaded.
/// </summary>
public class FadeScript : MonoBehaviour 
{
    public float fadeSpeed = 0.3f;
    public Texture2D fadeOutTexture;
    public int drawDepth = -1000;
    public int LevelToLoad = -1;
    private string LevelString;
    private float alpha = 1.0f;
    private float fadeDir = -1;

    private void OnGUI ()
    {
        // OnGUI can run several times a frame; the fade advances on the repaint event only, so it
        // runs at fadeSpeed per second.
        if (Event.current.type == EventType.Repaint)
        {
            alpha += fadeDir * fadeSpeed * Time.deltaTime;
        }
        alpha = Mathf.Clamp01(alpha);

        Color color = GUI.color;
        color.a = alpha;
        GUI.color = color;
        GUI.depth = drawDepth;
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeOutTexture);
        // LevelToLoad must stay -1 until a fade out, because alpha starts at 1 and would load it
        // on the first pass. The index takes priority over the name.
        if(alpha >= 0.95f && LevelToLoad != -1)
        {
            Application.LoadLevel(LevelToLoad);
        }
        else if (alpha >= 0.95f && LevelString != null)
        {
            Application.LoadLevel(LevelString);
        }
    }

    private void fadeIn()
    {
        fadeDir = -1;
    }

    private void fadeOut(int level)
    {
        LevelToLoad = level;
        fadeDir = 1;
    }

    private void fadeOut(string level)
    {
        LevelString = level;
        fadeDir = 1;
    }

	// Use this for initialization
    private void Start()
    {
        alpha = 1;
		fadeIn();
	}

}
