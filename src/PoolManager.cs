/*
 * Component with empty Start and Update, adding no behaviour.
 */
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
}
