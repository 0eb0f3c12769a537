/*
 * Drives a falling pair of tiles. This object is a pivot that drops 0.225 every 0.2 seconds,
 * carrying charOne at its position and charTwo 0.9 to the right. Start creates a waiting pair at
 * spawnGo, and the first Fire1 press promotes it. After that, each frame moves the pivot, spawns
 * the next waiting pair, and stops each tile on its own. When both tiles have stopped, the waiting
 * pair is promoted. spawnGo in the waiting fields means no pair is waiting.
 */
using UnityEngine;

public class PlayerControl : MonoBehaviour
{
    public GameObject[] charGo;
    public MainController mc;

    public GameObject spawnGo;
    public GameObject charOneWaiting;
    public GameObject charTwoWaiting;

    public GameObject charOne;
    public GameObject charTwo;

    public GameObject gameOverGo;

    private RotateTile charOneRt;
    private RotateTile charTwoRt;

    /// <summary>
    /// Scratch position reused for each tile that SpawnCharacter creates.
    /// </summary>
    private Vector3 initialPosition;
    /// <summary>
    /// The cell one step below the tile being checked, rounded so it can match entries in
    /// occupiedSlot.
    /// </summary>
    private Vector3 bottomPosition;

    private float timer;
    private float yAngle;

    private bool isCharOneStop;
    private bool isCharTwoStop;

    private bool isStart;
    /// <summary>
    /// Once true, Update only shows gameOverGo, so no tile moves or spawns again.
    /// </summary>
    private bool isGameOver;

    // Start is called before the first frame update
    void Start()
    {
        mc = GameObject.Find("MainController").GetComponent<MainController>();

        timer = 0f;
        isStart = false;

        SpawnCharacter();

        isGameOver = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isGameOver)
        {

            // isStart guards this block, so the first promotion happens once. Later promotions
            // happen when both tiles stop.
            if (Input.GetButtonDown("Fire1") && !isStart) //First time spawn
            {
                isStart = true;
                charOne = charOneWaiting;
                charTwo = charTwoWaiting;

                charOneWaiting = spawnGo;
                charTwoWaiting = spawnGo;

                charOneRt = charOne.GetComponent<RotateTile>();
                charTwoRt = charTwo.GetComponent<RotateTile>();

                charOneRt.enabled = true;
                charTwoRt.enabled = true;
            }

            if (isStart)
            {
                GoDown();
                // Runs after GoDown, so the spawn test sees the pivot's new height.
                CheckIfSpawn();

                if (!isCharOneStop)
                {
                    CheckCharOne();
                }
                if (!isCharTwoStop)
                {
                    CheckCharTwo();
                }

                // Stays false while either tile is still falling. The stopped tile keeps its slot
                // while the other goes on dropping.
                if (isCharOneStop && isCharTwoStop)
                {
                    charOne = charOneWaiting;
                    charTwo = charTwoWaiting;

                    charOneWaiting = spawnGo;
                    charTwoWaiting = spawnGo;

                    charOneRt = charOne.GetComponent<RotateTile>();
                    charTwoRt = charTwo.GetComponent<RotateTile>();

                    charOneRt.enabled = true;
                    charTwoRt.enabled = true;

                    // The promoted pair falls from the spawn point, both tiles moving again.
                    isCharOneStop = false;
                    isCharTwoStop = false;
                    transform.position = spawnGo.transform.position;
                }
            }

        }
        else //When game is over
        {
            gameOverGo.SetActive(true);
        }
    }

    private void GoDown()
    {
        timer += Time.deltaTime;
        // The timer is zeroed rather than reduced by 0.2, so the fall rate also depends on frame
        // time: a 0.25-second frame drops one step and drops the extra 0.05.
        if (timer >= 0.2f)
        {
            transform.position += new Vector3(0, -0.225f, 0);
            // Rounding keeps y on three decimals, so repeated -0.225 steps give exact values such
            // as 0.45, 0.225 and 0, which the slot lookups compare against.
            transform.position = new Vector3
            (
            (float)System.Math.Round(transform.position.x, 3), 
            (float)System.Math.Round(transform.position.y, 3), 
            (float)System.Math.Round(transform.position.z, 3)
            );
            // Only a tile that has not stopped is snapped to the pivot; a landed one keeps its slot.
            if (!isCharOneStop)
            {
                charOne.transform.position = transform.position;
            }
            if (!isCharTwoStop)
            {
                charTwo.transform.position = new Vector3(transform.position.x + 0.9f, transform.position.y, transform.position.z);
            }
            timer = 0;
        }
    }

    private void CheckIfSpawn()
    {
        // The next pair spawns once the pivot is at or below y 3.3, with nothing waiting and both
        // tiles falling. Spawning fills the waiting fields, so this fires once per pair.
        if (
            transform.position.y <= (3.3f) && charOneWaiting == spawnGo &&
            charTwoWaiting == spawnGo && !isCharOneStop && !isCharTwoStop //For next spawn
        )
        {
            SpawnCharacter();
        }
    }

    private void CheckCharOne()
    {
        // A tile at y -3 or lower is on the floor and takes its final slot there.
        if (charOne.transform.position.y <= (-3))
        {
            // The recorded position is what later tiles and DragCharacter probes match against.
            mc.occupiedSlot.Add(charOne.transform.position);

            charOneRt.enabled = false;
            if (charOneRt.rotation != 0)
            {
                // Turns the tile about y by 180 minus the rotation that RotateTile holds, so a
                // value of 90 adds another 90 degrees.
                charOne.transform.Rotate(new Vector3(0, 180 - charOneRt.rotation, 0));
            }

            isCharOneStop = true;

            // A tile that comes to rest at y 3.525 or higher ends the game.
            if (charOne.transform.position.y >= 3.525f)
            {
                isGameOver = true;
            }
        }
        else
        {
            // Checks the cell 0.9 below, four pivot steps down. A tile stops as soon as that cell
            // is occupied.
            bottomPosition = charOne.transform.position + new Vector3(0, -0.9f, 0);
            bottomPosition = new Vector3
            (
            (float)System.Math.Round(bottomPosition.x, 3), 
            (float)System.Math.Round(bottomPosition.y, 3), 
            (float)System.Math.Round(bottomPosition.z, 3)
            );
            if (mc.occupiedSlot.IndexOf(bottomPosition) != -1)
            {
                mc.occupiedSlot.Add(charOne.transform.position);

                charOneRt.enabled = false;
                if (charOneRt.rotation != 0)
                {
                    charOne.transform.Rotate(new Vector3(0, 180 - charOneRt.rotation, 0));
                }

                isCharOneStop = true;

                if (charOne.transform.position.y >= 3.525f)
                {
                    isGameOver = true;
                }
            }
        }
    }

    private void CheckCharTwo()
    {
        // Same floor, landing and game-over rules as charOne, applied to the tile 0.9 to the
        // right.
        if (charTwo.transform.position.y <= (-3))
        {
            mc.occupiedSlot.Add(charTwo.transform.position);

            charTwoRt.enabled = false;
            if (charTwoRt.rotation != 0)
            {
                charTwo.transform.Rotate(new Vector3(0, 180 - charTwoRt.rotation, 0));
            }

            isCharTwoStop = true;

            if (charTwo.transform.position.y >= 3.525f)
            {
                isGameOver = true;
            }
        }
        else
        {
            // charTwo's own column is probed, so the two tiles can stop at different heights.
            bottomPosition = charTwo.transform.position + new Vector3(0, -0.9f, 0);
            bottomPosition = new Vector3
            (
            (float)System.Math.Round(bottomPosition.x, 3), 
            (float)System.Math.Round(bottomPosition.y, 3), 
            (float)System.Math.Round(bottomPosition.z, 3)
            );
            if (mc.occupiedSlot.IndexOf(bottomPosition) != -1)
            {
                mc.occupiedSlot.Add(charTwo.transform.position);

                charTwoRt.enabled = false;
                if (charTwoRt.rotation != 0)
                {
                    charTwo.transform.Rotate(new Vector3(0, 180 - charTwoRt.rotation, 0));
                }

                isCharTwoStop = true;

                if (charTwo.transform.position.y >= 3.525f)
                {
                    isGameOver = true;
                }
            }
        }
    }

    private void SpawnCharacter()
    {
        // Clearing both flags here lets CheckIfSpawn's test fail right after spawning, since the
        // waiting fields no longer hold spawnGo.
        isCharOneStop = false;
        isCharTwoStop = false;

        // The pivot starts at the spawn point; a spawn while the pair falls leaves it falling.
        if (!isStart)
        {
            transform.position = spawnGo.transform.position;
        }

        // Random.Range with integer bounds excludes the maximum, so this is a coin flip between
        // facing 0 and 180 degrees.
        if (Random.Range(0, 2) == 0)
        {
            yAngle = 0;
        }
        else
        {
            yAngle = 180;
        }
        initialPosition = spawnGo.transform.position;
        // Any prefab in charGo can be chosen, because the upper index bound charGo.Length is
        // exclusive.
        charOneWaiting = Instantiate(
                        charGo[Random.Range(0, charGo.Length)],
                        initialPosition,
                        Quaternion.Euler(new Vector3(0, yAngle, 0))
                    );

        if (Random.Range(0, 2) == 0)
        {
            yAngle = 0;
        }
        else
        {
            yAngle = 180;
        }
        // The second waiting tile sits one cell right of spawnGo and is rounded to the grid's
        // three-decimal positions.
        initialPosition = spawnGo.transform.position + new Vector3(0.9f, 0, 0);
        initialPosition = new Vector3
        (
        (float)System.Math.Round(initialPosition.x, 3), 
        (float)System.Math.Round(initialPosition.y, 3), 
        (float)System.Math.Round(initialPosition.z, 3)
        );
        charTwoWaiting = Instantiate(
                        charGo[Random.Range(0, charGo.Length)],
                        initialPosition,
                        Quaternion.Euler(new Vector3(0, yAngle, 0))
                    );
    }
}
