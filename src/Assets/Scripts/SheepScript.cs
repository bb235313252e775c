/*
 * Each frame eases the local scale toward 10 on every axis, scaled by frame time.
 */
using UnityEngine;

public class SheepScript : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {
        transform.localScale = Vector3.Lerp(transform.localScale, new Vector3(10f,10f,10f), Time.deltaTime * 7f);
    }
}
