/*
 * Keeps a list of back-button handlers and, on the frame Escape goes down, calls only the most
 * recently registered one still alive. Registering again moves a handler to the end. The first
 * registration creates a poller object that survives scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public interface IAndroidBackButtonHandler
{
	void HandleAndroidBackButton();
}

/// <summary>
/// Hands Android's back button (Escape) to the newest registered handler.
/// </summary>
public static class AndroidBackButtonListener
{
	static List<IAndroidBackButtonHandler> handlers = new List<IAndroidBackButtonHandler>();
	static BackButtonPoller poller;

	public static void NotifyMe(IAndroidBackButtonHandler handler)
	{
		handlers.Remove(handler);
		handlers.Add(handler);

		if (poller == null)
		{
			GameObject go = new GameObject("AndroidBackButtonListener");
			Object.DontDestroyOnLoad(go);
			poller = go.AddComponent<BackButtonPoller>();
		}
	}

	public static void RemoveMe(IAndroidBackButtonHandler handler)
	{
		handlers.Remove(handler);
	}

	class BackButtonPoller : MonoBehaviour
	{
		void Update()
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				// Handlers that are destroyed Unity objects compare equal to null here, so they
				// are dropped before the newest one is chosen.
				handlers.RemoveAll(h => h == null || (h is Object && (Object)h == null));
				if (handlers.Count > 0)
				{
					handlers[handlers.Count - 1].HandleAndroidBackButton();
				}
			}
		}
	}
}
