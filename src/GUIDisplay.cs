using UnityEngine;

/// <summary>
/// Draws immediate-mode GUI elements, so its methods must be called from an OnGUI pass. Every box
/// method uses one texture loaded from Resources when the object is built. The method tints that
/// texture through GUI.backgroundColor and leaves the last colour set for later GUI calls.
/// </summary>
public class GUIDisplay {
	private Texture2D healthBarTexture = Resources.Load<Texture2D>("whiteTexture");
	
	//Used to draw the text with an outline
	public void DrawOutline(Rect position, string text, Color outColor, Color inColor, int textSize){
		GUIStyle style = new GUIStyle();
		style.alignment = TextAnchor.MiddleCenter;
		style.fontSize = textSize;
		style.normal.textColor = outColor;
		// The text is drawn four times in outColor, shifted one pixel left, right, up and down,
		// and then once unshifted in inColor. The position ends back where it started.
		position.x -= 1;
		GUI.Label(position, text, style);
		position.x += 2;
		GUI.Label(position, text, style);
		position.x -= 1;
		position.y -= 1;
		GUI.Label(position, text, style);
		position.y += 2;
		GUI.Label(position, text, style);
		position.y -= 1;
		style.normal.textColor = inColor;
		GUI.Label(position, text, style);
	}
	
	//Used to draw the floating health bars over creatures
	//Draws the red part, the part containing the creatures current health
	public void DrawFloatingHealth(Rect r, int currentHealth, int maxHealth, float width, float height){
		GUIStyle style = new GUIStyle();
		style.onNormal.background = healthBarTexture;
		style.normal.background = healthBarTexture;
		GUI.backgroundColor = new Color(0f,0f,0f,0.65f);
		r.height = height;
		GUI.Box(r, string.Empty, style);
		GUI.backgroundColor = new Color(1f,0.1f,0.1f,0.65f);
		// The fill sits one pixel inside the dark background and is scaled by the health fraction:
		// width 52 at 30 of 60 health gives 25.
		r.width = (r.width - 2) * currentHealth / maxHealth;
		r.height -= 2;
		r.y += 1;
		r.x += 1;
		GUI.Box(r, string.Empty, style);
	}
	
	//Used to draw the floating health bars over creatures
	//Draws the white part, overlay-ed on the red part when a creature has regained health
	public void DrawFloatingGainedHealth(Rect r, int currentHealth, int maxHealth, float width, float height, float gainedHealthModifier){
		GUIStyle style = new GUIStyle();
		style.onNormal.background = healthBarTexture;
		style.normal.background = healthBarTexture;
		GUI.backgroundColor = new Color(0f,0f,0f,0.65f);
		r.height = height;
		GUI.Box(r, string.Empty, style);
		// The grey level is 0.5 plus half the modifier, so 0 gives mid grey and 1 gives white.
		GUI.backgroundColor = new Color(0.5f + gainedHealthModifier/2, 0.5f + gainedHealthModifier/2, 0.5f + gainedHealthModifier/2,0.65f);
		r.width = (r.width - 2) * currentHealth / maxHealth;
		// Unlike the red bar, this fill grows taller and moves up one pixel: modifier 0 adds 2,
		// and 1 adds 3.
		r.height += 2 * (gainedHealthModifier/2 + 1);
		r.y -= 1;
		r.x += 1;
		GUI.Box(r, string.Empty, style);
	}

	public void DrawPercentageBar(Rect r, float current, float total, float width, float height, Color color){
		GUIStyle style = new GUIStyle();
		style.onNormal.background = healthBarTexture;
		style.normal.background = healthBarTexture;
		GUI.backgroundColor = new Color(0f,0f,0f,0.65f);
		r.height = height;
		GUI.Box(r, string.Empty, style);
		GUI.backgroundColor = color;
		// This works like DrawFloatingHealth, but with float values and a caller-chosen colour.
		r.width = (r.width - 2) * current / total;
		r.height -= 2;
		r.y += 1;
		r.x += 1;
		GUI.Box(r, string.Empty, style);
	}

	public void DrawRectangle(Rect r, Color color){
		GUIStyle style = new GUIStyle();
		style.onNormal.background = healthBarTexture;
		style.normal.background = healthBarTexture;
		GUI.backgroundColor = color;
		GUI.Box(r, string.Empty, style);
	}


}
