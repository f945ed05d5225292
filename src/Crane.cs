/*
 * Carries one random box from above the play field to a chosen cell and drops it there. Start
 * picks a cell holding five or fewer boxes, or any cell if none qualify. It then spawns a
 * kinematic box 3 units below the crane and parents the box so it rides along. MoveCellCoroutine
 * chains four timed MovementCoroutine legs (down, along z, along x, up), releases the box before
 * the last leg, and then destroys the crane.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crane : MonoBehaviour
{
    private enum Directions
    {
        Down,
        Hor,
        Ver,
        Up
    }

    public GameObject[] boxes;
    private GameObject _box;
    private GameObject[] _cells;
    /// <summary>
    /// This is the target cell, chosen in Start; the z and x legs read it for their stopping
    /// points.
    /// </summary>
    public GameObject cell;

    private void Start()
    {
        _cells = GameObject.FindGameObjectsWithTag("Cell");
        List<GameObject> freeCell = new List<GameObject>();
        foreach (GameObject c in _cells)
        {
            if (c.GetComponent<Cell>().countBox <= 5)
            {
                freeCell.Add(c);
            }
        }

        if (freeCell.Count == 0)
        {
            freeCell.AddRange(_cells);
        }

        cell = freeCell[Random.Range(0, freeCell.Count)];
        Vector3 boxSpawnPosition = new Vector3(transform.position.x, transform.position.y - 3, transform.position.z);
        _box = Instantiate(boxes[Random.Range(0, boxes.Length)], boxSpawnPosition, Quaternion.identity);
        // Kinematic while parented, so gravity does not pull the box off the crane.
        _box.GetComponent<Rigidbody>().isKinematic = true;
        _box.transform.parent = gameObject.transform;
        StartCoroutine(MoveCellCoroutine());
    }

    private IEnumerator MoveCellCoroutine()
    {
        Vector3 endPosition = new Vector3(transform.position.x, 18, transform.position.z);
        // The down leg descends to y 18; breakPosition equals endPosition, so the snap lands on
        // the same spot.
        yield return StartCoroutine(MovementCoroutine(endPosition, endPosition, Directions.Down));
        endPosition = new Vector3(transform.position.x, transform.position.y, -8);
        // Heads toward z -8 but snaps and stops within 0.1 of the cell's z; if that z is never
        // passed, the leg ends at z -8 after 3 seconds.
        Vector3 breakPosition = new Vector3(transform.position.x, transform.position.y, cell.transform.position.z);
        yield return StartCoroutine(MovementCoroutine(endPosition, breakPosition, Directions.Ver));
        endPosition = new Vector3(10, transform.position.y, transform.position.z);
        breakPosition = new Vector3(cell.transform.position.x, transform.position.y, transform.position.z);
        yield return StartCoroutine(MovementCoroutine(endPosition, breakPosition, Directions.Hor));
        // Checked again at drop time because the cell may have filled during the trip; over five,
        // the box stays parented and is destroyed with the crane.
        if (cell.GetComponent<Cell>().countBox <= 5)
        {
            _box.transform.parent = null;
            _box.GetComponent<Rigidbody>().isKinematic = false;
            if (_box.CompareTag("Box"))
            {
                _box.GetComponent<Box>().boxInGame = true;
            }
        }

        endPosition = new Vector3(transform.position.x, 38, transform.position.z);
        // The up leg compares z with the end z, which this leg never changes, so it runs the full
        // 3 seconds to y 38.
        yield return StartCoroutine(MovementCoroutine(endPosition, endPosition, Directions.Up));
        Destroy(gameObject);
    }

    /// <summary>
    /// Lerps the crane from where it is toward endPosition over 3 seconds; after each physics step
    /// it tests the leg's axis against breakPosition, and on a hit it snaps there and stops early.
    /// </summary>
    private IEnumerator MovementCoroutine(Vector3 endPosition, Vector3 breakPosition, Directions directions)
    {
        Vector3 startPositionMove = transform.position;
        float coroutineTime = 0;
        bool stopMove = false;
        do
        {
            coroutineTime += Time.deltaTime;
            // Lerp clamps t at 1, so once coroutineTime passes 3 the crane sits exactly on
            // endPosition.
            transform.position = Vector3.Lerp(startPositionMove, endPosition, coroutineTime / 3);
            yield return new WaitForFixedUpdate();
            switch (directions)
            {
                case Directions.Down:
                    if (Mathf.Abs(transform.position.y - 18) < 0.1f)
                    {
                        stopMove = true;
                        transform.position = breakPosition;
                    }

                    break;
                case Directions.Ver:
                    if (Mathf.Abs(transform.position.z - breakPosition.z) < 0.1f)
                    {
                        stopMove = true;
                        transform.position = breakPosition;
                    }

                    break;
                case Directions.Hor:
                    if (Mathf.Abs(transform.position.x - breakPosition.x) < 0.1f)
                    {
                        stopMove = true;
                        transform.position = breakPosition;
                    }

                    break;
                case Directions.Up:
                    if (Mathf.Abs(transform.position.z - breakPosition.z) > 0.1f)
                    {
                        stopMove = true;
                        transform.position = breakPosition;
                    }

                    break;
            }

            if (stopMove)
            {
                break;
            }
        } while (coroutineTime < 3);
    }
}
