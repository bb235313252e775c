/*
 * Confirmation dialogue for deleting a saved world, shown by index with its icon texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteWorldDialogue : MonoBehaviour {
	
	private static DeleteWorldDialogue instance = null;
	
	public RawImage worldIcon;
	
	private int worldToDelete;
	
	public void Open(int worldIndex, RawImage worldIconImage)
	{
		gameObject.SetActive(true);
		worldToDelete = worldIndex;

		worldIcon.texture = worldIconImage.texture;
	}
	
	public void Close()
	{
		worldIcon.texture = null;
		gameObject.SetActive(false);
	}
	
	public void DestroyWorld()
	{
		IxrinixAnalytics.DestroyedWorld();
		// The stored index goes to the level menu, which handles the deletion.
		SavedLevelsMenu.OnDeletedLevel(worldToDelete);
		gameObject.SetActive(false);
	}
}
