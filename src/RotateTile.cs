/*
 * Turns a tile half a turn about its vertical axis after a tap, 45 degrees per frame, then plays a
 * sound. Update records the pointer's world position, flags a rotation on release, and drives
 * Rotate each frame until the turn ends.
 */
using UnityEngine;

public class RotateTile : MonoBehaviour {

    public MainController mc;
    public DragCharacter dc;
    public GameObject audioHolder;
    AudioSource[] audioSource;
    public int rotation;
    Vector3 screenPosition;
    Vector3 savePosition;
    Vector3 mousePosition;
    bool toRotate;

    void Start () {
        // Objects named MainController, GamePad and AudioHolder must exist, or later lookups fail.
        mc = GameObject.Find("MainController").GetComponent<MainController>();
        dc = GameObject.Find("GamePad").GetComponent<DragCharacter>();
        audioHolder = GameObject.Find("AudioHolder");
        audioSource = audioHolder.GetComponents<AudioSource>();
        
        toRotate = false;
    }
	
	// Update is called once per frame
	void Update () {
        // Samples the pointer at press time when idle, and on every frame while a turn is running.
        if ((Input.GetButtonDown("Fire1") && rotation == 0) || rotation > 0) {
            screenPosition = Camera.main.WorldToScreenPoint(transform.position);
            savePosition =  Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPosition.z));
        }


        // A release counts as a tap only if the GamePad offset x exactly equals the saved x.
        if (Input.GetButtonUp("Fire1") && dc.offset.x - savePosition.x == 0)
        {
            toRotate = true;

        }

        if (toRotate || rotation > 0)
            Rotate();

    }


    void Rotate()
    {
        // From 0, four frames reach 180 (45, 90, 135, 180); the fifth frame resets.
        if (rotation < 180) {
            rotation += 45;
            transform.Rotate(new Vector3(0, 45, 0));

            // Rounds the position to three decimals after each step.
            transform.position = new Vector3((float)System.Math.Round(transform.position.x, 3), (float)System.Math.Round(transform.position.y, 3), (float)System.Math.Round(transform.position.z, 3));
        }
        else 
        {
            toRotate = false;
            rotation = 0;
            // Needs at least two AudioSource components on AudioHolder.
            audioSource[1].Play();
        }
    }
}
