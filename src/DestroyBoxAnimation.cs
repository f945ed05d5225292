/*
 * Lets a spawned effect play its current animation once, then removes the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DestroyBoxAnimation : MonoBehaviour
{
    private void Start()
    {
        float time = GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).length;
        StartCoroutine(DestroyAnimation(time));
    }

    private IEnumerator DestroyAnimation(float timeAnimation)
    {
        // Real time, so a paused game still clears it.
        yield return new WaitForSecondsRealtime(timeAnimation);
        Destroy(gameObject);
    }
}
