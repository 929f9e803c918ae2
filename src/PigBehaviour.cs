/*
 * Walks an object along a fixed path of one-unit axis steps, forward from A to B or reversed back
 * to A, each time TriggerPig is called while it is idle. MoveToB and MoveToA give it a velocity
 * along the current step and set a direction flag. FixedUpdate snaps the object once it passes one
 * unit from the step's start and calls CheckMovement. CheckMovement then starts the next step or,
 * at the path's end, stops and begins a cooldown that clears pigIsMoving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PigBehaviour : MonoBehaviour {
	/// <summary>
	/// Direction of each step, read in order toward B and negated in reverse order toward A; only
	/// entries with an x or z of exactly 1 or -1 set a movement flag.
	/// </summary>
	public Vector3[] AtoB;
	public bool inA;
	private bool moveToA;

	private float pigCooldown = 4f;

	public bool pigIsMoving;
	public Rigidbody rb;
	private Vector3 startingPoint;
	private float speed = 6;
	private int step;
	private bool movingUp;
	private bool movingDown;
	private bool movingLeft;
	private bool movingRight;

	void Start () {
		inA = true;
		rb = GetComponent<Rigidbody>();
	}

	void Update () {
	}
		
	void CheckMovement() {
		// With three steps, a trip to B runs steps 0, 1, 2 and stops here at step 2; a trip to A
		// runs 2, 1, 0.
		if((!moveToA && step==AtoB.Length-1) ||
			(moveToA && step==0))
		{
			if(moveToA) {
				inA = true;
			}else {
				inA = false;
			}
			rb.velocity = Vector3.zero;
			StartCoroutine(PigCooldown());
		}else if(moveToA) {
			step--;
			MoveToA();
		}else {
			step++;
			MoveToB();
		}
	}

	void FixedUpdate()
	{
		if(movingUp) {
			if(transform.position.z > startingPoint.z+1)
			{
				movingUp = false;
				transform.position = startingPoint + Vector3.forward;
				CheckMovement();
				return;
			}
		}
		if(movingDown) {
			if(transform.position.z < startingPoint.z-1)
			{
				movingDown = false;
				transform.position = startingPoint + Vector3.back;
				CheckMovement();
				return;
			}
		}
		if(movingLeft) {
			if(transform.position.x < startingPoint.x-1)
			{
				movingLeft = false;
				transform.position = startingPoint + Vector3.left;
				CheckMovement();
				return;
			}
		}
		if(movingRight) {
			if(transform.position.x > startingPoint.x+1)
			{
				movingRight = false;
				transform.position = startingPoint + Vector3.right;
				CheckMovement();
				return;
			}
		}
	}

	public void TriggerPig()
	{
		// Ignored while moving and for the 4-second cooldown after arrival.
		if(!pigIsMoving)
		{
			if(inA) {
				moveToA = false;
				step = 0;
				MoveToB();
			}else {
				moveToA = true;
				step = AtoB.Length-1;
				MoveToA();
			}
			pigIsMoving = true;
		}
	}
	void MoveToB() {
		BooleanMoveTo(AtoB[step]);
		startingPoint = transform.position;
		rb.velocity = AtoB[step] * speed;
		RotatePig(AtoB[step]);
	}

	void MoveToA() {
		BooleanMoveTo(AtoB[step]*-1);
		startingPoint = transform.position;
		rb.velocity = AtoB[step] * speed * -1;
		RotatePig(AtoB[step]*-1);
	}
	IEnumerator PigCooldown() {
		yield return new WaitForSeconds(pigCooldown);
		pigIsMoving = false;
	}

	void BooleanMoveTo(Vector3 v) {
		if(v.z == 1)
		{
			movingUp = true;
		}else if(v.z == -1) {
			movingDown = true;
		}
		else if(v.x == 1) {
			movingRight = true;
		}
		else if(v.x == -1) {
			movingLeft = true;
		}
	}
	void RotatePig(Vector3 v) {
		if(v.x == 1) {
			transform.rotation = Quaternion.Euler(transform.rotation.x, 180, transform.rotation.z);
		}
		else if(v.x == -1) {
			transform.rotation = Quaternion.Euler (transform.rotation.x, 0, transform.rotation.z);
		}
		else if(v.z == 1) {
			transform.rotation = Quaternion.Euler (transform.rotation.x, 90, transform.rotation.z);
		}
		else if(v.z == -1) {
			transform.rotation = Quaternion.Euler (transform.rotation.x, -90, transform.rotation.z);
		}
	}
}
