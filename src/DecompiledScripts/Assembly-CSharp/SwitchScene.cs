/*
 * Loads the scene with the given name through Application.LoadLevel, replacing the current scene.
 */
using UnityEngine;

public class SwitchScene : MonoBehaviour
{
	public void GoToScene(string scene)
	{
		Application.LoadLevel(scene);
	}
}
