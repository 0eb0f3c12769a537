/*
 * Runs a falling-pair tile puzzle. The pair is a horizontal or vertical pair of tiles anchored to
 * this object's transform. SpawnCharacter queues the next pair. Update promotes the queued pair on
 * the first click and after every landing. MoveDown steps the anchor, and the Check methods lock a
 * tile once it reaches the floor or rests on a landed tile. Each locked tile goes into
 * MainController's parallel lists occupiedSlot and occupiedSlotDetails. ValidateCombination then
 * marks matches, DeleteCombination blinks and removes them after half a second, and
 * AdjustCharsPosition lets the tiles left above fall into gaps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using UnityEngine.UI;

/// <summary>
/// Positions are rounded to three decimals after every sum so that slot lookups with List.IndexOf,
/// which compares Vector3 values exactly, find tiles whose coordinates were built by different
/// chains of additions.
/// </summary>
public class PlayerController : MonoBehaviour {

	/// <summary>
	/// Tile prefabs. The last entry is the special tile: the random draws use Range(0, Length-1),
	/// whose upper bound is exclusive, so they never return it, and it only appears through the
	/// special counter in SpawnCharacter.
	/// </summary>
	public GameObject[] charGo;
	/// <summary>
	/// Spawn marker. It is also stored in charOneWaiting and charTwoWaiting as the marker meaning
	/// no pair is queued, which CheckIfSpawn tests before spawning.
	/// </summary>
	public GameObject spawnGo;
	public GameObject charOneWaiting;
	public GameObject charTwoWaiting;
	public GameObject charOne;
	public GameObject charTwo;
	/// <summary>
	/// Holds the shared lists: occupiedSlot keeps landed positions, occupiedSlotDetails keeps
	/// (prefab index, rounded y angle, numeric name) at the same index, and forDeletion and
	/// forDeletionTwo are match buffers.
	/// </summary>
	public MainController mc; 
	/// <summary>
	/// Its toDrop flag requests a hard drop of the whole pair; every landing and drop here resets
	/// it to false.
	/// </summary>
	public DragCharacter dc;
	public GameObject audioHolder;
	/// <summary>
	/// Filled from audioHolder in Start. Element 2 plays when a tile lands and element 3 when
	/// matches are removed, so the holder needs at least four AudioSources.
	/// </summary>
	private AudioSource[] audioSource;
	public GameObject yellowShineGo;
	public Text scoreTx;
	public Text hiScoreTx;
	public Text scoreLandscapeTx;
	public GameObject gameOverGo;
	public Text gameOverScoreTx;
	public GameObject instructionsGo;
	public GameObject specialOneGo;
	[HideInInspector]
	public int bestScore;
	[HideInInspector]
	public bool isGamePlay;
	public GameObject rescueButtonGo;
	public GameObject rescueTextGo;

	private RotateTile charOneRt;
	private RotateTile charTwoRt;
	private PlayerController pc;
	private GameObject go;
	private Transform tf;
	public GameObject childGo;
	public Animation animationx;

	private Vector3 initialPosition;
	/// <summary>
	/// Cell directly below a falling tile (0.9 lower, rounded); a tile locks when this cell is in
	/// occupiedSlot.
	/// </summary>
	private Vector3 bottomPosition; // for checking of char
	private Vector3 middlePosition;
	private Vector3 spawnVector3;
	private Vector3 adjacentVector3;
	private Vector3 adjacentPlusVector3;
	private Vector3 upperCharVector3;

	private Vector3 saveSlotDetails;

	/// <summary>
	/// Time accumulated since the last 0.225 step in MoveDown.
	/// </summary>
	private float timer;
	/// <summary>
	/// Seconds between anchor steps of 0.225; four steps move a pair one 0.9 cell.
	/// </summary>
	public float speed;
	private float yAngle;

	private bool isCharOneStop;
	private bool isCharTwoStop;
	private bool isStart;
	private bool isVerticalWaiting;
	/// <summary>
	/// True when charTwo sits 0.9 above charOne, false when it sits 0.9 to its right. Vertical
	/// pairs land together through charOne's checks, so CheckCharTwo is skipped for them.
	/// </summary>
	public bool isVertical;

	/// <summary>
	/// Prefab indices of the queued pair; -1 while no pair is queued.
	/// </summary>
	private int charOneIndexWaiting;
	private int charTwoIndexWaiting;

	private int charOneIndex;
	private int charTwoIndex;
	private int indexOfChar;
	private int indexOfUpperChar;

	/// <summary>
	/// Running counter whose text becomes each tile's name, stepping 0.1 per tile. float.Parse of
	/// that name is stored as the z of the details entry, and GameObject.Find on z.ToString()
	/// locates the tile again.
	/// </summary>
	private float nameCounter;
	private int score;
	/// <summary>
	/// Non-zero while a match is blinking before removal. Update pauses MoveDown and
	/// ValidateCombination until DeleteCombination resets it to 0.
	/// </summary>
	public float fallTimer;
	private bool isReadyToFall;
	private bool isAdjusting;
	private bool isGameOver;

	/// <summary>
	/// Raised by 2 per spawn. When it reaches 20 + 10 × specialCounterTwo, the next charOne is the
	/// special tile. Example: the first comes on the 10th spawn (counter 20), the next 15 spawns
	/// later (30), then 20 later (40).
	/// </summary>
	public int specialCounter;
	public int specialCounterTwo;
	/// <summary>
	/// Wires references and queues the first pair before play starts, which is why that pair is
	/// always horizontal. It also restores the score from a rescued game.
	/// </summary>
	void Start () {

		mc = GameObject.Find ("MainController").GetComponent<MainController> ();
		pc = GetComponent<PlayerController> ();

		audioSource = audioHolder.GetComponents<AudioSource> ();
		isStart = false;
		middlePosition = spawnGo.transform.position;
		isVertical = false;
		score = 0;
		fallTimer = 0f;
		isAdjusting = false;

		specialCounter = 0;
		specialCounterTwo = 0;

		// Called while isStart is still false, so SpawnCharacter uses the fixed spawn position and
		// a horizontal layout.
		SpawnCharacter ();

		isGameOver = false;
		this.bestScore = PlayerPrefs.GetInt ("BestScore", 0);
		hiScoreTx.text = this.bestScore.ToString ();

		print (this.bestScore);
		print (PlayerPrefs.GetInt ("isRescued", 0));
		print (PlayerPrefs.GetInt ("LastScore", 0));
		this.isGamePlay = true;
		// A rescue flag of 1 resumes from the stored LastScore and hides the rescue controls. The
		// flag is cleared here, so the resume happens only once per rescue.
		if (PlayerPrefs.GetInt ("isRescued", 0) == 1) {
			score = PlayerPrefs.GetInt ("LastScore", 0);
			PlayerPrefs.SetInt ("isRescued", 0);

			rescueButtonGo.SetActive (false);
			rescueTextGo.SetActive (false);
		} else {
			score = 0;
		}
		scoreTx.text = score.ToString ();
		scoreLandscapeTx.text = score.ToString ();
	}

	/// <summary>
	/// Per-frame game loop. Before the first Fire1 press nothing falls. After that it moves,
	/// spawns, checks, drops, matches, deletes and settles, in that order. Once isGameOver is set,
	/// each frame shows the final score, saves it as LastScore and raises BestScore if beaten.
	/// </summary>
	void Update () {

		if (!isGameOver) {
			// The first click promotes the pair queued in Start to the active pair, and resets the
			// queue to the spawnGo marker so CheckIfSpawn will queue the next one.
			if (Input.GetButtonDown ("Fire1") && !isStart) {
				isStart = true;

				charOne = charOneWaiting;
				charTwo = charTwoWaiting;
				charOneIndex = charOneIndexWaiting;
				charTwoIndex = charTwoIndexWaiting;

				charOneWaiting = spawnGo;
				charTwoWaiting = spawnGo;
				charOneIndexWaiting = -1;
				charTwoIndexWaiting = -1;

				charOneRt = charOne.GetComponent<RotateTile> ();
				charTwoRt = charTwo.GetComponent<RotateTile> ();
				charOneRt.enabled = true;
				charTwoRt.enabled = true;

				isVertical = isVerticalWaiting;

				nameCounter += 0.1f;
				charOne.name = nameCounter.ToString ();
				nameCounter += 0.1f;
				charTwo.name = nameCounter.ToString ();

				instructionsGo.SetActive (false);
			}



			if (isStart) {
				// Falling is frozen while a match is blinking (fallTimer > 0).
				if (fallTimer == 0) {
					MoveDown ();
				}

				CheckIfSpawn ();

				if (!isCharOneStop) {
					CheckCharOne ();
				}
				if (!isCharTwoStop && !isVertical) {
					CheckCharTwo ();
				}

				// Both tiles locked: the anchor returns to the spawn point and the queued pair
				// becomes active. This assumes CheckIfSpawn already queued one, since the anchor
				// crossed the spawn height on the way down.
				if (isCharOneStop && isCharTwoStop && !isGameOver) {
					this.transform.position = spawnGo.transform.position;
					charOne = charOneWaiting;
					charTwo = charTwoWaiting;
					charOneIndex = charOneIndexWaiting;
					charTwoIndex = charTwoIndexWaiting;

					charOneWaiting = spawnGo;
					charTwoWaiting = spawnGo;
					charOneIndexWaiting = -1;
					charTwoIndexWaiting = -1;

					charOneRt = charOne.GetComponent<RotateTile> ();
					charTwoRt = charTwo.GetComponent<RotateTile> ();
					charOneRt.enabled = true;
					charTwoRt.enabled = true;

					isCharOneStop = false;
					isCharTwoStop = false;

					isVertical = isVerticalWaiting;

					nameCounter += 0.1f;
					charOne.name = nameCounter.ToString ();
					nameCounter += 0.1f;
					charTwo.name = nameCounter.ToString ();
				} else if (!isCharOneStop && isCharTwoStop && !isVertical) {
					DropCharOne ();
				} else if (isCharOneStop && !isCharTwoStop && !isVertical) {
					DropCharTwo ();
				} else if (dc.toDrop) {
					DropBothChar ();
					dc.toDrop = false;
				}

				// Matches are only rescanned while no deletion is pending, so the marked lists
				// stay fixed during the half-second blink.
				if (fallTimer == 0) {
					ValidateCombination ();
				}
				DeleteCombination ();
				AdjustCharsPosition ();
			}
		} else {
			// This branch runs every frame after game over, so the prefs writes repeat each frame.
			gameOverScoreTx.text = score.ToString ();
			PlayerPrefs.SetInt ("LastScore", score);
			if (score > PlayerPrefs.GetInt ("BestScore", 0)) {
				PlayerPrefs.SetInt ("BestScore", score);
				hiScoreTx.text = score.ToString ();
			}
			gameOverGo.SetActive (true);

		}
	}

	/// <summary>
	/// Creates the next pair at spawnGo but leaves it inactive until Update promotes it. Each tile
	/// faces 0 or 180 degrees about y. After play starts, the spawn column is random and the layout
	/// is horizontal or vertical with equal chance.
	/// </summary>
	void SpawnCharacter(){
		if (UnityEngine.Random.Range (0,2)==0) {
			yAngle = 0;
		} else {
			yAngle = 180;
		}

		if (isStart) {
			// Moves spawnGo to one of five columns: Range(-2, 3) yields -2..2, so x is the middle
			// plus -1.8, -0.9, 0, 0.9 or 1.8.
			spawnGo.transform.position = new Vector3(middlePosition.x + (0.9f * UnityEngine.Random.Range(-2, 3)), spawnGo.transform.position.y, spawnGo.transform.position.z);

			if (UnityEngine.Random.Range (0, 2) == 0) {
				spawnVector3 = new Vector3 (0.9f, 0, 0);
				isVerticalWaiting = false;
			} else {
				spawnVector3 = new Vector3 (0, 0.9f, 0);
				isVerticalWaiting = true;
			}
		} else {
			spawnVector3 = new Vector3 (0.9f, 0, 0);
			isVerticalWaiting = false;
		}
		initialPosition = spawnGo.transform.position;
		// The upper bound is exclusive, so this draws from every prefab except the last (special)
		// one.
		charOneIndexWaiting = UnityEngine.Random.Range(0, charGo.Length-1);

		specialCounter += 2;
		if(specialCounter>=(20+(10*specialCounterTwo))){
			specialCounter = 0;
			specialCounterTwo++;

			charOneIndexWaiting = (charGo.Length-1);
		}

		charOneWaiting = Instantiate (charGo [charOneIndexWaiting], initialPosition, Quaternion.Euler (new Vector3 (0, yAngle, 0)));

		if (UnityEngine.Random.Range (0, 2) == 0) {
			yAngle = 0;
		} else {
			yAngle = 180;
		}
		// charTwo is placed one cell (0.9) right of or above charOne, depending on spawnVector3.
		initialPosition = spawnGo.transform.position + spawnVector3;

		initialPosition = new Vector3 ((float)Math.Round(initialPosition.x,3), (float)Math.Round(initialPosition.y,3), (float)Math.Round(initialPosition.z,3));
		charTwoIndexWaiting = UnityEngine.Random.Range(0, charGo.Length-1);

		// When both tiles share a prefab, charTwo is given the opposite facing to charOne. A pair
		// is therefore never a ready-made match, since matching needs equal index and equal angle.
		if (charOneIndexWaiting == charTwoIndexWaiting) {
			if (Mathf.RoundToInt(charOneWaiting.transform.rotation.eulerAngles.y) == 0) {
				charTwoWaiting = Instantiate (charGo [charTwoIndexWaiting], initialPosition, Quaternion.Euler (new Vector3 (0, 180, 0)));
			} else {
				charTwoWaiting = Instantiate (charGo [charTwoIndexWaiting], initialPosition, Quaternion.Euler (new Vector3 (0, 0, 0)));
			}
		} else {
			charTwoWaiting = Instantiate (charGo [charTwoIndexWaiting], initialPosition, Quaternion.Euler (new Vector3 (0, yAngle, 0)));
		}

	}

	/// <summary>
	/// Steps the anchor down 0.225 every speed seconds, then snaps each still-falling tile to it:
	/// charOne on the anchor, and charTwo 0.9 right of or above it.
	/// </summary>
	void MoveDown(){
		timer += Time.deltaTime;
		if (timer >= speed) {
			transform.position += new Vector3 (0, -0.225f, 0);
			timer = 0;
		}
		transform.position = new Vector3 ((float)Math.Round(transform.position.x,3), (float)Math.Round(transform.position.y,3), (float)Math.Round(transform.position.z,3));

		if (!isCharOneStop) {
			charOne.transform.position = transform.position;
		}
		if (!isCharTwoStop) {
			if (!isVertical) {
				charTwo.transform.position = new Vector3 (transform.position.x + 0.9f, transform.position.y, transform.position.z);
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
			} else {
				charTwo.transform.position = new Vector3 (transform.position.x, transform.position.y + 0.9f, transform.position.z);
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
			}

		}
	}

	/// <summary>
	/// Queues the next pair once the active anchor has fallen below a threshold and nothing is
	/// queued. The vertical threshold is 0.9 lower than the horizontal one (2.4 vs 3.3), matching
	/// the extra cell charTwo takes above the anchor.
	/// </summary>
	void CheckIfSpawn(){
		if (!isVertical) {
			if (transform.position.y <= 3.3f && charOneWaiting == spawnGo && charTwoWaiting == spawnGo) {
				SpawnCharacter ();
			}
		} else {
			if (transform.position.y <= 2.4f && charOneWaiting == spawnGo && charTwoWaiting == spawnGo) {
				SpawnCharacter ();
			}
		}
	}

	/// <summary>
	/// Locks charOne when it reaches the floor (y &lt;= -3) or when the cell 0.9 below it is
	/// occupied. For a vertical pair, charTwo rests on charOne and is locked in the same call. A
	/// landing at y &gt;= 3.3 ends the game.
	/// </summary>
	void CheckCharOne(){
		if (charOne.transform.position.y <= -3f) {
			mc.occupiedSlot.Add (charOne.transform.position);
			// The details entry is added with the slot, keeping both lists at the same
			// index; every later lookup by IndexOf depends on that alignment.
			charOneRt.enabled = false;
			// After the tile's RotateTile is disabled, the tile is turned about y by 180 minus
			// that component's rotation value (e.g. 90 turns it a further 90). The rounded
			// resulting angle is what the details entry records and what matching compares.
			if (charOneRt.rotation != 0) {
				charOne.transform.Rotate (new Vector3 (0, (180 - charOneRt.rotation), 0));
			}
			mc.occupiedSlotDetails.Add( new Vector3 (charOneIndex, Mathf.RoundToInt(charOne.transform.rotation.eulerAngles.y),float.Parse(charOne.name) ));
			isCharOneStop = true;
			dc.toDrop = false;
			audioSource [2].Play ();

			if (charOne.transform.position.y >= 3.3f) {
				isGameOver = true;
			}
			if (isVertical) {
				mc.occupiedSlot.Add (charTwo.transform.position);
				charTwoRt.enabled = false;
				if (charTwoRt.rotation != 0) {
					charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
				}
				mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y),float.Parse(charTwo.name)));
				isCharTwoStop = true;
				dc.toDrop = false;
				if (charTwo.transform.position.y >= 3.3f) {
					isGameOver = true;
				}
			}
		} else {

			bottomPosition = charOne.transform.position + new Vector3 (0, -0.9f, 0);
			bottomPosition = new Vector3 ((float)Math.Round(bottomPosition.x,3), (float)Math.Round(bottomPosition.y,3), (float)Math.Round(bottomPosition.z,3));

			// Cell-below test. It only finds a tile if both positions were rounded the same way,
			// hence the rounding just above.
			if (mc.occupiedSlot.IndexOf (bottomPosition) != -1) {
				mc.occupiedSlot.Add (charOne.transform.position);
				charOneRt.enabled = false;
				if (charOneRt.rotation != 0) {
					charOne.transform.Rotate (new Vector3 (0, (180 - charOneRt.rotation), 0));
				}
				mc.occupiedSlotDetails.Add( new Vector3 (charOneIndex, Mathf.RoundToInt(charOne.transform.rotation.eulerAngles.y),float.Parse(charOne.name) ));
				isCharOneStop = true;
				dc.toDrop = false;
				audioSource [2].Play ();

				if (charOne.transform.position.y >= 3.3f) {
					isGameOver = true;
				}

				charOneRt = charOne.GetComponent<RotateTile> ();
				charTwoRt = charTwo.GetComponent<RotateTile> ();
				charOneRt.enabled = false;
				charTwoRt.enabled = false;

				if (isVertical) {
					mc.occupiedSlot.Add (charTwo.transform.position);
					charTwoRt.enabled = false;
					if (charTwoRt.rotation != 0) {
						charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
					}
					mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y),float.Parse(charTwo.name)));
					isCharTwoStop = true;
					dc.toDrop = false;
					if (charTwo.transform.position.y >= 3.3f) {
						isGameOver = true;
					}
				}

			}
		}

	}

	/// <summary>
	/// Locks charTwo of a horizontal pair on the floor or on top of a landed tile, using the same
	/// steps as CheckCharOne; it is not called for vertical pairs.
	/// </summary>
	void CheckCharTwo(){

		if (charTwo.transform.position.y <= -3f) {
			mc.occupiedSlot.Add (charTwo.transform.position);
			charTwoRt.enabled = false;
			if (charTwoRt.rotation != 0) {
				charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
			}
			mc.occupiedSlotDetails.Add( new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y),float.Parse(charTwo.name) ));
			isCharTwoStop = true;
			dc.toDrop = false;
			audioSource [2].Play ();

			if(charTwo.transform.position.y >=3.3f){
				isGameOver = true;
			}
		} else {
			bottomPosition = charTwo.transform.position + new Vector3 (0, -0.9f, 0);
			bottomPosition = new Vector3 ((float)Math.Round(bottomPosition.x,3), (float)Math.Round(bottomPosition.y,3), (float)Math.Round(bottomPosition.z,3));
			if (mc.occupiedSlot.IndexOf (bottomPosition) != -1) {
				mc.occupiedSlot.Add (charTwo.transform.position);
				charTwoRt.enabled = false;
				if (charTwoRt.rotation != 0) {
					charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
				}
				mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y),float.Parse(charTwo.name)));
				isCharTwoStop = true;
				dc.toDrop = false;
				audioSource [2].Play ();
				if (charTwo.transform.position.y >= 3.3f) {
					isGameOver = true;
				}

				charOneRt = charOne.GetComponent<RotateTile> ();
				charTwoRt = charTwo.GetComponent<RotateTile> ();
				charOneRt.enabled = false;
				charTwoRt.enabled = false;
			}
		}
	}

	/// <summary>
	/// Instant drop for charOne after its horizontal partner has locked. It moves the anchor down
	/// in 0.225 steps and runs CheckCharBoth after each step, stopping at the first lock or at y
	/// -3.
	/// </summary>
	void DropCharOne(){
		for (float itr = transform.position.y; itr >= -3f; itr -= 0.225f) {
			transform.position += new Vector3 (0, -0.225f, 0);
			transform.position = new Vector3 ((float)Math.Round(transform.position.x,3), (float)Math.Round(transform.position.y,3), (float)Math.Round(transform.position.z,3));
			charOne.transform.position = transform.position;

			CheckCharBoth ();
			if (isCharOneStop) {
				dc.toDrop = false;
				print ("char one stop");
				break;
			}
		}
		dc.toDrop = false;
	}

	/// <summary>
	/// Instant drop for charTwo after charOne has locked. charTwo is re-placed from the anchor each
	/// step and checked with CheckCharTwo until it locks.
	/// </summary>
	void DropCharTwo(){
		for (float itr = transform.position.y; itr >= -3f; itr -= 0.225f) {
			transform.position += new Vector3 (0, -0.225f, 0);
			transform.position = new Vector3 ((float)Math.Round(transform.position.x,3), (float)Math.Round(transform.position.y,3), (float)Math.Round(transform.position.z,3));

			if (!isVertical) {
				charTwo.transform.position = new Vector3 (transform.position.x + 0.9f, transform.position.y, transform.position.z);
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
			} else {
				charTwo.transform.position = new Vector3 (transform.position.x, transform.position.y + 0.9f, transform.position.z);
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
			}
			CheckCharTwo ();
			if (isCharTwoStop) {
				print("char two stop");
				dc.toDrop = false;
				break;
			}
		}
		dc.toDrop = false;

	}

	/// <summary>
	/// Hard drop of the whole pair: both tiles follow the anchor step by step until CheckCharBoth
	/// has locked both.
	/// </summary>
	void DropBothChar(){
		for (float itr = transform.position.y; itr >= -3f; itr -= 0.225f) {
			transform.position += new Vector3 (0, -0.225f, 0);
			transform.position = new Vector3 ((float)Math.Round(transform.position.x,3), (float)Math.Round(transform.position.y,3), (float)Math.Round(transform.position.z,3));

			if (!isCharOneStop) {
				charOne.transform.position = transform.position;
			}
			if (!isCharTwoStop) {
				if (isVertical) {
					charTwo.transform.position = transform.position + new Vector3 (0, 0.9f, 0);
				} else {
					charTwo.transform.position = transform.position + new Vector3 (0.9f, 0, 0);
				}
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
			}
			CheckCharBoth ();
			if (isCharOneStop && isCharTwoStop) {
				dc.toDrop = false;
				break;
			}
		}
	}

	/// <summary>
	/// Landing check used during drops, with each tile's stop flag as a guard so an already locked
	/// tile is not added twice. charOne is checked first, and in a vertical pair it carries charTwo
	/// with it. For a horizontal pair, charTwo is then checked on its own.
	/// </summary>
	void CheckCharBoth(){

		if (charOne.transform.position.y <= -3f && !isCharOneStop) {
			mc.occupiedSlot.Add (charOne.transform.position);
			charOneRt.enabled = false;
			if (charOneRt.rotation != 0) {
				charOne.transform.Rotate (new Vector3 (0, (180 - charOneRt.rotation), 0));
			}
			mc.occupiedSlotDetails.Add( new Vector3 (charOneIndex, Mathf.RoundToInt(charOne.transform.rotation.eulerAngles.y),float.Parse(charOne.name) ));
			isCharOneStop = true;
			dc.toDrop = false;
			audioSource [2].Play ();
			if (charOne.transform.position.y >= 3.3f) {
				isGameOver = true;
			}
			if (isVertical) {
				// charTwo is re-snapped above the anchor before locking so its recorded slot is
				// exactly one cell above charOne.
				charTwo.transform.position = new Vector3 (transform.position.x, transform.position.y + 0.9f, transform.position.z);
				charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
				mc.occupiedSlot.Add (charTwo.transform.position);
				charTwoRt.enabled = false;
				if (charTwoRt.rotation != 0) {
					charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
				}
				mc.occupiedSlotDetails.Add(new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y), float.Parse(charTwo.name)));
				isCharTwoStop = true;
				dc.toDrop = false;
				if (charTwo.transform.position.y >= 3.3f) {
					isGameOver = true;
				}
			}
		} else {
			if (!isCharOneStop) {
				bottomPosition = charOne.transform.position + new Vector3 (0, -0.9f, 0);
				bottomPosition = new Vector3 ((float)Math.Round(bottomPosition.x,3), (float)Math.Round(bottomPosition.y,3), (float)Math.Round(bottomPosition.z,3));

				if (mc.occupiedSlot.IndexOf (bottomPosition) != -1) {
					mc.occupiedSlot.Add (charOne.transform.position);
					charOneRt.enabled = false;
					if (charOneRt.rotation != 0) {
						charOne.transform.Rotate (new Vector3 (0, (180 - charOneRt.rotation), 0));
					}
					mc.occupiedSlotDetails.Add (new Vector3 (charOneIndex, Mathf.RoundToInt(charOne.transform.rotation.eulerAngles.y), float.Parse(charOne.name)));
					isCharOneStop = true;
					dc.toDrop = false;

					if (charOne.transform.position.y >= 3.3f) {
						isGameOver = true;
					}

					charOneRt = charOne.GetComponent<RotateTile> ();
					charTwoRt = charTwo.GetComponent<RotateTile> ();
					charOneRt.enabled = false;
					charTwoRt.enabled = false;
					audioSource [2].Play ();

					if (isVertical) {
						charTwo.transform.position = new Vector3 (transform.position.x, transform.position.y + 0.9f, transform.position.z);
						charTwo.transform.position = new Vector3 ((float)Math.Round(charTwo.transform.position.x,3), (float)Math.Round(charTwo.transform.position.y,3), (float)Math.Round(charTwo.transform.position.z,3));
						mc.occupiedSlot.Add (charTwo.transform.position);
						charTwoRt.enabled = false;
						if (charTwoRt.rotation != 0) {
							charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
						}
						mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y), float.Parse(charTwo.name)));
						isCharTwoStop = true;
						dc.toDrop = false;
						if (charTwo.transform.position.y >= 3.3f) {
							isGameOver = true;
						}
					}
				}

			}

		}

		if (!isVertical) {
			if (charTwo.transform.position.y <= -3f) {
				if (!isCharTwoStop) {
					mc.occupiedSlot.Add (charTwo.transform.position);
					charTwoRt.enabled = false;
					if (charTwoRt.rotation != 0) {
						charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
					}
					mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y), float.Parse(charTwo.name)));
					isCharTwoStop = true;
					dc.toDrop = false;
					audioSource [2].Play ();

					if (charTwo.transform.position.y >= 3.3f) {
						isGameOver = true;
					}
				}

			} else {
				if (!isCharTwoStop) {
					bottomPosition = charTwo.transform.position + new Vector3 (0, -0.9f, 0);
					bottomPosition = new Vector3 ((float)Math.Round(bottomPosition.x,3), (float)Math.Round(bottomPosition.y,3), (float)Math.Round(bottomPosition.z,3));
					if (mc.occupiedSlot.IndexOf (bottomPosition) != -1) {
						mc.occupiedSlot.Add (charTwo.transform.position);
						charTwoRt.enabled = false;
						if (charTwoRt.rotation != 0) {
							charTwo.transform.Rotate (new Vector3 (0, (180 - charTwoRt.rotation), 0));
						}
						mc.occupiedSlotDetails.Add (new Vector3 (charTwoIndex, Mathf.RoundToInt(charTwo.transform.rotation.eulerAngles.y), float.Parse(charTwo.name)));
						isCharTwoStop = true;
						dc.toDrop = false;
						audioSource [2].Play ();
						if (charTwo.transform.position.y >= 3.3f) {
							isGameOver = true;
						}

						charOneRt = charOne.GetComponent<RotateTile> ();
						charTwoRt = charTwo.GetComponent<RotateTile> ();
						charOneRt.enabled = false;
						charTwoRt.enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds both match buffers from scratch. Each landed tile is compared with the tile below
	/// it and the tile to its right, and a pair matches when prefab index and recorded angle are
	/// equal. Ordinary matches add both tiles to forDeletion. A matching pair of special tiles adds
	/// every tile in their rows to forDeletionTwo.
	/// </summary>
	void ValidateCombination(){
		mc.forDeletion.Clear ();
		mc.forDeletionTwo.Clear ();
		for (int itr = 0; itr < mc.occupiedSlot.Count; itr++) {

			adjacentVector3 = mc.occupiedSlot [itr] + new Vector3 (0f, -0.9f, 0);
			adjacentVector3 = new Vector3 ((float)Math.Round(adjacentVector3.x,3), (float)Math.Round(adjacentVector3.y,3), (float)Math.Round(adjacentVector3.z,3));
			indexOfChar = mc.occupiedSlot.IndexOf (adjacentVector3);
			if (indexOfChar != -1) {
				if (mc.occupiedSlotDetails [itr].x == mc.occupiedSlotDetails [indexOfChar].x) {
					if (mc.occupiedSlotDetails [itr].y == mc.occupiedSlotDetails [indexOfChar].y) {
						if (mc.occupiedSlotDetails [itr].x < charGo.Length - 1) {
							// Buffers hold whole details entries; the unique name in z keeps
							// entries of different tiles distinct, so IndexOf can skip duplicates.
							if (mc.forDeletion.IndexOf (mc.occupiedSlotDetails [itr]) == -1) {
								mc.forDeletion.Add (mc.occupiedSlotDetails [itr]);
							}
							if (mc.forDeletion.IndexOf (mc.occupiedSlotDetails [indexOfChar]) == -1) {
								mc.forDeletion.Add (mc.occupiedSlotDetails [indexOfChar]);
							}
						} else {
							// Special tiles matched vertically sit in two rows, so each tile whose
							// y equals either tile's y is collected. Example: specials at y -3 and
							// -2.1 clear both rows.
							for (int itr2 = 0; itr2 < mc.occupiedSlot.Count; itr2++) {
								if (mc.occupiedSlot [itr].y == mc.occupiedSlot [itr2].y) {
									if (mc.forDeletionTwo.IndexOf (mc.occupiedSlotDetails [itr2]) == -1) {
										mc.forDeletionTwo.Add (mc.occupiedSlotDetails [itr2]);
									}
								}
								if (mc.occupiedSlot [indexOfChar].y == mc.occupiedSlot [itr2].y) {
									if (mc.forDeletionTwo.IndexOf (mc.occupiedSlotDetails [itr2]) == -1) {
										mc.forDeletionTwo.Add (mc.occupiedSlotDetails [itr2]);
									}
								}
							}
						}
					}
				}
			}

			// Horizontal neighbour: both tiles share one row, so only that row is collected in the
			// special case.
			adjacentVector3 = mc.occupiedSlot [itr] + new Vector3 (0.9f, 0, 0);
			adjacentVector3 = new Vector3 ((float)Math.Round(adjacentVector3.x,3), (float)Math.Round(adjacentVector3.y,3), (float)Math.Round(adjacentVector3.z,3));
			indexOfChar = mc.occupiedSlot.IndexOf (adjacentVector3);
			if (indexOfChar != -1) {
				if (mc.occupiedSlotDetails [itr].x == mc.occupiedSlotDetails [indexOfChar].x) {
					if (mc.occupiedSlotDetails [itr].y == mc.occupiedSlotDetails [indexOfChar].y) {
						if (mc.occupiedSlotDetails [itr].x < charGo.Length - 1) {
							if (mc.forDeletion.IndexOf (mc.occupiedSlotDetails [itr]) == -1) {
								mc.forDeletion.Add (mc.occupiedSlotDetails [itr]);
							}
							if (mc.forDeletion.IndexOf (mc.occupiedSlotDetails [indexOfChar]) == -1) {
								mc.forDeletion.Add (mc.occupiedSlotDetails [indexOfChar]);
							}
						} else {
							for (int itr2 = 0; itr2 < mc.occupiedSlot.Count; itr2++) {
								if (mc.occupiedSlot [itr].y == mc.occupiedSlot [itr2].y) {
									if (mc.forDeletionTwo.IndexOf (mc.occupiedSlotDetails [itr2]) == -1) {
										mc.forDeletionTwo.Add (mc.occupiedSlotDetails [itr2]);
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Waits 0.5 s of accumulated frame time while blinking the marked tiles, then destroys them.
	/// Each removed tile leaves a shine effect at its slot and adds 10 points. Entries are removed
	/// from both parallel lists at the same index so their alignment holds.
	/// </summary>
	void DeleteCombination(){
		if (mc.forDeletion.Count > 0 || mc.forDeletionTwo.Count > 0) {
			fallTimer += Time.deltaTime;

			if (fallTimer >= 0.5f) {
				fallTimer = 0f;
				foreach (Vector3 element in mc.forDeletion) {
					Destroy(GameObject.Find(element.z.ToString()));
					Instantiate (yellowShineGo, mc.occupiedSlot [mc.occupiedSlotDetails.IndexOf (element)], Quaternion.identity);
					// The index is taken from occupiedSlotDetails before that entry is removed, so
					// the matching slot is removed at the same position.
					mc.occupiedSlot.RemoveAt (mc.occupiedSlotDetails.IndexOf (element));
					mc.occupiedSlotDetails.Remove (element);
					score += 10;
					scoreTx.text = score.ToString ();
					scoreLandscapeTx.text = score.ToString ();
					// Only the label changes here; the stored BestScore is written in Update's
					// game-over branch.
					if (score > PlayerPrefs.GetInt ("BestScore", 0)) {
						hiScoreTx.text = score.ToString ();
					}
				}
				foreach (Vector3 element in mc.forDeletionTwo) {
					// A tile of an ordinary match in a cleared row is already gone with the first loop.
					if (mc.forDeletion.IndexOf (element) != -1) {
						continue;
					}
					Destroy(GameObject.Find(element.z.ToString()));
					Instantiate (yellowShineGo, mc.occupiedSlot [mc.occupiedSlotDetails.IndexOf (element)], Quaternion.identity);
					mc.occupiedSlot.RemoveAt (mc.occupiedSlotDetails.IndexOf (element));
					mc.occupiedSlotDetails.Remove (element);
					score += 10;
					scoreTx.text = score.ToString ();
					scoreLandscapeTx.text = score.ToString ();
					if (score > PlayerPrefs.GetInt ("BestScore", 0)) {
						hiScoreTx.text = score.ToString ();
					}
				}

				audioSource [3].Play ();

				mc.forDeletion.Clear ();
				mc.forDeletionTwo.Clear ();
			} else {
				// Blink phase, repeated each frame until the delay ends. For angle 0 child 1 is
				// hidden and child 0's Animator gets Blink; otherwise the children swap roles.
				foreach (Vector3 element in mc.forDeletion) {
					go = GameObject.Find(element.z.ToString());
					if (Mathf.RoundToInt(element.y) == 0) {
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
					} else {
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
					
					}

				}
				// Row-clear tiles also hide the blinking child and show child 2.
				foreach (Vector3 element in mc.forDeletionTwo) {
					go = GameObject.Find(element.z.ToString());
					if (Mathf.RoundToInt(element.y) == 0) {
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (2).gameObject.SetActive(true);
					
					} else {
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (2).gameObject.SetActive(true);

					}

				}
			}
		} 
	}

	/// <summary>
	/// Variant that only processes forDeletionTwo, with the same 0.5 s delay and blink steps. It is
	/// not called from Update, and unlike DeleteCombination it does not refresh the high-score
	/// label.
	/// </summary>
	void DeleteCombinationTwo(){
		if (mc.forDeletionTwo.Count > 0) {
			fallTimer += Time.deltaTime;

			if (fallTimer >= 0.5f) {
				fallTimer = 0f;
				foreach (Vector3 element in mc.forDeletionTwo) {
					Destroy(GameObject.Find(element.z.ToString()));
					Instantiate (yellowShineGo, mc.occupiedSlot [mc.occupiedSlotDetails.IndexOf (element)], Quaternion.identity);
					mc.occupiedSlot.RemoveAt (mc.occupiedSlotDetails.IndexOf (element));
					mc.occupiedSlotDetails.Remove (element);
					score += 10;
					scoreTx.text = score.ToString ();
					scoreLandscapeTx.text = score.ToString ();
				}
				audioSource[3].Play();

				mc.forDeletionTwo.Clear ();
			} else {
				foreach (Vector3 element in mc.forDeletionTwo) {
					go = GameObject.Find(element.z.ToString());
					if (Mathf.RoundToInt(element.y) == 0) {
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (2).gameObject.SetActive(true);
					} else {
						go.GetComponentsInChildren<Transform> () [0].GetChild (0).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.GetComponent<Animator> ().SetBool ("Blink", true);
						go.GetComponentsInChildren<Transform> () [0].GetChild (1).gameObject.SetActive(false);
						go.GetComponentsInChildren<Transform> () [0].GetChild (2).gameObject.SetActive(true);

					}

				}
			}
		} 
	}

	/// <summary>
	/// Gravity pass. The board is scanned by column x (-2.25 to 2.25) and row y (-3 to 3.3) in 0.9
	/// steps. From each cell it walks downward, moving any tile whose cell below is empty down one
	/// cell. The walk stops at the first tile resting on another, so a tile can fall several rows
	/// in one call.
	/// </summary>
	void AdjustCharsPosition(){
		for (float x = -2.25f; x < 2.3f; x += 0.9f) {
			for (float y = -3f; y < 3.4f; y += 0.9f) {
				isAdjusting = false;

				// y2 stops above -2.2, so the lowest tile moved is at -2.1, landing on the floor
				// row -3.
				for (float y2 = y; y2 > -2.2f; y2 -= 0.9f) {
					upperCharVector3 = new Vector3 ((float)Math.Round(x,3), (float)Math.Round(y2,3), 0);
					indexOfUpperChar = mc.occupiedSlot.IndexOf (upperCharVector3);

					if (indexOfUpperChar != -1) {
						adjacentVector3 = upperCharVector3 + new Vector3 (0f, -0.9f, 0);
						adjacentVector3 = new Vector3 ((float)Math.Round(adjacentVector3.x,3), (float)Math.Round(adjacentVector3.y,3), (float)Math.Round(adjacentVector3.z,3));
						indexOfChar = mc.occupiedSlot.IndexOf (adjacentVector3);

						if (indexOfChar == -1) {
							go = GameObject.Find(mc.occupiedSlotDetails[indexOfUpperChar].z.ToString());
							go.transform.position = adjacentVector3;
							// The moved tile's slot and details entry are both removed at the same
							// index and appended at the end of their lists, which keeps the two
							// lists aligned.
							mc.occupiedSlot.RemoveAt (indexOfUpperChar);
							mc.occupiedSlot.Add (adjacentVector3);

							adjacentVector3 = mc.occupiedSlotDetails [indexOfUpperChar];
							mc.occupiedSlotDetails.RemoveAt (indexOfUpperChar);
							mc.occupiedSlotDetails.Add (adjacentVector3);
						} else {
							break;
						}
					}
				}
			}
		}
	}
}
