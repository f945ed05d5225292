/*
 * Moves a player on a grid in steps of 2 units, driven by Unity coroutines rather than physics.
 * Each move or jump makes the Rigidbody kinematic, probes ahead with short raycasts at several
 * heights and lerps the transform, then makes the body non-kinematic again when the coroutine
 * ends. The probes decide whether the player walks, stays, pushes an object that has a Movement
 * component, or passes through a Buster. A background coroutine samples the position every 0.1 s
 * to keep the _movement busy flag, and each move and jump entry point starts work only while that
 * flag is false. JumpAndMove opens a 0.5 s window in which MovementPlayer picks the jump-and-move
 * variants, and superPower and superJump pick further variants; all motions share the moveTime and
 * _coroutineTime fields, so they depend on only one motion running at a time.
 */
using System;
using UnityEngine;
using System.Collections;
using Random=UnityEngine.Random;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// Set while a jump lerp runs, by Jump and by the jump arcs in JumpAndMovement and
    /// JumpAndMovementSuperPower, and cleared when that lerp ends.
    /// </summary>
    public bool jump;
    /// <summary>
    /// When set, a vertical jump rises 4 units over 1.5 s instead of 2 units over 0.75 s, which is
    /// the same speed of about 2.67 units per second, and JumpAndMovement takes its high branch.
    /// </summary>
    public bool superJump;
    /// <summary>
    /// Sends MovementPlayer to the super-power coroutines, which push objects with
    /// StartOrderSuperPowerPlayerMovement instead of StartOrderMovement.
    /// </summary>
    public bool superPower;
    /// <summary>
    /// Busy flag: true when the player moved at least 0.01 units in the last 0.1 s sample.
    /// MovementPlayer and Jump also set it at once, so a second input that arrives before the next
    /// sample is ignored.
    /// </summary>
    public bool _movement;
    /// <summary>
    /// Duration in seconds of the lerp now running. The walk forces it to 0.75, and jumps set it
    /// back to 0.75 when they finish.
    /// </summary>
    public float moveTime = 0.75f;
    /// <summary>
    /// Open for 0.5 s after JumpAndMove; while it is open, MovementPlayer uses the jump-and-move
    /// coroutines. Jump clears it, and so does the end of those coroutines.
    /// </summary>
    private bool _jumpAndMove;
    /// <summary>
    /// Replaced in Start by this object's Rigidbody. It is kinematic for the whole of each scripted
    /// motion, so physics does not push against the transform writes, and every motion coroutine
    /// switches it back at its end.
    /// </summary>
    public Rigidbody rb;
    private int _direction;
    /// <summary>
    /// Elapsed time of the current lerp, shared by every motion coroutine and reset to 0 at the
    /// start of each lerp.
    /// </summary>
    private float _coroutineTime;

    /// <summary>
    /// Found by tag in Start; its GameController shows and removes the buster icon.
    /// </summary>
    private GameObject  gameManager;
    /// <summary>
    /// The buster the player holds, or null. While it is null, a Buster ahead whose CheckUp returns
    /// false is walked through; once it is set, Buster objects are pushed like any other object
    /// with Movement.
    /// </summary>
    public GameObject buster;

    private Animator _animator;


    // Use this for initialization
    void Start()
    {
        _animator = GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        // Starts the sampler that keeps _movement current for the object's lifetime.
        StartCoroutine(CheckOfMovement());
        // Looked up once here, so TakeBuster and DestroyBuster only work after Start has run.
        gameManager = GameObject.FindGameObjectWithTag("GameManager");
    }


    /// <summary>
    /// Loops forever and compares the position before and after each 0.1 s wait. For example, a
    /// 2-unit walk over 0.75 s covers about 0.27 units per window, so the flag stays true during
    /// the walk, while a standing player covers 0 and reads false.
    /// </summary>
    private IEnumerator CheckOfMovement()
    {
        while (true)
        {
            Vector3 startMovementPosition = transform.position;
            yield return new WaitForSeconds(0.1f);
            Vector3 endMovementPosition = transform.position;
            _movement = Vector3.Distance(startMovementPosition, endMovementPosition) < 0.01f ? false : true;
        }
    }


    /// <summary>
    /// Entry point for a directional step. direction is a yaw in degrees, matched in DirectionBox
    /// as -90, 0, 90 or 180, and nothing starts while _movement is set. The jump-and-move window
    /// and superPower choose which of four coroutines runs.
    /// </summary>
    public void MovementPlayer(int direction)
    {
        if (_jumpAndMove)
        {
            if (!_movement && !superPower)
            {
                // Each of the four coroutines sets isKinematic back to false when it ends.
                rb.isKinematic = true;
                StartCoroutine(JumpAndMovement(direction));
            }
            else if (!_movement && superPower)
            {
                rb.isKinematic = true;
                StartCoroutine(JumpAndMovementSuperPower(direction));
            }
        }
        else if (!_movement && !superPower)
        {
            rb.isKinematic = true;
            StartCoroutine(OrderOfActionEnumerator(direction));
        }
        else if (!_movement && superPower)
        {
            rb.isKinematic = true;
            StartCoroutine(SuperPowerMovement(direction));
        }

        // Set even when no coroutine was started, so input that arrives before the next 0.1 s
        // sample is ignored.
        _movement = true;
    }


    /// <summary>
    /// Plain step. It probes forward at 0.1, then 3.9, then 2 units above the feet, and the first
    /// probe that hits an object with Movement decides the outcome: the object is pushed, and the
    /// player follows only on success, or a free Buster is passed through. An Edge hit at 0.1
    /// cancels the step. A low hit with neither Movement nor the Edge tag does not block, so the
    /// upper probes run, and the player walks if none of them finds a Movement object.
    /// </summary>
    private IEnumerator OrderOfActionEnumerator(int direction)
    {
        // The rotation comes first because ThrowBeam and the walk both use transform.forward.
        DirectionPlayer(direction);

        Vector3 rayStartPosition =
            new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
        GameObject forwardGameObject = ThrowBeam(rayStartPosition);
        if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
        {
            //Busterların geri dönmediklerini kontrol eden if bloğu.
            if (forwardGameObject.CompareTag("Buster") && buster == null &&
                !forwardGameObject.GetComponent<Buster>().CheckUp())
            {
                // Making the collider a trigger lets the walk move through the buster instead of
                // stopping against it.
                forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                yield return StartCoroutine(MovementPlayerEnumerator());
            }
            else
            {
                Movement.DirectionEnum boxDirection = DirectionBox(direction);
                // The push is delegated, and the player steps only if the object reports that it
                // moved in that direction.
                if (forwardGameObject.GetComponent<Movement>().StartOrderMovement(boxDirection))
                {
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
                else
                {
                    // Blocked: the step is skipped, and physics is restored at the end.
                    yield return null;
                }
            }
        }
        else if (forwardGameObject != null && forwardGameObject.CompareTag("Edge"))
        {
            yield return null;
        }
        else
        {
            // Nothing movable at foot height, so the next probe is 3.9 units up, just under two
            // 2-unit levels.
            rayStartPosition =
                new Vector3(transform.position.x, transform.position.y + 3.9f, transform.position.z);
            forwardGameObject = ThrowBeam(rayStartPosition);
            if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
            {
                //Busterların geri dönmediklerini kontrol eden if bloğu.
                if (forwardGameObject.CompareTag("Buster") && buster == null &&
                    !forwardGameObject.GetComponent<Buster>().CheckUp())
                {
                    forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
                else
                {
                    Movement.DirectionEnum boxDirection = DirectionBox(direction);
                    if (forwardGameObject.GetComponent<Movement>().StartOrderMovement(boxDirection))
                    {
                        yield return StartCoroutine(MovementPlayerEnumerator());
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                // Then the middle probe at 2 units up.
                rayStartPosition =
                    new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                forwardGameObject = ThrowBeam(rayStartPosition);
                if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
                {
                    //Busterların geri dönmediklerini kontrol eden if bloğu.
                    if (forwardGameObject.CompareTag("Buster") && buster == null &&
                        !forwardGameObject.GetComponent<Buster>().CheckUp())
                    {
                        forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                        yield return StartCoroutine(MovementPlayerEnumerator());
                    }
                    else
                    {
                        Movement.DirectionEnum boxDirection = DirectionBox(direction);
                        if (forwardGameObject.GetComponent<Movement>().StartOrderMovement(boxDirection))
                        {
                            yield return StartCoroutine(MovementPlayerEnumerator());
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }
                else
                {
                    // No probe found a movable object, so the player walks one step.
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
            }
        }

        // Runs after every branch, blocked ones included.
        rb.isKinematic = false;
    }

    /// <summary>
    /// Rotates about the vertical axis only, so direction is read as degrees of yaw; for example,
    /// 90 turns the forward axis from +z to +x.
    /// </summary>
    private void DirectionPlayer(int direction)
    {
        transform.rotation = Quaternion.Euler(new Vector3(0f, direction, 0f));
    }

    /// <summary>
    /// Casts from rayStartPosition along the player's forward axis with a maximum distance of 2
    /// units, one grid step. It returns the GameObject of the first collider hit, or null when
    /// nothing is in range.
    /// </summary>
    public GameObject ThrowBeam(Vector3 rayStartPosition)
    {
        RaycastHit hit;
        Vector3 forwardRay = transform.forward * 2f;

        return Physics.Raycast(rayStartPosition, forwardRay, out hit, 2f) ? hit.collider.gameObject : null;
    }

    /// <summary>
    /// Walks exactly one 2-unit step forward. The ratio of elapsed time to 0.75 passes 1 on the
    /// last frame, and Vector3.Lerp clamps it, so the player ends exactly on the target cell; at 60
    /// fps this takes about 45 frames.
    /// </summary>
    private IEnumerator MovementPlayerEnumerator()
    {
        // Reset so that a value left by another motion in the shared field does not change the
        // walk duration.
        moveTime = 0.75f;
        _animator.SetBool("Walking_b", true);
        Vector3 startMovePosition = transform.position;
        Vector3 endMovePosition = transform.position + transform.forward * 2f;
        _coroutineTime = 0;
        do
        {
            _coroutineTime += Time.deltaTime;
            transform.position = Vector3.Lerp(startMovePosition, endMovePosition, (_coroutineTime / moveTime));
            // Resumes once per frame, so Time.deltaTime advances the timer by one frame each pass.
            yield return new WaitForEndOfFrame();
        } while (_coroutineTime < moveTime);
        _animator.SetBool("Walking_b", false);
    }

    /// <summary>
    /// Maps the yaw angle to the direction a pushed object should take. Only -90, 90, 0 and 180 are
    /// matched, and any other value, such as 270, falls back to Forward.
    /// </summary>
    private Movement.DirectionEnum DirectionBox(int direction)
    {
        switch (direction)
        {
            case -90:
                return Movement.DirectionEnum.Left;
            case 90:
                return Movement.DirectionEnum.Right;
            case 0:
                return Movement.DirectionEnum.Forward;
            case 180:
                return Movement.DirectionEnum.Back;
            default:
                return Movement.DirectionEnum.Forward;
        }
    }

    /// <summary>
    /// Opens the jump-and-move window, but only while the player is idle; a MovementPlayer call
    /// within 0.5 s then becomes a jump combined with a step.
    /// </summary>
    public void JumpAndMove()
    {
        if (!_movement)
        {
            StartCoroutine(JumpEndMoveFalse());
        }
    }

    /// <summary>
    /// Closes the window after 0.5 s even if no move came in.
    /// </summary>
    private IEnumerator JumpEndMoveFalse()
    {
        _jumpAndMove = true;
        yield return new WaitForSeconds(0.5f);
        _jumpAndMove = false;
    }

    /// <summary>
    /// Jump in place. It cancels any open jump-and-move window, so the next move is a plain step.
    /// </summary>
    public void Jump()
    {
        if (!_movement)
        {
            _jumpAndMove = false;
            // Set here, as in MovementPlayer, so a second jump before the next sample is ignored.
            _movement = true;
            jump = true;
            rb.isKinematic = true;
            StartCoroutine(OrderJumpPlayerEnumerator());
        }
    }

    /// <summary>
    /// Wraps the rise so that physics and the jump flag are restored only after it finishes.
    /// </summary>
    private IEnumerator OrderJumpPlayerEnumerator()
    {
        yield return StartCoroutine(JumpPlayerEnumerator());
        rb.isKinematic = false;
        jump = false;
    }

    /// <summary>
    /// Rises straight up: 2 units over 0.75 s, or 4 units over 1.5 s with superJump. It stops early
    /// once the player is above y = 9 and leaves the player wherever that frame put it. moveTime
    /// returns to 0.75 afterwards, and Jump and JumpAndMovementSuperPower both use this routine.
    /// </summary>
    private IEnumerator JumpPlayerEnumerator()
    {
        _animator.SetBool("Jump_b", true);
        Vector3 startJumpPosition = transform.position;
        Vector3 endJumpPosition;
        if (superJump)
        {
            endJumpPosition = transform.position + Vector3.up * 4f;
            moveTime = 1.5f;
        }
        else
        {
            endJumpPosition = transform.position + Vector3.up * 2f;
            moveTime = 0.75f;
        }
        _coroutineTime = 0;
        do
        {
            _coroutineTime += Time.deltaTime;
            transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
            yield return new WaitForEndOfFrame();
            // The check runs after the frame's move, so the last position written can be slightly
            // above 9.
            if(transform.position.y > 9)
                break;
        } while (_coroutineTime < moveTime);

        moveTime = 0.75f;
        _animator.SetBool("Jump_b", false);
    }

    /// <summary>
    /// Super-power step. The decision order matches OrderOfActionEnumerator, but there are only the
    /// 0.1 and 3.9 probes, and pushes go through StartOrderSuperPowerPlayerMovement. If neither
    /// probe finds a Movement object and the low probe hit no Edge, the player walks.
    /// </summary>
    private IEnumerator SuperPowerMovement(int direction)
    {
        DirectionPlayer(direction);

        Vector3 rayStartPosition =
            new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
        GameObject forwardGameObject = ThrowBeam(rayStartPosition);
        if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
        {
            //Busterların geri dönmediklerini kontrol eden if bloğu.
            if (forwardGameObject.CompareTag("Buster") && buster == null &&
                !forwardGameObject.GetComponent<Buster>().CheckUp())
            {
                forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                yield return StartCoroutine(MovementPlayerEnumerator());
            }
            else
            {
                Movement.DirectionEnum boxDirection = DirectionBox(direction);
                // The player follows only if the super-power push reports success.
                if (forwardGameObject.GetComponent<Movement>().StartOrderSuperPowerPlayerMovement(boxDirection))
                {
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
                else
                {
                    yield return null;
                }
            }
        }
        else if (forwardGameObject != null && forwardGameObject.CompareTag("Edge"))
        {
            yield return null;
        }
        else
        {
            rayStartPosition =
                new Vector3(transform.position.x, transform.position.y + 3.9f, transform.position.z);
            forwardGameObject = ThrowBeam(rayStartPosition);
            if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
            {
                //Busterların geri dönmediklerini kontrol eden if bloğu.
                if (forwardGameObject.CompareTag("Buster") && buster == null &&
                    !forwardGameObject.GetComponent<Buster>().CheckUp())
                {
                    forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
                else
                {
                    Movement.DirectionEnum boxDirection = DirectionBox(direction);
                    if (forwardGameObject.GetComponent<Movement>().StartOrderSuperPowerPlayerMovement(boxDirection))
                    {
                        yield return StartCoroutine(MovementPlayerEnumerator());
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else
            {
                yield return StartCoroutine(MovementPlayerEnumerator());
            }
        }

        // Restored after every branch.
        rb.isKinematic = false;
    }


    /// <summary>
    /// Jump with a step, chosen by MovementPlayer while the window is open. Probes at 0.1, 2 and
    /// 3.9 units (2 × 1.95) classify the cell ahead. If all are clear, one lerp moves up and
    /// forward together; if the lower and middle probes hit, the player rises in place and probes
    /// again from the top. Any other pattern, such as only the lower probe hitting, ends without
    /// moving.
    /// </summary>
    private IEnumerator JumpAndMovement(int direction)
    {
        if (!superJump)
        {
            DirectionPlayer(direction);

            Vector3 rayForwardDown =
                new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
            Vector3 rayForwardCenter =
                new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
            Vector3 rayForwardUp =
                new Vector3(transform.position.x, transform.position.y + 2f * 1.95f, transform.position.z);

            GameObject forwardObjectDown = ThrowBeam(rayForwardDown);
            GameObject forwardObjectCenter = ThrowBeam(rayForwardCenter);
            GameObject forwardObjectUp = ThrowBeam(rayForwardUp);

            // Nothing ahead at any height: diagonal jump of 2 up and 2 forward over 0.75 s, ending
            // one cell ahead and one level higher.
            if (forwardObjectDown == null && forwardObjectCenter == null && forwardObjectUp == null)
            {
                _animator.SetBool("Jump_b", true);
                jump = true;
                moveTime = 0.75f;
                _coroutineTime = 0;
                Vector3 startJumpPosition = transform.position;
                Vector3 endJumpPosition = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z) +
                                         transform.forward * 2f;
                do
                {
                    _coroutineTime += Time.deltaTime;
                    transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                    yield return new WaitForEndOfFrame();
                } while (_coroutineTime < moveTime);

                _animator.SetBool("Jump_b", false);
                jump = false;
            }
            else if (forwardObjectDown != null && forwardObjectCenter != null)
            {
                _animator.SetBool("Jump_b", true);
                jump = true;
                moveTime = 0.75f;
                _coroutineTime = 0;
                Vector3 startJumpPosition = transform.position;
                Vector3 endJumpPosition = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                do
                {
                    _coroutineTime += Time.deltaTime;
                    transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                    yield return new WaitForEndOfFrame();
                } while (_coroutineTime < moveTime);

                _animator.SetBool("Jump_b", false);
                jump = false;

                // Probes are rebuilt from the raised position; 3.9 is the same height as 2 × 1.95
                // above.
                rayForwardDown =
                    new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                rayForwardCenter =
                    new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                rayForwardUp =
                    new Vector3(transform.position.x, transform.position.y + 3.9f, transform.position.z);

                forwardObjectDown = ThrowBeam(rayForwardDown);
                forwardObjectCenter = ThrowBeam(rayForwardCenter);
                forwardObjectUp = ThrowBeam(rayForwardUp);

                // Clear after the rise: the player walks one normal step forward onto the new
                // level.
                if (forwardObjectDown == null && forwardObjectCenter == null && forwardObjectUp == null)
                {
                    _animator.SetBool("Walking_b", true);
                    moveTime = 0.75f;
                    _coroutineTime = 0;
                    startJumpPosition = transform.position;
                    endJumpPosition = transform.position + transform.forward * 2f;
                    do
                    {
                        _coroutineTime += Time.deltaTime;
                        transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                        yield return new WaitForEndOfFrame();
                    } while (_coroutineTime < moveTime);
                    _animator.SetBool("Walking_b", false);
                }
                else if (forwardObjectDown != null && forwardObjectCenter != null && forwardObjectUp != null)
                {
                    yield return null;
                }
                else if (forwardObjectDown != null && forwardObjectCenter != null && forwardObjectUp == null)
                {
                    if (forwardObjectCenter.GetComponent<Movement>())
                    {
                        //Busterların geri dönmediklerini kontrol eden if bloğu.
                        if (forwardObjectCenter.CompareTag("Buster") && buster == null &&
                            !forwardObjectCenter.GetComponent<Buster>().CheckUp())
                        {
                            forwardObjectCenter.GetComponent<BoxCollider>().isTrigger = true;
                            yield return StartCoroutine(MovementPlayerEnumerator());
                        }
                        else
                        {
                            Movement.DirectionEnum boxDirection = DirectionBox(direction);
                            if (forwardObjectCenter.GetComponent<Movement>().StartOrderMovement(boxDirection))
                            {
                                yield return StartCoroutine(MovementPlayerEnumerator());
                            }
                            else
                            {
                                yield return null;
                            }
                        }
                    }
                    else if (forwardObjectCenter.CompareTag("Edge"))
                    {
                         yield return null;
                    }
                }
            }
        }
        else
        {
            // The superJump variant follows the same pattern, but the lower probe starts 0.2 up,
            // and the jumps rise 4 units over 1.5 s.
            DirectionPlayer(direction);

            Vector3 rayForwardDown =
                new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);
            Vector3 rayForwardCenter =
                new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
            Vector3 rayForwardUp =
                new Vector3(transform.position.x, transform.position.y + 2f * 1.95f, transform.position.z);

            GameObject forwardObjectDown = ThrowBeam(rayForwardDown);
            GameObject forwardObjectCenter = ThrowBeam(rayForwardCenter);
            GameObject forwardObjectUp = ThrowBeam(rayForwardUp);

            if (forwardObjectDown == null && forwardObjectCenter == null && forwardObjectUp == null)
            {
                _animator.SetBool("Jump_b", true);
                jump = true;
                // 1.5 s for 4 units gives the same vertical speed as the 0.75 s, 2-unit jump.
                moveTime = 1.5f;
                _coroutineTime = 0;
                Vector3 startJumpPosition = transform.position;
                Vector3 endJumpPosition = new Vector3(transform.position.x, transform.position.y + 4f, transform.position.z) +
                                         transform.forward * 2f;
                do
                {
                    _coroutineTime += Time.deltaTime;
                    transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                    yield return new WaitForEndOfFrame();
                } while (_coroutineTime < moveTime);

                _animator.SetBool("Jump_b", false);
                jump = false;
            }
            else if (forwardObjectDown != null && forwardObjectCenter != null)
            {
                _animator.SetBool("Jump_b", true);
                jump = true;
                moveTime = 1.5f;
                _coroutineTime = 0;
                Vector3 startJumpPosition = transform.position;
                Vector3 endJumpPosition = new Vector3(transform.position.x, transform.position.y + 4f, transform.position.z);
                do
                {
                    _coroutineTime += Time.deltaTime;
                    transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                    yield return new WaitForEndOfFrame();
                } while (_coroutineTime < moveTime);

                _animator.SetBool("Jump_b", false);
                jump = false;

                rayForwardDown =
                    new Vector3(transform.position.x, transform.position.y + 0.2f, transform.position.z);
                rayForwardCenter =
                    new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z);
                rayForwardUp =
                    new Vector3(transform.position.x, transform.position.y + 3.9f, transform.position.z);

                forwardObjectDown = ThrowBeam(rayForwardDown);
                forwardObjectCenter = ThrowBeam(rayForwardCenter);
                forwardObjectUp = ThrowBeam(rayForwardUp);

                if (forwardObjectDown == null && forwardObjectCenter == null && forwardObjectUp == null)
                {
                    _animator.SetBool("Walking_b", true);
                    // The step after the rise is an ordinary 2-unit walk, so moveTime goes back to
                    // 0.75.
                    moveTime = 0.75f;
                    _coroutineTime = 0;
                    startJumpPosition = transform.position;
                    endJumpPosition = transform.position + transform.forward * 2f;
                    do
                    {
                        _coroutineTime += Time.deltaTime;
                        transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                        yield return new WaitForEndOfFrame();
                    } while (_coroutineTime < moveTime);
                    _animator.SetBool("Walking_b", false);
                }
                else if (forwardObjectDown != null && forwardObjectCenter != null && forwardObjectUp != null)
                {
                    yield return null;
                }
                else if (forwardObjectDown != null && forwardObjectCenter != null && forwardObjectUp == null)
                {
                    if (forwardObjectCenter.GetComponent<Movement>())
                    {
                        //Busterların geri dönmediklerini kontrol eden if bloğu.
                        if (forwardObjectCenter.CompareTag("Buster") && buster == null &&
                            !forwardObjectCenter.GetComponent<Buster>().CheckUp())
                        {
                            forwardObjectCenter.GetComponent<BoxCollider>().isTrigger = true;
                            yield return StartCoroutine(MovementPlayerEnumerator());
                        }
                        else
                        {
                            Movement.DirectionEnum boxDirection = DirectionBox(direction);
                            if (forwardObjectCenter.GetComponent<Movement>().StartOrderMovement(boxDirection))
                            {
                                yield return StartCoroutine(MovementPlayerEnumerator());
                            }
                            else
                            {
                                yield return null;
                            }
                        }
                    }
                    else if (forwardObjectCenter.CompareTag("Edge"))
                    {
                         yield return null;
                    }
                }
            }
        }

        // Restores physics and closes the window whatever branch ran, so the next move is a plain
        // step unless JumpAndMove is called again.
        rb.isKinematic = false;
        _jumpAndMove = false;
    }

    /// <summary>
    /// Jump-and-move with superPower. A single probe at 0.1 units decides the path: if it is clear,
    /// the player makes a diagonal jump of 2 up and 2 forward over 0.75 s, whatever superJump says.
    /// If it is blocked, JumpPlayerEnumerator raises the player, by 2 or 4 units per superJump, and
    /// then the probes and outcomes of SuperPowerMovement run from the new height.
    /// </summary>
    private IEnumerator JumpAndMovementSuperPower(int direction)
    {
        DirectionPlayer(direction);
        Vector3 rayStartPosition =
            new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
        GameObject forwardGameObject = ThrowBeam(rayStartPosition);
        if (forwardGameObject == null)
        {
            _animator.SetBool("Jump_b", true);
            jump = true;
            moveTime = 0.75f;
            _coroutineTime = 0;
            Vector3 startJumpPosition = transform.position;
            Vector3 endJumpPosition = new Vector3(transform.position.x, transform.position.y + 2f, transform.position.z) +
                                     transform.forward * 2f;
            do
            {
                _coroutineTime += Time.deltaTime;
                transform.position = Vector3.Lerp(startJumpPosition, endJumpPosition, (_coroutineTime / moveTime));
                yield return new WaitForEndOfFrame();
            } while (_coroutineTime < moveTime);

            _animator.SetBool("Jump_b", false);
            jump = false;
        }
        else
        {
            // Waits for the rise to finish, so the probes below start from the raised position.
            yield return StartCoroutine(JumpPlayerEnumerator());
            rayStartPosition =
                new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
            forwardGameObject = ThrowBeam(rayStartPosition);
            if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
            {
                //Busterların geri dönmediklerini kontrol eden if bloğu.
                if (forwardGameObject.CompareTag("Buster") && buster == null &&
                    !forwardGameObject.GetComponent<Buster>().CheckUp())
                {
                    forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
                else
                {
                    Movement.DirectionEnum boxDirection = DirectionBox(direction);
                    // The player follows only if the super-power push succeeds.
                    if (forwardGameObject.GetComponent<Movement>().StartOrderSuperPowerPlayerMovement(boxDirection))
                    {
                        yield return StartCoroutine(MovementPlayerEnumerator());
                    }
                    else
                    {
                        yield return null;
                    }
                }
            }
            else if (forwardGameObject != null && forwardGameObject.CompareTag("Edge"))
            {
                yield return null;
            }
            else
            {
                rayStartPosition =
                    new Vector3(transform.position.x, transform.position.y + 3.9f, transform.position.z);
                forwardGameObject = ThrowBeam(rayStartPosition);
                if (forwardGameObject != null && forwardGameObject.GetComponent<Movement>())
                {
                    //Busterların geri dönmediklerini kontrol eden if bloğu.
                    if (forwardGameObject.CompareTag("Buster") && buster == null &&
                        !forwardGameObject.GetComponent<Buster>().CheckUp())
                    {
                        forwardGameObject.GetComponent<BoxCollider>().isTrigger = true;
                        yield return StartCoroutine(MovementPlayerEnumerator());
                    }
                    else
                    {
                        Movement.DirectionEnum boxDirection = DirectionBox(direction);
                        if (forwardGameObject.GetComponent<Movement>().StartOrderSuperPowerPlayerMovement(boxDirection))
                        {
                            yield return StartCoroutine(MovementPlayerEnumerator());
                        }
                        else
                        {
                            yield return null;
                        }
                    }
                }
                else
                {
                    // No movable object at either height, so the player walks forward from the
                    // raised position.
                    yield return StartCoroutine(MovementPlayerEnumerator());
                }
            }
        }

        rb.isKinematic = false;
        _jumpAndMove = false;
    }

    /// <summary>
    /// Stores the picked-up buster and asks GameController to show its icon by busterName. From
    /// then on buster is non-null, which changes how Buster objects ahead are handled in every step
    /// coroutine.
    /// </summary>
    public void TakeBuster(GameObject takenBuster)
    {
        buster = takenBuster;
        gameManager.GetComponent<GameController>().BusterImage(buster.GetComponent<Buster>().busterName);
    }


    public void DestroyBuster()
    {
        // Hands removal to GameController; the buster field is not changed here.
        gameManager.GetComponent<GameController>().DestroyBuster();
    }
}
