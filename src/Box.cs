/*
 * Finds boxes of the same colour next to this one and hands them to the game controller to be
 * destroyed. ScanBoxes casts six axis-aligned rays of length 2 and keeps the hits tagged Box whose
 * colorBox matches. It then asks each match for its own direct matches through ScanBoxesList, so
 * the reach is two steps from this box. The combined list goes to GameController.DestroyBoxes on
 * the GameManager-tagged object.
 */
using System.Collections.Generic;
using UnityEngine;

public class Box : MonoBehaviour
{
    public bool boxInGame;
    /// <summary>
    /// Compared by plain string equality, so two boxes match only when these strings are identical,
    /// including case.
    /// </summary>
    public string colorBox;
    public List<GameObject> boxesList = new List<GameObject>();

    //Проверяем наличие соседних ящиков одного цвета
    public void ScanBoxes()
    {
        boxesList.Clear();
        RaycastHit hit;
        // The ray starts at this box's centre, and a Unity raycast ignores a collider it starts
        // inside, so it reports the first other collider within 2 units. Only a Box-tagged one of
        // the same colour counts, and anything else in between blocks that direction.
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.down, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }
        
        if (Physics.Raycast(transform.position, Vector3.left, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.right, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.forward, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.back, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }
        
        //разрушаем игровые объекты найденные в ScanBoxes
        List<GameObject> tempList = new List<GameObject>();
        // Neighbour results are appended, not merged. With red A, red B above it and red C above
        // B, A's list is [B], and B's scan returns [A, C], so tempList is [B, A, C]. An object can
        // appear more than once, and the list is empty when nothing matches.
        tempList.AddRange(boxesList);

        foreach (var item in boxesList)
        {
            // The returned list is the neighbour's own boxesList field, and AddRange copies its
            // items before the next neighbour is scanned.
            tempList.AddRange(item.GetComponent<Box>().ScanBoxesList());
        }
        
        // DestroyBoxes is called even when tempList is empty.
        GameObject.FindGameObjectWithTag("GameManager").GetComponent<GameController>().DestroyBoxes(tempList);
    }

    /// <summary>
    /// Same six-direction scan without the second step or destruction; it returns its boxesList
    /// field itself, which the next scan of this box clears.
    /// </summary>
    private List<GameObject> ScanBoxesList()
    {
        boxesList.Clear();
        RaycastHit hit;
        if (Physics.Raycast(transform.position, Vector3.up, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.down, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.left, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.right, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.forward, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        if (Physics.Raycast(transform.position, Vector3.back, out hit, 2) && hit.collider.CompareTag("Box"))
        {
            if (hit.collider.GetComponent<Box>().colorBox == colorBox)
            {
                boxesList.Add(hit.collider.gameObject);
            }
        }

        return boxesList;
    }
}
