/*
 * Counts in-game boxes and busters entering this cell's trigger, and stores itself on their
 * Movement so a pickup can decrement it.
 */
using UnityEngine;

public class Cell : MonoBehaviour
{
    public int countBox;

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Box") && other.GetComponent<Box>().boxInGame ||
            other.CompareTag("Buster"))
        {
            countBox++;
            other.GetComponent<Movement>().cell = gameObject;
        }
    }

    public void ReductionCountBox()
    {
        countBox--;
    }
}
