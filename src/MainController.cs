/*
 * Holds the landed-tile list that other scripts share, and shows one of two canvases. Height
 * greater than width selects the portrait canvas, and a square screen counts as landscape. The
 * check runs every frame, so turning the screen swaps the canvases. Cancel reloads "MainScene".
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine;

public class MainController : MonoBehaviour
{

    public GameObject canvasPortraitGo;
    public GameObject canvasLandscapeGo;

    /// <summary>
    /// Positions of landed tiles. PlayerControl appends to it, and both PlayerControl and
    /// DragCharacter look positions up in it with exact equality.
    /// </summary>
    public List<Vector3> occupiedSlot = new List<Vector3>();
    public List<Vector3> occupiedSlotDetails = new List<Vector3>();

    public List<Vector3> forDeletion = new List<Vector3>();
    public List<Vector3> forDeletionTwo = new List<Vector3>();

    // Start is called before the first frame update
    void Start()
    {
        if (Screen.height > Screen.width) //portrait mode
        {
            canvasPortraitGo.SetActive(true);
            canvasLandscapeGo.SetActive(false);
        }
        else // landscape
        {
            canvasPortraitGo.SetActive(false);
            canvasLandscapeGo.SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Screen.height > Screen.width) //portrait mode
        {
            canvasPortraitGo.SetActive(true);
            canvasLandscapeGo.SetActive(false);
        }
        else // landscape
        {
            canvasPortraitGo.SetActive(false);
            canvasLandscapeGo.SetActive(true);
        }


        if (Input.GetButtonDown("Cancel"))
        {
            SceneManager.LoadScene("MainScene");
        }
    }

}
