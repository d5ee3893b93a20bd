/*
 * Keeps the last level name; LoadLastLevel has CameraSystem fade out to it.
 */
using UnityEngine;

public static class SceneManager {
	
	private static string lastLevel;
	
	public static string GetLevel() {
		return lastLevel;
	}
	
	public static void SetLevel(string level) {
		lastLevel = level;
	}
	
	public static void LoadLastLevel() {
		GameObject cam = GameObject.Find("CameraSystem");
		cam.SendMessage("fadeOut", lastLevel);
	}
}
