/*
 * Moves one box or buster on a grid of 2-unit steps and takes it out of play. While falling or
 * sliding the object is non-kinematic; Check freezes it once it stops moving and, for boxes, runs
 * ScanBoxes. StartOrderMovement pushes it one step when nothing sits on top and the way is clear.
 * StartOrderSuperPowerPlayerMovement can also carry the box stacked on it or push the one in
 * front. DestroyBox releases everything stacked above so that stack falls and settles, then lowers
 * the cell count and removes the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Movement : MonoBehaviour
{
    /// <summary>
    /// The cell whose box count is lowered when this object slides off or is destroyed.
    /// </summary>
    public GameObject cell;
    public GameObject destroyAnimation;
    public Vector3 endMovePosition;
    public float moveTime = 0.75f;
    public bool heavyCrate;

    /// <summary>
    /// True from the start of a slide until Check finds the object at rest; it blocks new moves
    /// meanwhile.
    /// </summary>
    private bool _movement;
    private Rigidbody _rb;
    private IEnumerator _movementIEnumerator;
    /// <summary>
    /// Set as a side effect of EndMovePosition, which must run before any ray uses it.
    /// </summary>
    private Vector3 _checkDirection;

    public enum DirectionEnum
    {
        Forward,
        Back,
        Left,
        Right
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody>();
        StartCoroutine(CheckOfMovement());
    }

    private void Update()
    {
        // While no cell is set, switching the collider off and on each frame makes physics report
        // its overlaps again.
        if (cell == null)
        {
            GetComponent<BoxCollider>().enabled = false;
            GetComponent<BoxCollider>().enabled = true;
        }
    }

    private IEnumerator CheckOfMovement()
    {
        // This StartCoroutine belongs to this instance, so Check runs on this object even when
        // another box starts CheckOfMovement.
        StartCoroutine(Check());
        yield break;
    }

    /// <summary>
    /// Samples the position every 0.1 s; a move under 0.01 between samples counts as rest, so a box
    /// falling 0.5 per sample keeps looping.
    /// </summary>
    private IEnumerator Check()
    {
        while (true)
        {
            Vector3 startMovementPosition = transform.position;
            yield return new WaitForSeconds(0.1f);
            Vector3 endMovementPosition = transform.position;
            if (Math.Abs(Vector3.Distance(startMovementPosition, endMovementPosition)) < 0.01f)
            {
                _rb.isKinematic = true;
                if (GetComponent<Box>())
                {
                    GetComponent<Box>().ScanBoxes();
                }

                _movement = false;
                break;
            }
        }
    }

    public bool StartOrderMovement(DirectionEnum directionEnum)
    {
        endMovePosition = EndMovePosition(directionEnum);
        if (CheckNewPosition(directionEnum) && !heavyCrate)
        {
            _rb.isKinematic = true;
            _movementIEnumerator = MovementIEnumerator();
            StartCoroutine(_movementIEnumerator);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Slides to endMovePosition over moveTime, one step per frame; at 0.75 s and 60 fps that is
    /// about 45 frames. The cell count drops at the start. Physics returns at the end so the object
    /// can fall before Check freezes it again.
    /// </summary>
    private IEnumerator MovementIEnumerator()
    {
        if (!heavyCrate)
        {
            _movement = true;
            cell.GetComponent<Cell>().ReductionCountBox();
            Vector3 startMovePosition = transform.position;
            float coroutineTime = 0;
            do
            {
                coroutineTime += Time.deltaTime;
                transform.position = Vector3.Lerp(startMovePosition, endMovePosition, coroutineTime / moveTime);
                yield return new WaitForEndOfFrame();
            } while (coroutineTime < moveTime);

            _rb.isKinematic = false;
            StartCoroutine(CheckOfMovement());
        }
    }

    /// <summary>
    /// One step is 2 units, along z for forward and back and along x for left and right.
    /// </summary>
    private Vector3 EndMovePosition(DirectionEnum directionEnum)
    {
        switch (directionEnum)
        {
            case DirectionEnum.Forward:
            {
                _checkDirection = Vector3.forward;
                return new Vector3(transform.position.x, transform.position.y, transform.position.z + 2);
            }
            case DirectionEnum.Back:
            {
                _checkDirection = Vector3.back;
                return new Vector3(transform.position.x, transform.position.y, transform.position.z - 2);
            }
            case DirectionEnum.Left:
            {
                _checkDirection = Vector3.left;
                return new Vector3(transform.position.x - 2, transform.position.y, transform.position.z);
            }
            case DirectionEnum.Right:
            {
                _checkDirection = Vector3.right;
                return new Vector3(transform.position.x + 2, transform.position.y, transform.position.z);
            }
            default:
                return transform.position;
        }
    }

    private bool CheckNewPosition(DirectionEnum directionEnum)
    {
        endMovePosition = EndMovePosition(directionEnum);
        // Anything within 2 units above means the object carries a load and may not move.
        if (!Physics.Raycast(transform.position, transform.up, out RaycastHit hit, 2))
        {
            var bottomDirection = _checkDirection;
            // A second ray tilted 0.9 upward also checks the way ahead.
            var topDirection = new Vector3(_checkDirection.x, _checkDirection.y + 0.9f, _checkDirection.z);
            if (!Physics.Raycast(transform.position, bottomDirection, out hit, 2) &&
                !Physics.Raycast(transform.position, topDirection, out hit, 2) && !_movement)
            {
                _rb.isKinematic = true;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Runs the same side checks as CheckNewPosition without the load test, for moving a stacked
    /// pair.
    /// </summary>
    private bool CheckSuperPowerPlayerForward(DirectionEnum directionEnum)
    {
        endMovePosition = EndMovePosition(directionEnum);
        var bottomDirection = _checkDirection;
        var topDirection = new Vector3(_checkDirection.x, _checkDirection.y + 0.9f, _checkDirection.z);
        if (!Physics.Raycast(transform.position, bottomDirection, out RaycastHit hit, 2) &&
            !Physics.Raycast(transform.position, topDirection, out hit, 2) && !_movement)
        {
            _rb.isKinematic = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Three cases. With a non-heavy object on top, both move if both sides are clear. With an
    /// object in front, both move if that one can go. With neither, this one moves alone. In the
    /// front case this object checks only its own _movement, since it steps into the space the
    /// other leaves.
    /// </summary>
    public bool StartOrderSuperPowerPlayerMovement(DirectionEnum directionEnum)
    {
        if (!heavyCrate)
        {
            endMovePosition = EndMovePosition(directionEnum);
            if (Physics.Raycast(transform.position, transform.up, out RaycastHit hit, 2))
            {
                GameObject topRaycastHitObject = hit.collider.gameObject;
                if (!topRaycastHitObject.GetComponent<Movement>().heavyCrate)
                {
                    if (topRaycastHitObject.GetComponent<Movement>()
                            .CheckSuperPowerPlayerForward(directionEnum) &&
                        CheckSuperPowerPlayerForward(directionEnum))
                    {
                        _movementIEnumerator = MovementIEnumerator();
                        StartCoroutine(_movementIEnumerator);
                        // Holds only the last coroutine started.
                        _movementIEnumerator =
                            topRaycastHitObject.GetComponent<Movement>().MovementIEnumerator();
                        StartCoroutine(_movementIEnumerator);
                        _rb.isKinematic = true;
                        return true;
                    }
                }
            }
            else if (Physics.Raycast(transform.position, _checkDirection, out hit, 2))
            {
                GameObject forwardRaycastHitObject = hit.collider.gameObject;
                if (forwardRaycastHitObject.GetComponent<Movement>().CheckNewPosition(directionEnum) && !_movement)
                {
                    _movementIEnumerator = MovementIEnumerator();
                    StartCoroutine(_movementIEnumerator);
                    _movementIEnumerator = forwardRaycastHitObject.GetComponent<Movement>().MovementIEnumerator();
                    StartCoroutine(_movementIEnumerator);
                    return true;
                }
            }
            else if (!_movement)
            {
                _movementIEnumerator = MovementIEnumerator();
                StartCoroutine(_movementIEnumerator);
                return true;
            }
        }

        return false;
    }

    public IEnumerator DestroyListIEnumerator(int count, GameObject gameManager)
    {
        // Adds count once per call; DestroyBoxes calls this for each box with the set size.
        gameManager.GetComponent<GameController>().score += count;
        StartCoroutine(DestroyBox());
        yield return null;
    }

    private IEnumerator DestroyBox()
    {
        // Objects above are released before this one disappears.
        yield return StartCoroutine(ObjectUpMovement());
        cell.GetComponent<Cell>().ReductionCountBox();
        Instantiate(destroyAnimation, transform.position,
            Quaternion.Euler(new Vector3(50, -45, 0)));
        Destroy(gameObject);
    }

    public IEnumerator ObjectUpMovement()
    {
        // Catches everything within 10 units straight up. Each released object casts its own ray,
        // so a high box may be released several times.
        RaycastHit[] hitObjectsAll = Physics.RaycastAll(transform.position, Vector3.up, 10);
        foreach (RaycastHit hitObject in hitObjectsAll)
        {
            try
            {
                StartCoroutine(ContinueUpMovementIEnumerator(hitObject.collider.gameObject));
            }
            catch
            {
            }
        }

        yield return new WaitForEndOfFrame();
    }

    private IEnumerator ContinueUpMovementIEnumerator(GameObject hit)
    {
        // Only boxes and busters are unfrozen; each gets a settle check and passes the release
        // further up.
        if (hit.CompareTag("Box") || hit.CompareTag("Buster"))
        {
            hit.GetComponent<Movement>()._rb.isKinematic = false;
            StartCoroutine(hit.GetComponent<Movement>().CheckOfMovement());
            StartCoroutine(hit.GetComponent<Movement>().ObjectUpMovement());
            yield return null;
        }
    }
}
