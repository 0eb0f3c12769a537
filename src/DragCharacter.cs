/*
 * Moves playerGo sideways one 0.9-unit cell at a time as the mouse is dragged over this object, or
 * sets toDrop on a downward drag. Update records the mouse's world point on each Fire1 press, and
 * OnMouseDrag measures the drag from that point. A step is refused when it would cross the side
 * bounds, or when mc.occupiedSlot holds any of four points beside the target cell.
 */
using UnityEngine;

public class DragCharacter : MonoBehaviour
{
    public GameObject playerGo;
    public MainController mc;
    public PlayerController pc;
    public GameObject audioHolder;
    private AudioSource[] audioSource;

    /// <summary>
    /// World point under the mouse, at this object's screen depth, that the drag is measured from.
    /// It is reset on each Fire1 press and after each step.
    /// </summary>
    public Vector3 savePosition;
    public Vector3 dragDistance;
    private Vector3 screenPosition;
    public Vector3 offset;
    private Vector3 adjacentPosition;

    private float offsetX;

    private bool hasAdjacent;

    public bool toDrop;
    /// <summary>
    /// Set by the first drop of a press and cleared when Fire1 is released, so one drag raises
    /// toDrop at most once per press.
    /// </summary>
    private bool dropFlag;


    // Start is called before the first frame update
    void Start()
    {
        mc = GameObject.Find("MainController").GetComponent<MainController>();
        audioSource = audioHolder.GetComponents<AudioSource>();
        savePosition = transform.position;
        dropFlag = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            screenPosition = Camera.main.WorldToScreenPoint(transform.position);
            savePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z));
        }
        if (Input.GetButtonUp("Fire1"))
        {
            dropFlag = false;
        }
    }

    private void OnMouseDrag()
    {
        screenPosition = Camera.main.WorldToScreenPoint(transform.position);
        dragDistance = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z)) - savePosition;

        offset = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z));
        // Both sides are scaled by 0.9, so a drop needs the mouse at least 1 world unit below
        // savePosition: a dragDistance.y of -1.2 gives -1.08 and passes.
        if (dragDistance.y * 0.9f <= (-0.9f) && dragDistance.y != 0 && !dropFlag)
        {
            toDrop = true;
            dropFlag = true;
        }
        else
        {
            DragHorizontalAndVertical();
        }
    }

    private void DragHorizontalAndVertical()
    {
        // This uses the same 1-unit threshold, to the right. A refused step leaves savePosition
        // unchanged, so the drag keeps counting from the press point.
        if ((dragDistance.x * 0.9f) >= 0.9f && dragDistance.x != 0)
        {
            //DragRight
            if (pc.isVertical) //0 or 180
            {
                offsetX = 2.25f;
            }
            else //90 or 270
            {
                offsetX = 1.35f;
            }

            // The right bound depends on pc.isVertical. With 2.25, x 1.35 can step to 2.25, but x
            // 2.25 would reach 3.15 and is refused.
            if ((playerGo.transform.position + Vector3.right * 0.9f).x > offsetX)
            {
                return;
            }
            else
            {
                hasAdjacent = false;
                // Probes four points 0.225 apart, at y offsets 0, -0.225, -0.45 and -0.675. When
                // the tile is not vertical, the probe sits 1.8 to the right instead of 0.9.
                for (int i = 0; i <= 3; i++)
                {
                    if (pc.isVertical) //0 or 180
                    {
                        adjacentPosition = playerGo.transform.position + new Vector3(0.9f, -0.225f * i, 0);
                    }
                    else //90 or 270
                    {
                        adjacentPosition = playerGo.transform.position + new Vector3(1.8f, -0.225f * i, 0);
                    }
                    // Rounded to three decimals because IndexOf compares exactly, and stored slots
                    // come from a pivot that is kept on three decimals.
                    adjacentPosition = new Vector3
                (
                (float)System.Math.Round(adjacentPosition.x, 3),
                (float)System.Math.Round(adjacentPosition.y, 3),
                (float)System.Math.Round(adjacentPosition.z, 3)
                );
                    if (mc.occupiedSlot.IndexOf(adjacentPosition) != -1)
                    {
                        hasAdjacent = true;
                        break;
                    }
                }

                if (!hasAdjacent)
                {
                    playerGo.transform.position += Vector3.right * 0.9f;
                    // Re-anchors at the current mouse point, so the next step needs another full
                    // unit of drag.
                    savePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z));
                    audioSource[0].Play();
                }
            }
        }
        else if (((dragDistance.x * 0.9f) <= (-0.9f)) && dragDistance.x != 0)
        {
            // The left bound is -2.25 in either orientation, and the probe always sits 0.9 to the
            // left.
            if ((playerGo.transform.position + Vector3.left * 0.9f).x < (-2.25f))
            {
                return;
            }
            else
            {
                hasAdjacent = false;
                for (int i = 0; i <= 3; i++)
                {
                    adjacentPosition = playerGo.transform.position + new Vector3(-0.9f, -0.225f * i, 0);
                    adjacentPosition = new Vector3
            (
            (float)System.Math.Round(adjacentPosition.x, 3),
            (float)System.Math.Round(adjacentPosition.y, 3),
            (float)System.Math.Round(adjacentPosition.z, 3)
            );
                    if (mc.occupiedSlot.IndexOf(adjacentPosition) != -1)
                    {
                        hasAdjacent = true;
                        break;
                    }
                }

                if (!hasAdjacent)
                {
                    playerGo.transform.position += Vector3.left * 0.9f;
                    savePosition = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z));
                    audioSource[0].Play();
                }
            }
        }
        else
        {
            return;
        }
    }
}
