using UnityEngine;

public class StartSpeed : MonoBehaviour {

    public float speed;

	// Use this for initialization
	void Start () {

        this.GetComponent<Animator>().speed = speed;

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
