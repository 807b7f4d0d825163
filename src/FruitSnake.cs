/*
 * Moves a snake head forward each frame, steering toward a tracked touch, and drags a chain of
 * body parts along the head's recorded path. Each frame the head's pose goes on the front of
 * stampList, and each stamp holds its distance to the next older one. Each part is placed by
 * walking that list a cumulative spacing distance from the head. The oldest stamp is dropped once
 * the last part no longer reaches it. Grow and Trim add or remove parts just ahead of the tail
 * object and adjust the path. Start leaves the snake paused, and Update does nothing until
 * ResumeGame clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[DisallowMultipleComponent]
public class FruitSnake : FruitSnakePart {

        /// <summary>
        /// One recorded head pose on the path that the body parts follow.
        /// </summary>
        private struct Stamp {
            public Vector2 position;
            public float rotation;
            /// <summary>
            /// Straight-line distance from this stamp to the next older stamp in stampList, that
            /// is, one step toward the tail; it is 0 for the first stamp ever recorded.
            /// </summary>
            public float distanceToNext;

            public Stamp(Vector2 pos, float rot, float dist) {
                position = pos;
                rotation = rot;
                distanceToNext = dist;
            }
        }

        /// <summary>
        /// Added twice to every gap, so the spacing between two neighbouring part centres is
        /// extentA + extentB + 2 * PART_MARGIN; with extents 20 and 15 and the default -5, centres
        /// sit 25 apart, so the parts overlap.
        /// </summary>
        public float PART_MARGIN = -5;
        /// <summary>
        /// Counts the head, so Start creates initialParts - 1 parts, the last of them being
        /// tailObject; CanTrim uses the same count as the floor.
        /// </summary>
        public int initialParts = 4;
        public float snakeSpeed = 30.0f;
        public float speedTouchMultiplier = 2.0f;
        public float maxRotationSpeed = 50.0f;
        /// <summary>
        /// Grow subtracts this value, so the default -0.5 raises the speed multiplier by 0.5 per
        /// fruit.
        /// </summary>
        public float snakeSpeedMultiplierIncrease = -0.5f;
        public float snakeMinSpeedMultiplier = 1.0f;
        public float difficultySpeedMultiplierDiff = 0.4f;
        public float initialStartingSpeedMultiplier = 2.5f;

        private bool paused;
        private bool ended;
        private Vector3 touchPosition = new Vector3();
        /// <summary>
        /// -1 means no finger is being followed; otherwise it holds the fingerId that steers the
        /// head.
        /// </summary>
        private int touchId = -1;
        private float currentSpeedMultiplier = 1;

    public ObjectsPool bodySpawner;

    public GameObject tailObject;

    public Camera camera;

        private List<FruitSnakePart> bodyParts = new List<FruitSnakePart>();
        /// <summary>
        /// Ordered head first and oldest last, because AddPoint always inserts at the front.
        /// </summary>
        private LinkedList<Stamp> stampList = new LinkedList<Stamp>();

        private Lanmelor.Base.OneEuroFilter angleFilter;
        private float angle;

        private SnakeShadow shadow;

        // Use this for initialization
        public void Start() {
            // The starting multiplier is the base value shifted by GetDifficultyLerp with bounds
            // of minus and plus difficultySpeedMultiplierDiff. Restarting re-runs this, so the
            // speed earned from Grow is lost.
            currentSpeedMultiplier = initialStartingSpeedMultiplier + IslandsManager.Instance.currentGameObject
                .GetDifficultyLerp(-difficultySpeedMultiplierDiff, difficultySpeedMultiplierDiff);
            touchId = -1;
            angle = 0;
            shadow = GetComponentInChildren<SnakeShadow>();

            // Create initial body pieces
            float posX = transform.localPosition.x;
            // Parts are laid out straight down from the head: posY starts at the head's lower edge
            // plus the margin, then each part steps down by margin plus extent to its centre and
            // again to its own lower edge. Extent is read here, so each part's Awake must already
            // have set it.
            float posY = transform.localPosition.y - Extent - PART_MARGIN;
            for (int i = 0; i < initialParts - 1; ++i) {
                bool isTail = i == initialParts - 2;
                GameObject part = isTail ? tailObject : bodySpawner.Spawn();
                FruitSnakePart partBehaviour = part.GetComponent<FruitSnakePart>();
                // Only the first two non-tail parts get the "Player" layer.
                if (i < 2 && !isTail) {
                    part.layer = LayerMask.NameToLayer("Player");
                }

                // Draw order falls toward the tail; with initialParts 4 the head gets 4 and the
                // parts get 3, 2 and 1, so the head draws on top.
                part.GetComponent<Renderer>().sortingOrder = initialParts - i - 1;
                part.GetComponentInChildren<SnakeShadow>().CopyFrom(shadow);
                posY -= PART_MARGIN + partBehaviour.Extent;
                part.transform.localPosition = new Vector3(posX, posY);
                part.transform.localEulerAngles = Vector3.zero;
                posY -= PART_MARGIN + partBehaviour.Extent;
                bodyParts.Add(partBehaviour);
            }
            GetComponent<Renderer>().sortingOrder = initialParts;

            // Instantiate the queue that shapes the body parts' movement
            for (int i = bodyParts.Count - 1; i >= 0; --i) {
                // The parts are added tail first and the head last. Because AddPoint prepends,
                // this leaves the list ordered head to tail, with real gaps between the parts as
                // the initial path.
                AddPoint(bodyParts[i].transform);
            }
            AddPoint();

            Animator animator = GetComponent<Animator>();
            animator.SetBool("reset", true);
            animator.enabled = true;
            // Pausing here also disables the animator that was just enabled and clears any touch,
            // so nothing moves until ResumeGame is called.
            PauseGame();

            angleFilter = new Lanmelor.Base.OneEuroFilter(0.0001f, 10.0f);
        }

    public void StartGame()
    {
        var minigame = IslandsManager.Instance.currentGameObject;
        // The ended flag, set by EndGame, keeps a finished round from being started again until
        // RestartGame clears it.
        if ( !minigame.isGameStarted && !ended )
        {
            minigame.StartGame();
        }
    }

        // Update is called once per frame
        public void Update() {
            if (paused) {
                return;
            }

            // Update touch processing
            for (int i = 0; i < Input.touchCount; ++i) {
                HandleTouch(Input.GetTouch(i));
            }

            // Calculate rotation
            float speed = Time.deltaTime * currentSpeedMultiplier;
            // Base movement per frame is deltaTime * currentSpeedMultiplier * snakeSpeed. A held
            // touch multiplies it by speedTouchMultiplier. For example, 0.02 * 2.5 * 2 * 30 gives
            // 3 units.
            float speedMultiplier = 1.0f;
            if (touchId != -1) {
                speedMultiplier = speedTouchMultiplier;
                Quaternion lookDir = Quaternion.FromToRotation(transform.up, (touchPosition - transform.localPosition).normalized);
                Vector3 diff = lookDir.eulerAngles;
                if (diff.z > 180) {
                    diff.z = 180 - diff.z;
                }

                // Clamp with max snake rotation
                float maxHandle = maxRotationSpeed * speed;
                // The turn per frame is capped at maxRotationSpeed * speed, for example 50 * 0.02
                // * 2.5 = 2.5 degrees, before the result is smoothed. The filter is fed the frame
                // rate as 1 / deltaTime, and it also runs without a touch so the angle keeps
                // settling.
                angle = angleFilter.Filter(angle + Mathf.Clamp(diff.z, -maxHandle, maxHandle), 1 / Time.deltaTime);
                transform.localEulerAngles = new Vector3(0, 0, angle);
            }
            else {
                angle = angleFilter.Filter(angle, 1 / Time.deltaTime);
                transform.localEulerAngles = new Vector3(0, 0, angle);
            }

            // Move forward
            transform.localPosition += transform.up * speed * speedMultiplier * snakeSpeed;
            // The new head pose must be recorded before the parts are placed, so the first part
            // measures its distance from the current head.
            AddPoint();

            // Move body parts
            bool lastUsed = false;
            FruitSnakePart lastPart = this;
            // The distance starts at the head's lower edge. Each part adds margin plus extent to
            // reach its own centre and the same again to reach its lower edge. With a head extent
            // of 20, a part extent of 15 and a margin of -5, the first centre lies 25 along the
            // path and its edge lies 35 along it.
            float distance = lastPart.Extent + PART_MARGIN;
            foreach (FruitSnakePart part in bodyParts) {
                float extent = part.Extent;
                distance += extent + PART_MARGIN;
                Stamp stamp = GetStampFromHead(distance, out lastUsed);
                part.transform.localPosition = stamp.position;
                part.transform.localEulerAngles = new Vector3(0, 0, stamp.rotation);

                distance += extent + PART_MARGIN;
            }

            // Trim part of the queue used
            if (!lastUsed) {
                // Only the last part's lastUsed survives the loop. When the tail did not need the
                // final segment, the oldest stamp is dropped; otherwise the list grows by one
                // stamp this frame.
                RemovePoint();
            }
        }

        /// <summary>
        /// A tracked finger updates the target or releases it on Ended or Canceled. A new touch is
        /// adopted only while none is tracked, and it is rejected only when the pointer is over a
        /// UI object whose selected object has a Button. Touch positions are turned into world
        /// points with z set to 0.
        /// </summary>
        private void HandleTouch(Touch t) {
            EventSystem evSystem = EventSystem.current;
            if (touchId == t.fingerId) {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
                    touchId = -1;
                }
                else {
                    touchPosition = camera.ScreenToWorldPoint(t.position);
                    touchPosition.z = 0;
                }
            }
            else if (t.phase == TouchPhase.Began && touchId == -1) {
                if (!evSystem.IsPointerOverGameObject() || evSystem.currentSelectedGameObject == null ||
                    evSystem.currentSelectedGameObject.GetComponent<UnityEngine.UI.Button>() == null) {
                    touchId = t.fingerId;
                    touchPosition = camera.ScreenToWorldPoint(t.position);
                    touchPosition.z = 0;
                }
            }
        }

        private void AddPoint() {
            AddPoint(transform);
        }

        /// <summary>
        /// The parameter hides the component's own transform, so the stamp records whichever
        /// transform is passed in. It stores the 2D local position and eulerAngles.z, with the
        /// distance measured to the current first stamp.
        /// </summary>
        private void AddPoint(Transform transform) {
            float distance = 0;
            Vector2 pos2D = transform.localPosition;
            if (stampList.Count > 0) {
                distance = (pos2D - stampList.First.Value.position).magnitude;
            }
            stampList.AddFirst(new Stamp(pos2D, transform.eulerAngles.z, distance));
        }

        private void RemovePoint() {
            stampList.RemoveLast();
        }

        /// <summary>
        /// Walks from the head, subtracting each segment length until the remaining distance fits
        /// inside a segment. It then interpolates position and angle along that segment. With
        /// segments of 3, 3 and 3 and a distance of 7, it skips two segments and lands 1 unit into
        /// the third, at fraction 1/3.
        /// </summary>
        private Stamp GetStampFromHead(float distance, out bool lastUsed) {
            LinkedListNode<Stamp> queueNode = stampList.First;
            while (queueNode != stampList.Last) {
                Stamp node = queueNode.Value;
                if (distance > node.distanceToNext) {
                    distance -= node.distanceToNext;
                    queueNode = queueNode.Next;
                }
                else {
                    // If interpolation between nodes is needed
                    Stamp next = queueNode.Next.Value;
                    Vector2 dir = (next.position - node.position).normalized * distance;
                    float rot = Mathf.LerpAngle(node.rotation, next.rotation, distance / node.distanceToNext);
                    // lastUsed reports whether the point fell on the segment that ends at the
                    // oldest stamp, which is what Update uses to decide on trimming.
                    lastUsed = queueNode.Next == stampList.Last;
                    return new Stamp(node.position + dir, rot, 0);
                }
            }

            // The path is shorter than the distance, so the part sits on the oldest stamp. An
            // empty list yields a default stamp at the origin with rotation 0.
            lastUsed = true;
            if (queueNode != null) {
                return queueNode.Value;
            }
            return new Stamp();
        }

        public bool CanTrim() {
            // True only while there are more parts than Start created, so Trim never cuts into the
            // initial body.
            return bodyParts.Count > initialParts - 1;
        }

        private void RemovePart() {
            // Remove the tail part
            FruitSnakePart tailPart = bodyParts[bodyParts.Count - 2];
            // The last entry is the tail object and the one before it is the body part being
            // removed. At least three entries must exist for the direction read below.
            bodyParts.RemoveAt(bodyParts.Count - 2);
            FruitSnakePart decorationPart = bodyParts[bodyParts.Count - 1];
            bodyParts.RemoveAt(bodyParts.Count - 1);

            // Calculate direction
            Vector2 dir = bodyParts[bodyParts.Count - 1].transform.localPosition - tailPart.transform.localPosition;
            // The direction points from the removed part toward the new last part, so AddNewPart
            // puts the tail back on the side where the removed part was.
            dir.Normalize();

            // Remove old part and add the new tail
            tailPart.gameObject.SetActive(false);
            AddNewPart(decorationPart, dir);
        }

        private void Trim() {
            // Each RemovePart call lowers the count by one. With initialParts 4 (a floor of 3
            // parts) and 5 parts present, two are removed and then CanTrim stops the loop.
            for (int i=0; i<3 && CanTrim(); ++i)
            {
                RemovePart();
            }
        }

        private void Grow() {
            GameObject partObject = bodySpawner.Spawn();
            // The new part is re-parented to the head's parent so that its localPosition uses the
            // same space as the head and the stamps.
            partObject.transform.parent = transform.parent;
            partObject.GetComponentInChildren<SnakeShadow>().CopyFrom(shadow);
            FruitSnakePart part = partObject.GetComponent<FruitSnakePart>();
            FruitSnakePart tailPart = bodyParts[bodyParts.Count - 1];
            bodyParts.RemoveAt(bodyParts.Count - 1);

            // Calculate direction
            Vector2 dir = bodyParts[bodyParts.Count - 1].transform.localPosition -
                          tailPart.transform.localPosition;
            dir.Normalize();

            // The new part goes behind the old last body part, then the tail goes behind the new
            // part, both along the direction from the old tail toward the part before it.
            AddNewPart(part, dir);
            AddNewPart(tailPart, dir);

            // This is the tail's position after it moved, not before. The path is extended to it:
            // the old last stamp gets the distance to it, and a new final stamp is appended there,
            // so GetStampFromHead can reach the longer body.
            Vector2 lastRemovedTailPos = tailPart.transform.localPosition;
            Stamp lastStamp = stampList.Last.Value;
            lastStamp.distanceToNext = (lastStamp.position - lastRemovedTailPos).magnitude;
            stampList.Last.Value = lastStamp;
            stampList.AddLast(new Stamp(lastRemovedTailPos, tailPart.transform.localEulerAngles.z, 0));

            // Speed only rises once GetStars() exceeds 1. Subtracting the default -0.5 takes 2.5
            // to 3.0, and the value never drops below snakeMinSpeedMultiplier.
            if (IslandsManager.Instance.currentGameObject.GetStars() > 1)
            {
                currentSpeedMultiplier = Mathf.Max(snakeMinSpeedMultiplier, currentSpeedMultiplier - (snakeSpeedMultiplierIncrease));
            }

        }

        private void AddNewPart(FruitSnakePart part, Vector2 direction) {
            FruitSnakePart head = bodyParts[bodyParts.Count - 1];
            // The previous last entry is named head. The new part's centre is put one part spacing
            // behind it along the given direction, turned to face that direction, and drawn one
            // sorting step beneath it.
            float distance = PART_MARGIN * 2 + head.Extent + part.Extent;
            Vector3 offset = direction * distance;
            part.transform.localPosition = head.transform.localPosition - offset;
            part.transform.up = direction;
            part.GetComponent<Renderer>().sortingOrder = head.GetComponent<Renderer>().sortingOrder - 1;
            bodyParts.Add(part);
        }

        private void OnCollisionEnter2D(Collision2D collision) {
            // Any collision with an object not tagged "Interactive" plays the hit sound and ends
            // the game as a loss.
            if (!collision.gameObject.CompareTag("Interactive")) {
                GetComponent<AudioSource>().Play();

                IslandsManager.Instance.currentGameObject.EndGame(false);
            }
        }

        private void PauseAnimator(bool pause) {
            Animator animator = GetComponent<Animator>();
            animator.enabled = !pause;
        }

        private void EndGame() {
            // Setting ended stops StartGame from starting the minigame again until RestartGame.
            ended = true;
            PauseGame();
        }

        private void PauseGame() {
            // Clearing touchId keeps a finger held while paused from steering after resuming.
            touchId = -1;
            paused = true;
            PauseAnimator(paused);
        }

        private void ResumeGame() {
            paused = false;
            PauseAnimator(paused);
        }

        private void RestartGame() {
            stampList.Clear();
            bodyParts.Clear();
            // The lists are emptied and spawned parts are released before Start rebuilds the body,
            // so it does not double up; Start also re-rolls the starting speed.
            bodySpawner.KillAll(null);
            transform.localPosition = new Vector3(0, 0, 0);
            transform.localEulerAngles = new Vector3(0, 0, 0);
            ended = false;
            Start();
            PauseGame();
        }

        public float GetSpeedMultiplier() {
            return currentSpeedMultiplier;
        }
    }
