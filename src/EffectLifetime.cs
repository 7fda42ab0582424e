/*
 * Destroys the GameObject it sits on two seconds after Start, using a coroutine started by name.
 */
using UnityEngine;
using System.Collections;

public class EffectLifetime : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        StartCoroutine("LifetimeEnded");
    }

    IEnumerator LifetimeEnded()
    {
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }
}
