using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The build scene's canvas and its game mode toggle.
/// </summary>
public class GeneralGUI : MonoBehaviour
{
	public Canvas canvas;
	public Toggle gameModeToggle;

	static GeneralGUI instance;

	void Awake()
	{
		instance = this;
	}

	public static Canvas Canvas
	{
		get { return instance.canvas; }
	}

	public static Toggle GameModeToggle
	{
		get { return instance.gameModeToggle; }
	}

	public static Transform Transform
	{
		get { return instance.transform; }
	}
}
