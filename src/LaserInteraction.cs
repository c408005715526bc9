/*
 * Laser trigger: hitting a number cube spawns the hit effect and destroys both objects; anything
 * else spawns a miss effect one unit closer on z.
 */
using UnityEngine;

public class LaserInteraction : MonoBehaviour {

    public GameObject hit1;
    public GameObject mishit1;
    public GameObject mishit2;
	void OnTriggerEnter2D(Collider2D other)
	{
        if (other.CompareTag(Tag.NumberCube))
        {
            Instantiate(hit1, transform.localPosition, Quaternion.identity);
            Destroy(other.gameObject);
            Destroy(this.gameObject);
        }
        else
        {
            // Range(1, 100) yields 1–99, so mishit1 is picked for 31–99, which is 69 values out of
            // 99.
            int random = UnityEngine.Random.Range(1, 100);
            if (random > 30) Instantiate(mishit1, transform.localPosition + new Vector3(0,0,-1), Quaternion.identity);
            else Instantiate(mishit2, transform.localPosition + new Vector3(0, 0, -1), Quaternion.identity);
            Destroy(this.gameObject,0.1f);
        }
	}
}
