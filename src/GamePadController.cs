/*
 * On each Fire1 press, records the mouse's world point and the offset from playerGo to the mouse
 * at the player's screen depth, and prints both. The drag handler recomputes the mouse point and
 * compares it with the press point.
 */
using UnityEngine;

public class GamePadController : MonoBehaviour
{

    public GameObject playerGo;
    private Vector3 dragDistance;
    private Vector3 screenPosition;
    private Vector3 offset;
    private Vector3 savePosition;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            // Input.mousePosition has z 0, so this converts at zero depth from the camera, not at
            // the player's depth.
            dragDistance = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            screenPosition = Camera.main.WorldToScreenPoint(playerGo.transform.position);
            offset = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z)) - playerGo.transform.position;
            savePosition = dragDistance;
            print("offset: " + offset);
            print("saveposition: " + savePosition);
        }
        if (Input.GetButtonUp("Fire1"))
        {

        }
    }

    private void OnMouseDrag()
    {
        dragDistance = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        if (dragDistance != savePosition)
        {

        }
    }
}
