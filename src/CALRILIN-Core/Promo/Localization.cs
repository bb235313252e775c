using UnityEngine;

/// <summary>
/// The language the game is shown in.
/// </summary>
public class Localization : MonoBehaviour
{
	public string language = "English";

	static Localization instance;

	public static Localization Instance
	{
		get { return instance; }
	}

	public string CurrentLanguage
	{
		get { return language; }
	}

	void Awake()
	{
		instance = this;
	}
}
