/*
 * Moves a player one grid cell per input, handles its contacts with level objects, and runs its
 * death and respawn. When idle, input sets an axis velocity; FixedUpdate snaps the player to
 * exactly one unit from the step's start once it passes that point and, whenever velocity is zero,
 * rounds x and z and fixes y at 1. Collisions set hitWall and hitPig, which cancel the step, and
 * triggers handle grass, gongs, pigs, waves and water. AfterCreation must be called with the
 * player index before play, and deaths report to the GameManager on the object tagged
 * SceneManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerMovement : MonoBehaviour {

///// references /////
	public GameObject Model;
	/// <summary>
	/// Player index: picks a material (1 to 3, anything else material0) and an entry of colors, and
	/// suffixes every input name so each player reads its own controls.
	/// </summary>
	public int Player;
	public bool isDead;
	public bool hitWall;
	public bool hitPig;
	
	private bool movingUp;
	private bool movingDown;
	private bool movingLeft;
	private bool movingRight;
	
	/// <summary>
	/// At 6 units per second, and with FixedUpdate snapping once one unit is passed, each press
	/// moves exactly one cell.
	/// </summary>
	private Vector3 moveUp = new Vector3(0, 0, 6);
	private Vector3 moveDown = new Vector3(0, 0, -6);
	private Vector3 moveLeft = new Vector3(-6, 0, 0);
	private Vector3 moveRight = new Vector3(6, 0, 0);
	

	private Vector3 startingPoint;
	
	public GameObject body;
	public GameObject head;
	public Material material0;
	public Material material1;
	public Material material2;
	public Material material3;
	
	private GameObject sceneManager;

	public Rigidbody rb;	
	
	private AudioSource audioSource;
	public AudioClip[] steps;
	public AudioClip smokeClip;
	
	public ParticleSystem smoke;
	
	public ParticleSystem mark;
	
	public Color[] colors;
	
	private float grassAnimationTime = 0.6f;
	
	public float waitToHide = 1f;
	
///// scripts /////
	void Start () {
		sceneManager = GameObject.FindGameObjectWithTag("SceneManager");

		rb = GetComponent<Rigidbody> ();
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool ("Disap", true);
		}
		audioSource = GetComponent<AudioSource> ();
		// Start holds the appear animation, then after 0.5 seconds plays smoke and its sound and
		// hides the model.
		StartCoroutine(StopSmoking());
	}
	
	IEnumerator StopSmoking() {
		yield return new WaitForSeconds(0.5f);
		smoke.Play();
		audioSource.clip = smokeClip;
		audioSource.Play();
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool ("Disap", false);
		}
		
		Model.SetActive(false);
	}
	
	public void AfterCreation(int p) {
		Player = p;
		Material material;
		switch(Player) {
			default:
				material = material0;
				break;
			case 1:
				material = material1;
				break;
			case 2:
				material = material2;
				break;
			case 3:
				material = material3;
				break;
		}
		body.GetComponent<Renderer>().material = material;
		// The head's second material takes the player's material; the edited array is assigned
		// back so the renderer uses it, so the head needs at least two materials.
		Material[] headMat = head.GetComponent<Renderer>().materials;
		headMat[1] = material;
		head.GetComponent<Renderer>().materials = headMat;
		
		mark.startColor = colors[Player];
		
	}
	
	void Update () {
		if(Properties.playTime) {
			GetCharacterMovement ();
			UsePower ();
		}
	}
	
	IEnumerator Resurrect()
	{
		yield return new WaitForSeconds(1f);
		sceneManager.GetComponent<GameManager>().ResetPlayer(Player);
		isDead = false;
		Model.SetActive(false);
		
		Animator animator = GetComponentInChildren<Animator> ();
		smoke.Play();
		audioSource.clip = smokeClip;
		audioSource.Play();
		if (animator != null) {
			animator.SetBool("Dead", false);
			animator.SetBool("Fall", false);
		}
	}
	
	void FixedUpdate() {
		if(isDead) {
			return;
		}
		
		// A wall sends the player back to the step's start; a pig only clears the flags, and its
		// velocity is zeroed when the pig contact ends in OnCollisionExit.
		if(hitWall || hitPig) {
			movingUp = false;
			movingDown = false;
			movingLeft = false;
			movingRight = false;
			if(hitWall) {
				rb.velocity = Vector3.zero;
				transform.position = startingPoint;
			}
		}
		if(movingUp) {
			// Example: starting at z 3 and moving up, the first physics step past z 4 sets z to
			// exactly 4 and stops.
			if(transform.position.z > startingPoint.z+1)
			{
				movingUp = false;
				rb.velocity = Vector3.zero;
				transform.position = startingPoint + Vector3.forward;
				return;
			}
		}
		if(movingDown) {
			if(transform.position.z < startingPoint.z - 1)
			{
				movingDown = false;
				rb.velocity = Vector3.zero;
				transform.position = startingPoint + Vector3.back;
				return;
			}
		}
		if(movingLeft) {
			if(transform.position.x < startingPoint.x-1)
			{
				movingLeft = false;
				rb.velocity = Vector3.zero;
				transform.position = startingPoint + Vector3.left;
				return;
			}
		}
		if(movingRight) {
			if(transform.position.x > startingPoint.x+1)
			{
				movingRight = false;
				rb.velocity = Vector3.zero;
				transform.position = startingPoint + Vector3.right;
			}
		}
		// Also runs in the frame a rightward step ends, since that branch has no return; other
		// steps are rounded on the next physics step. Example: (2.4, 1.3, 4.6) becomes (2, 1, 5).
		if(rb.velocity == Vector3.zero) {
			Vector3 currPos = transform.position;
			transform.position = new Vector3(Mathf.Round(currPos.x), 1, Mathf.Round(currPos.z));
		}
	}
	
	public void ShowModel()
	{
		Model.SetActive(true);
	}

	IEnumerator StopRunning() {
		yield return new WaitForSeconds(0.5f);
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool("Run", false);	
		}
	}
	void UsePower()
	{
		// Shows the model only while hidden, for waitToHide seconds.
		if(Input.GetButtonDown("JoystickShow"+Player)	&& !Model.activeSelf)
		{
			mark.Play();
			Model.SetActive(true);
			StartCoroutine(Hide());
		}
	}
	
	IEnumerator Hide() {
		yield return new WaitForSeconds(waitToHide);
		// Only re-hides during play, so a model shown when play ends stays visible.
		if(Properties.playTime)
			Model.SetActive(false);
	}
	
	void GetCharacterMovement () {
		if(isDead) {
			return;
		}
		
		// A new step starts only when no step flag is set and the player is still, so moves never
		// overlap. Pad axes must read exactly 1 or -1, and directions are tried up, down, left,
		// right.
		if(!movingUp && !movingDown && !movingLeft && !movingRight && rb.velocity == Vector3.zero) {
			if(Input.GetAxis ("dPadVertical" + Player) == 1 || Input.GetButtonDown("keyboardUp"+Player)) {
				startingPoint = transform.position;
				rb.velocity = moveUp;
				RotateChar(moveUp);
				movingUp = true;
				
				Animator animator = GetComponentInChildren<Animator> ();
				if (animator != null) {
					animator.SetBool("Run", true);	
				}
				PlayStepAudio();
				StartCoroutine(StopRunning());
			}
			else if(Input.GetAxis ("dPadVertical" + Player) == -1 || Input.GetButtonDown("keyboardDown"+Player)) {
				startingPoint = transform.position;
				rb.velocity = moveDown;
				RotateChar(moveDown);
				movingDown = true;
				
				Animator animator = GetComponentInChildren<Animator> ();
				if (animator != null) {
					animator.SetBool("Run", true);	
				}
				PlayStepAudio();
				StartCoroutine(StopRunning());
			}
			else if(Input.GetAxis ("dPadHorizontal" + Player) == -1 || Input.GetButtonDown("keyboardLeft"+Player)) {
				startingPoint = transform.position;
				rb.velocity = moveLeft;
				RotateChar(moveLeft);
				movingLeft = true;
				
				Animator animator = GetComponentInChildren<Animator> ();
				if (animator != null) {
					animator.SetBool("Run", true);	
				}
				PlayStepAudio();
				StartCoroutine(StopRunning());
			}
			else if(Input.GetAxis ("dPadHorizontal" + Player) == 1 || Input.GetButtonDown("keyboardRight"+Player)) {
				startingPoint = transform.position;
				rb.velocity = moveRight;
				RotateChar(moveRight);
				movingRight = true;
				
				Animator animator = GetComponentInChildren<Animator> ();
				if (animator != null) {
					animator.SetBool("Run", true);	
				}
				PlayStepAudio();
				StartCoroutine(StopRunning());
			}
		}
	}
	
	void PlayStepAudio() {
		// Integer Random.Range excludes its upper bound, so any clip in steps can be picked.
		audioSource.clip = steps[Random.Range(0, steps.Length)];
		audioSource.Play();
	}

	void OnCollisionEnter(Collision collision) {
		switch(collision.gameObject.tag) {
		case "Wall":
			hitWall = true;
			break;
		case "Pig":
			hitPig = true;
			break;
		case "Character":
			// Players stop colliding with each other from first contact on.
			Physics.IgnoreCollision(GetComponent<Collider>(), collision.gameObject.GetComponent<Collider>());
			break;		
		}
	}
	
	public void DieByPlayer(int killer)
	{
		// Passes the killer's index and this player's index to the GameManager's score update.
		sceneManager.GetComponent<GameManager>().UpdateScore(killer, Player);
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool("Dead", true);
		}
		Die();
	}
	public void DieByFall() 
	{
		sceneManager.GetComponent<GameManager>().LosePoint(Player);
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool("Fall", true);
		}
		Die();
	}
	
	/// <summary>
	/// Shared by both death paths: shows the model, cancels any step, and schedules Resurrect,
	/// which after one second resets the player through the GameManager, clears isDead and hides
	/// the model with smoke.
	/// </summary>
	void Die() {
		isDead = true;
		Model.SetActive(true);
		movingUp = false;
		movingDown = false;
		movingLeft = false;
		movingRight = false;
		rb.velocity = Vector3.zero;
		StartCoroutine(Resurrect()) ;
	}
	
	void OnCollisionExit(Collision collision) {
		switch(collision.gameObject.tag) {
		case "Wall":
			hitWall = false;
			break;
		case "Pig":
			hitPig = false;
			rb.velocity = Vector3.zero;
			break;
		}
	}
	
	IEnumerator StopGonging() {
		yield return new WaitForSeconds(0.5f);
		Animator animator = GetComponentInChildren<Animator> ();
		if (animator != null) {
			animator.SetBool("Gong", false);	
		}
		Model.SetActive(false);
	}
	
	void OnTriggerEnter (Collider other)
	{
		switch(other.gameObject.tag) {
			case "Grass":
				other.gameObject.GetComponent<Animator>().SetBool("Moving", true);
				other.gameObject.GetComponent<AudioSource>().Play();
				StartCoroutine(StopGrass(other.gameObject.GetComponent<Animator>()));
				break;
			case "Gong":
				// The gong effects play only when TriggerWave returns true.
				if(other.GetComponent<GongTile>().TriggerWave(Player)) {
					Model.SetActive(true);
					other.gameObject.GetComponent<AudioSource>().Play();
					Animator animator = GetComponentInChildren<Animator> ();
					if (animator != null) {
						animator.SetBool("Gong", true);	
					}
					StartCoroutine(StopGonging());
				}
				break;
			case "Pig":
				other.GetComponent<PigBehaviour>().TriggerPig();
				break;
			case "Wave":
				
				// A player's own wave has its collider ignored from then on; any other player's
				// wave kills this one and credits its starter.
				int startedBy = other.gameObject.GetComponentInParent<GongTile>().startedByPlayer;
				if(startedBy == Player) {
					Physics.IgnoreCollision(GetComponent<Collider>(), other.gameObject.GetComponent<Collider>());
				}else {
					DieByPlayer(startedBy);
				}
				
				break;
			case "Water":
				ParticleSystem ps =other.gameObject.GetComponentInChildren<ParticleSystem>();
				// Clearing first restarts the splash from the beginning even if one is still
				// playing.
				ps.Clear();
				ps.Play();
				other.gameObject.GetComponent<AudioSource>().Play();
				break;
		}
	}
	
	void RotateChar(Vector3 v) {
		if(v.x > 0) {
			transform.rotation = Quaternion.Euler(transform.rotation.x, 180, transform.rotation.z);
		}
		else if(v.x < 0) {
			transform.rotation = Quaternion.Euler(transform.rotation.x, 0, transform.rotation.z);
		}
		else if(v.z > 0) {
			transform.rotation = Quaternion.Euler(transform.rotation.x, 90, transform.rotation.z);
		}
		else if(v.z < 0) {
			transform.rotation = Quaternion.Euler(transform.rotation.x, -90, transform.rotation.z);
		}
	}
	
	IEnumerator StopGrass(Animator grassAnimator) {
		yield return new WaitForSeconds(grassAnimationTime);
		grassAnimator.SetBool("Moving", false);
	}
	
	void OnTriggerExit(Collider other) {
		switch(other.gameObject.tag) {
		case "Grass":
			// Leaving grass tints every renderer under it green.
			other.GetComponentsInChildren<Renderer>().ToList().ForEach(r => r.material.color = Color.green);
			break;
		}
	}
	
	/// <summary>
	/// Lerps one move over about 0.1 seconds, since lerp gains ten times the frame time per pass,
	/// then rounds to the grid; hitting a wall or pig cancels the move, leaving the player at the
	/// rounded start.
	/// </summary>
	IEnumerator MoveCharacter(Vector3 move) {
		Vector3 currentPos = transform.position;
		float lerp = 0;
		while(lerp < 1f) {
			transform.position = Vector3.Lerp(currentPos, currentPos+move, lerp);
			
			lerp += Time.deltaTime*10;
			if(hitWall || hitPig) {
				move = Vector3.zero;
				break;
			}
			yield return new WaitForSeconds(Time.deltaTime);
		}
		transform.position = new Vector3(Mathf.Round((currentPos+move).x), 1, Mathf.Round((currentPos+move).z));
		if(hitWall) {
			GetComponent<Rigidbody>().velocity = Vector3.zero;
		}
		hitWall = false;
	}
}
