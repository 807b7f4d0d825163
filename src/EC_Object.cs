using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using GamePackAsTools;
using GamePackForCasual;
/// <summary>
/// A drifting item. Its lane counter on mainGame goes up in SetNewPosition and down in
/// DeactivateAndSpawn. Those two methods keep each lane to 4 items and the total to 12.
/// </summary>
public class EC_Object : MonoBehaviour
{
    internal bool move;
    private int id;
    private int activate;
    public float mass;
    public float massFromWater;
    private int idY;
    private int idSpeed;
    internal int yPosId;//called in ec_boat by get component in case when object is moving to deactivate when the boat is in zero line
    private EC_GameManager mainGame;
    private float speedMove;
    private float posX;
    private float posY;
    private float startRight;
    private float startLeft;
    private float cameraPosY;
    private float cameraOrtoSize;
    private bool pause;
    private bool create;
    private bool exsist;
    private GameObject escimoHead;
    private Vector3 criticalPoint;
    private Vector3 criticalPointLeft;//to deactivate object when it is enter to water
    internal bool firstDeactivate;
    internal bool showText;
    internal float startPos;
    /// <summary>
    /// Runs on every enable after the first deactivation (see OnEnable). It must reset everything
    /// left from the previous trip: tweens, parent, scale, rotation and list membership.
    /// </summary>
    private void InitStart()
    {
        transform.DOKill();
        startPos = 0f;
        exsist = true;
        showText = true;
        transform.parent = GameObject.Find("game").transform;
        mainGame = GameObject.Find("game").GetComponent<EC_GameManager>();
        escimoHead = GameObject.Find("escimoHead");
        startRight = GameObject.Find("startRight").transform.position.x; //take point of start trajectory
        startLeft = GameObject.Find("startLeft").transform.position.x; //take point of end trajectory
        cameraPosY = Camera.main.transform.position.y;
        cameraOrtoSize = Camera.main.orthographicSize;
        create = false;
        transform.localScale = Vector2.one;

        posX = transform.position.x;
        posY = transform.position.y;

        transform.localEulerAngles = Vector3.zero;
        criticalPoint = GameObject.Find("waypoints").transform.Find("05").transform.position;
        criticalPointLeft = GameObject.Find("waypoints").transform.Find("08").transform.position;
        mainGame.objectsInWater.Add(gameObject); //object in water list at all time to count how many objects there are in scene
        mainGame.objectsInWaterAtMoment.Add(gameObject); //the same list as above but deactivate progect when it is out of water trajectory. It shows objects which are in water at this moment
        if (name.Contains("object4"))
        {
            mainGame.chest = true; //there is a chest in the water now
        }
        else if (name.Contains("object5"))
        {
            mainGame.countTimer++;
        }
        GetComponent<SpriteRenderer>().sortingOrder = mainGame.globalOrder;
        if (gameObject.transform.childCount > 0)
        {
            foreach (Transform child in transform) //set sorting order of every child, bigger ones are drawn above
            {
                if (child.name.Contains("bigger"))
                {
                    child.GetComponent<SpriteRenderer>().sortingOrder = mainGame.globalOrder + 1;
                }
                else
                {
                    child.GetComponent<SpriteRenderer>().sortingOrder = mainGame.globalOrder;
                }
            }
        }
        // Each object takes two sorting slots. Its body and plain children use globalOrder, and
        // "bigger" children use globalOrder + 1. Example: globalOrder 10 gives 10 and 11, and the
        // next object starts at 12, drawn above.
        mainGame.globalOrder += 2; //for switching order of shown objects
        // Must run before the tweens below, since it sets speedMove and the start position they
        // read.
        SetNewPosition();
        pause = false;
        move = true;
        id = Random.Range(0, 2);
        // The seventh character of the name is the type digit, so "object4" gives 4. A name
        // shorter than seven characters throws, and a non-digit gives -1. Types below 5 sway.
        if ((int)char.GetNumericValue(name[6]) < 5) //rotation for objects in pool. objects in pool doesn`t over flip.
        {
            if (id == 0)
            {
                transform.eulerAngles = new Vector3(0, 0, -10);
                // Integer Random.Range excludes the maximum, so each half swing takes 25 to 34
                // seconds.
                gameObject.transform.DORotate(new Vector3(0, 0, 40), Random.Range(25, 35)).SetLoops(-1, LoopType.Yoyo);
            }
            else
            {
                transform.eulerAngles = new Vector3(0, 0, 10);
                gameObject.transform.DORotate(new Vector3(0, 0, -40), Random.Range(25, 35)).SetLoops(-1, LoopType.Yoyo);
            }
            
        }
        // speedMove is a signed duration, not a speed. Its sign picks the direction, and its size
        // less speedCoe is the tween time in seconds. Example: 37 with speedCoe 5 drifts right for
        // 32 seconds.
        if (speedMove >= 0)   //every object has own speed when it is set in setspeedforitems()
        {
            // The target lies one sprite width past the far edge, so the edge check in Update
            // fires before the tween ends.
            transform.DOMoveX(startRight + (GetComponent<SpriteRenderer>().bounds.size.x), Mathf.Abs(speedMove) - mainGame.speedCoe);
        }
        else
        {
            transform.DOMoveX(startLeft - (GetComponent<SpriteRenderer>().bounds.size.x), Mathf.Abs(speedMove) - mainGame.speedCoe);
        }
        transform.DORestart(true);
        // Once eight items are placed, start is cleared and later spawns go to lanes instead of
        // characteristic points.
        if (GameObject.Find("game").GetComponent<EC_GameManager>().objectsInWater.Count == 8 && GameObject.Find("game").GetComponent<EC_GameManager>().start) //if objects are on map - set the false this parameter for start animation
        {
            GameObject.Find("game").GetComponent<EC_GameManager>().start = false;
        }
    }
    private void Update()
    {
        // Items move while the game runs, after time is up, or during an unpaused start animation.
        // Otherwise tweens and animation are paused once.
        if (IslandsManager.Instance.currentGameObject.isRunning || IslandsManager.Instance.currentGameObject.RemainingTime <= 0 || (mainGame.startAnimation && !mainGame.pause))//if pause and rope animation switch off trajectory
        {
            if (move)
            {
                if (!create)
                {
                    create = true;
                }
                // startPos equals startRight or startLeft exactly because it was copied from them,
                // so the float comparison holds. A value of 0 means the item sits on a
                // characteristic point and leaves through either edge.
                if ((startPos == startRight && transform.position.x <= startLeft) || (startPos == startLeft && transform.position.x >= startRight) || (startPos == 0f && (transform.position.x >= startRight || transform.position.x <= startLeft)))
                {
                    create = false;
                    DeactivateAndSpawn();//object shouldn`t be extra in the water
                }
                if (IslandsManager.Instance.currentGameObject.RemainingTime <= 0 && transform.parent.name.Contains("pivot")) //objects can touch time variable and language variable that is why we should check object`s parent to switch them off 
                {
                    transform.localEulerAngles = Vector3.zero;
                    transform.parent = GameObject.Find("game").transform;
                }
                if (IslandsManager.Instance.currentGameObject.isRunning && transform.parent != mainGame.gameObject)
                {
                    if (transform.position.y > escimoHead.transform.position.y) //if rope takes object return to parent his child variable
                    {
                        transform.parent = mainGame.gameObject.transform;
                    }
                }
            }
            else
            {
                if (transform.position.y == criticalPoint.y || transform.position.x <= criticalPointLeft.x)//if object is behind criticalpoint deactivate it
                    DeactivateAndSpawn();
            }
            if (pause)
            {
                if (!transform.parent.name.Contains("pivot"))
                    transform.DOPlay();
                if (GetComponent<Animation>() != null)
                    GetComponent<Animation>().Play();
                pause = false;
            }
        }
        else if (!pause)
        {
            transform.DOPause();
            pause = true;
            if (GetComponent<Animation>() != null)
                GetComponent<Animation>().Stop();
        }
    }
    /// <summary>
    /// Order matters. The lane counter drops before SpawnObj, so the freed slot counts. This object
    /// is still in objectsInWaterAtMoment during the check, so a type allowed only once cannot
    /// replace itself. SetActive(false) then sets firstDeactivate through OnDisable.
    /// </summary>
    internal void DeactivateAndSpawn()
    {
        transform.parent = mainGame.gameObject.transform;//return to parent his child variable
        move = false;
        if (idY == 0)
            mainGame.countZeroLayer--;//minus object from "count" variable
        else if (idY == 1)
            mainGame.countFirstLayer--;
        else if (idY == 2)
            mainGame.countSecondLayer--;
        // After time is up, no replacement spawns.
        if (IslandsManager.Instance.currentGameObject.RemainingTime > 0)
        {
            SpawnObj();
        }
        gameObject.SetActive(false);
        mainGame.objectsInWater.Remove(gameObject);
        mainGame.objectsInWaterAtMoment.Remove(gameObject);
        transform.DOKill();
    }
    /// <summary>
    /// Tries up to 10 shuffles. If none puts a spawnable item first, nothing spawns this time.
    /// sunkenObjects must not be empty, or indexing throws.
    /// </summary>
    internal void SpawnObj()//find the first observing objects and attracts his SetNewPosition method for spawning in new place
    {
        int count = 0;
        do
        {
            count++;
            mainGame.sunkenObjects.Shuffle();//if first object from the list can`t be spawn, shuffle list again to find new one
        } while (!CheckBeforeSpawn(mainGame.sunkenObjects[0].sourceObject.name) && count < 10);//  count < 10 ->to protect from endless loop
        if (CheckBeforeSpawn(mainGame.sunkenObjects[0].sourceObject.name))
        {
            GameObject.Find("game").GetComponent<EC_GameManager>().sunkenObjects[0].Spawn();
        }
    }
    private bool CheckBeforeSpawn(string objName)//checks data about amount of objects in each line and their order number in list
    {
        int number = (int)char.GetNumericValue(objName[6]);
        int count = 0;
        // Three lanes of 4 give the total of 12.
        if (mainGame.countZeroLayer + mainGame.countFirstLayer + mainGame.countSecondLayer >= 12)//if count of objects on all lines greater or equal 12 return false
        {
            return false;
        }
        else
        {
            // When called from DeactivateAndSpawn, the count includes the object being removed,
            // since it leaves the list only afterwards.
            foreach (GameObject belowWater in mainGame.objectsInWaterAtMoment)
            {
                if ((int)char.GetNumericValue(belowWater.name[6]) == number)
                {
                    count++;
                }
            }
            if (number < 4)//pool objects - 1-3
            {
                if (count > 0)
                {
                    return false;
                }
                return true;
            }
            else if (number > 5 && number != 8)//flatted objects - 6, 7, 9(barrel) this type of objects can be on one scene in one object
            {
                if (count > 1)
                {
                    return false;
                }
                return true;

            }
            else if (number == 8)//trunk
            {
                if (count > 1)
                {
                    return false;
                }
                // Trunks use only lanes 0 and 1 in SetNewPosition, so both being full rules them
                // out.
                if (mainGame.countZeroLayer >= 4 && mainGame.countFirstLayer >= 4)
                {
                    return false;
                }
                return true;

            }
            else if (number == 5)//wings - 10 clocks in the most
            {
                // countTimer rises once per type-5 spawn in InitStart. Above 9, no more are
                // allowed.
                if (mainGame.countTimer > 9)
                {
                    return false;
                }
                if (count > 0)//only one wing is allowed
                {
                    return false;
                }
                return true;
            }
            else//fishes - water creatures
            {
                if (count > 0)
                {
                    return false;
                }
                if (mainGame.countSecondLayer >= 4)//because fishes are very big
                {
                    return false;
                }
                return true;
            }
        }
    }
    /// <summary>
    /// Marks the object so the next OnEnable runs InitStart. The first enable does not initialise
    /// here.
    /// </summary>
    private void OnDisable()
    {
        firstDeactivate = true;
        create = false;
        if (activate >= 2)
        {
            activate = 0;
        }
    }
    private void OnEnable()
    {
        activate++;
        if (mainGame != null)
        {
            transform.parent = mainGame.gameObject.transform;
        }
        if (firstDeactivate)
        {
            InitStart();
        }
    }
    /// <summary>
    /// number 0 starts at the left with a positive duration, and 1 starts at the right with a
    /// negative one. idThreshold is the lane and adds 10 or 20 seconds. Example: lane 2 from the
    /// right gives -40..-36 minus 20, so -60..-56.
    /// </summary>
    private void SetSpeedForItems(int number, int idThreshold)//set speed for objects
    {
        if (number == 0)
        {
            // Type 6 is mirrored when moving right, types above 6 when moving left.
            if ((int)char.GetNumericValue(name[6]) == 6)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                transform.localScale = Vector3.one;
            }
            // Integer range, so 35 to 39.
            speedMove = Random.Range(35, 40);
            if (idThreshold == 1)
            {
                speedMove += 10;
            }
            else if (idThreshold == 2)
            {
                speedMove += 20;
            }
        }
        else
        {
            if ((int)char.GetNumericValue(name[6]) > 6)
            {
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else if ((int)char.GetNumericValue(name[6]) == 6)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
            else
            {
                transform.localScale = Vector3.one;
            }
            speedMove = Random.Range(-40, -35);
            if (idThreshold == 1)
            {
                speedMove -= 10;
            }
            else if (idThreshold == 2)
            {
                speedMove -= 20;
            }
        }
    }
    /// <summary>
    /// Outside the start, picks a side, then a lane by type and free room. It then raises that
    /// lane's counter and sets position and speed. During the start, it puts the item on its
    /// characteristic point instead.
    /// </summary>
    private void SetNewPosition()
    {
        if (!mainGame.start)//if it isn`t start set objects on lines, otherwise in characteristic points
        {
            idY = -1;//no lane counted yet
            // Sides alternate across all items: 0, then 1, then 0. Any other value, such as an
            // unset one, picks at random.
            if (mainGame.lastPosIdX == 0)//to set objects on both sides and depends on different amount of objects on different lines use mainGame.last...
            {
                id = 1;
            }
            else if (mainGame.lastPosIdX == 1)
            {
                id = 0;
            }
            else
            {
                id = Random.Range(0, 2);
            }
            mainGame.lastPosIdX = id;
            idSpeed = 0;
            if (id == 0)
            {
                posX = startLeft;
                idSpeed = 0;
            }
            else
            {
                posX = startRight;
                idSpeed = 1;
            }
            #region Idx
            // Types 1–3, 5 and 7 may use any lane. The search starts after the last lane used and
            // takes the first with fewer than 4 items. If none has room, the item is removed and a
            // replacement is tried.
            if ((int)char.GetNumericValue(name[6]) < 4 || (int)char.GetNumericValue(name[6]) == 7 || (int)char.GetNumericValue(name[6]) == 5)//if it is pool object, flatted or wing set them on any line but if previous object was on each line than object which is not on one of above will switch off
            {
                if (mainGame.lastPosIdY == 0)
                {
                    if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else if (mainGame.countSecondLayer < 4)
                    {
                        id = 2;
                    }
                    else if (mainGame.countZeroLayer < 4)
                    {
                        id = 0;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 1)
                {
                    if (mainGame.countSecondLayer < 4)
                    {
                        id = 2;
                    }
                    else if (mainGame.countZeroLayer < 4)
                    {
                        id = 0;
                    }
                    else if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 2)
                {
                    if (mainGame.countZeroLayer >= 4)
                    {
                        if (mainGame.countFirstLayer < 4)
                        {
                            id = 1;
                        }
                        else
                        {
                            DeactivateAndSpawn();
                            return;
                        }
                    }
                    else
                    {
                        id = 0;
                    }
                }
                else
                {
                    id = Random.Range(0, 3);
                }
            }
            else if ((int)char.GetNumericValue(name[6]) == 8)//trunk
            {
                if (mainGame.lastPosIdY == 0)
                {
                    if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else if (mainGame.countZeroLayer < 4)
                    {
                        id = 0;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 1)
                {
                    if (mainGame.countZeroLayer < 4)
                    {
                        id = 0;
                    }
                    else if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 2)
                {
                    if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else if (mainGame.countZeroLayer < 4)
                    {
                        id = 0;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
            }
            else if ((int)char.GetNumericValue(name[6]) > 4)//long objects
            {
                if (mainGame.lastPosIdY == 0)
                {
                    if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else if (mainGame.countSecondLayer < 4)
                    {
                        id = 2;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 1)
                {
                    if (mainGame.countSecondLayer < 4)
                    {
                        id = 2;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
                else if (mainGame.lastPosIdY == 2)
                {
                    if (mainGame.countFirstLayer < 4)
                    {
                        id = 1;
                    }
                    else
                    {
                        DeactivateAndSpawn();
                        return;
                    }
                }
            }
            else//fishes
            {
                if (mainGame.countSecondLayer < 4)
                {
                    id = 2;
                }
                else
                {
                    DeactivateAndSpawn();
                    return;
                }
            }
            mainGame.lastPosIdY = id;
            #endregion
            #region Posy
            //posY and check amount of objects on different lines for spawning objects again if count on one of lines is 4, and set posy for objects
            if (id == 0)
            {
                posY = Random.Range(cameraPosY, cameraPosY + cameraOrtoSize / 5);
                mainGame.countZeroLayer++;
                // If this lane's last item came from the same side, the side flips, since |0 - 1|
                // = 1 and |1 - 1| = 0. ChooseSide also resets idSpeed so the direction matches.
                if (mainGame.idX0 > -1 && mainGame.lastPosIdX == mainGame.idX0)//idx stands for line`s last object trajectory. we don`t allow to spawn two and more behind one line
                {
                    mainGame.lastPosIdX = Mathf.Abs(mainGame.lastPosIdX - 1);
                    posX = ChooseSide(mainGame.lastPosIdX);
                }
                SetIdXSide(0);
            }
            else if (id == 1)
            {
                posY = Random.Range(cameraPosY - cameraOrtoSize / 2.5f, cameraPosY - cameraOrtoSize / 5);
                mainGame.countFirstLayer++;
                if (mainGame.idX1 > -1 && mainGame.lastPosIdX == mainGame.idX1)
                {
                    mainGame.lastPosIdX = Mathf.Abs(mainGame.lastPosIdX - 1);
                    posX = ChooseSide(mainGame.lastPosIdX);
                }
                SetIdXSide(1);
            }
            else
            {
                posY = Random.Range(cameraPosY - cameraOrtoSize / 1.1f, cameraPosY - cameraOrtoSize / 1.5f);
                mainGame.countSecondLayer++;
                if (mainGame.idX2 > -1 && mainGame.lastPosIdX == mainGame.idX2)
                {
                    mainGame.lastPosIdX = Mathf.Abs(mainGame.lastPosIdX - 1);
                    posX = ChooseSide(mainGame.lastPosIdX);
                }
                SetIdXSide(2);
            }
            yPosId = id;
            idY = id;
            #endregion
            // Passing the lane index makes lower lanes take longer to cross.
            SetSpeedForItems(idSpeed, id);
            // Kept so Update knows which edge the item entered from.
            startPos = posX;
            transform.position = new Vector2(posX, posY);
        }
        else
        {
            // The type digit indexes characteristicPoints at digit - 1, so types must be 1 to 8
            // and the array at least 8 long. The switch fixes each type's lane and raises that
            // lane's counter.
            if (mainGame.objectsInWater.Count < 9)
            {
                transform.position = mainGame.characteristicPoints[(int)char.GetNumericValue(name[6]) - 1];

                switch ((int)char.GetNumericValue(name[6]))
                {
                    case 1:
                        idY = 0;
                        id = 1;
                        mainGame.countZeroLayer += 1;
                        break;
                    case 2:
                        idY = 2;
                        id = 0;
                        mainGame.countSecondLayer += 1;
                        break;
                    case 3:
                        idY = 1;
                        id = 1;
                        mainGame.countFirstLayer += 1;
                        break;
                    case 4:
                        idY = 2;
                        id = 1;
                        mainGame.countSecondLayer += 1;
                        break;
                    case 5:
                        idY = 1;
                        id = 1;
                        mainGame.countFirstLayer += 1;
                        break;
                    case 6:
                        idY = 0;
                        id = 1;
                        mainGame.countZeroLayer += 1;
                        break;
                    case 7:
                        idY = 1;
                        id = 0;
                        mainGame.countFirstLayer += 1;
                        break;
                    case 8:
                        idY = 1;
                        id = 0;
                        mainGame.countFirstLayer += 1;
                        break;
                }

            }
            // Direction is random here, and idY picks the speed bonus.
            id = Random.Range(0, 2);
            SetSpeedForItems(id, idY);
        }
    }
    private void SetIdXSide(int number)
    {
        if (number == 0)
        {
            mainGame.idX0 = mainGame.lastPosIdX;
        }
        else if (number == 1)
        {
            mainGame.idX1 = mainGame.lastPosIdX;
        }
        else
        {
            mainGame.idX2 = mainGame.lastPosIdX;
        }
    }
    private float ChooseSide(int number)
    {
        if (number == 0)
        {
            idSpeed = 0;
            return startLeft;
        }
        else
        {
            idSpeed = 1;
            return startRight;
        }
    }
    /// <summary>
    /// Moves along the given points on a Catmull-Rom curve over time seconds.
    /// </summary>
    internal void MoveThrowPath(Vector3[] waypoints, float time) //method is called in ec_rope when scale rope method return 
    {
        transform.DOPath(waypoints, time, PathType.CatmullRom, PathMode.Full3D);
    }
}
