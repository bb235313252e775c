using UnityEngine;

public class ProfilesMenu : MonoBehaviour 
{
	public int nrofProfiles;
	public float spacing;
	
	// Use this for initialization
	void Start () 
	{
	}
	
	void CreateProfiles() 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
