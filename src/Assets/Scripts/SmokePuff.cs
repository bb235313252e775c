/*
 * Create spawns a particle prefab from Resources at a position; on start this component plays its
 * explosion sound in 3D and destroys its object after 0.5 seconds.
 */
using UnityEngine;

public class SmokePuff : MonoBehaviour
{
    public AudioClip explosionSfx;

    public static void Create(Vector3 position)
    {
        GameObject particleSys = (GameObject)Instantiate(Resources.Load("Parts/ExplosionParticleEffect"));
        particleSys.transform.position = position;

    }

    void Start()
    {
        AudioManager.Instance.PlaySFX3D(explosionSfx, transform);

        Destroy(gameObject, 0.5f);
    }
    
}
