/*
 * Pans this object across the horizontal plane by touch while in build mode. A touch that starts
 * over no collider claims the scroll for its finger. Each move then either drags by the per-frame
 * screen delta or, inside a border strip, pushes at a fixed speed that stationary frames keep
 * applying. Screen vertical becomes world z, and every step is clamped by WorldGrid. On release, a
 * coroutine keeps moving along the last direction with decaying speed until it fades or a new
 * scroll starts.
 */
using DG.Tweening;
using UnityEngine;
using System;
using System.Collections;

public class DummyScroll : TouchHandler {

	//static stuff
	static DummyScroll instance;

	//private stuff
	private bool isScrolling;
	private bool scrollWhileStationary;
	private int finger;

	private Vector3 lastPosition;
	private Vector3 scrollDirection;
	private float scrollSpeed;

	private Transform mTransform;
	private Bounds screenEdgeLeft;
	private Bounds screenEdgeRight;
	private Bounds screenEdgeLower;
	private Bounds screenEdgeUpper;
	private Bounds screenMiddle;
	private float stationarySpeed = 25f;

	void Awake () {
		// IsOnScreenEdge reads the edge rectangles through this static reference.
		instance = this;

		mTransform = transform;

		// Edge rectangles are built once here from the screen size at that moment.
		SetScreenEdgeBounds();
	}

	#region GLOBAL

	public static void OnDraggedObjectToScreenEdge(GenericTouch touch, int fingerId) {
	}

	#endregion
	
	#region TOUCH

	protected override void OnBeganTouch(GenericTouch touch, int fingerId) {
		//check whether it is in a scrollable area
		if(GameController.InBuildMode && !isScrolling) {
			RaycastHit hit;
			// Only a touch whose ray hits no collider starts a scroll, and only one finger owns it
			// at a time.
			if(!Physics.Raycast(Camera.main.ScreenPointToRay(touch.position), out hit)) {
				isScrolling = true;
				finger = fingerId;
				lastPosition = touch.position;
			}
		}
	}

	protected override void OnMovedTouch(GenericTouch touch, int fingerId) {
		if(isScrolling && fingerId == finger) {
			if(IsOnScreenEdge(touch)) {
				// Negated: a touch in the left strip yields x -1, so the direction becomes +x.
				scrollDirection = GetScreenEdgeDirection(touch) * -1f;
				scrollSpeed = stationarySpeed;
				scrollWhileStationary = true;
			}
			else {
				// Older minus newer position: a finger moving 10 px right gives direction -x at
				// speed 10.
				scrollDirection = lastPosition - touch.position;
				scrollSpeed = scrollDirection.magnitude;
				scrollWhileStationary = false;
			}
			// Screen vertical moves to world z and y is cleared; normalizing afterwards leaves
			// speed alone to set distance, and a zero delta stays zero.
			scrollDirection.z = scrollDirection.y;
			scrollDirection.y = 0;
			scrollDirection = scrollDirection.normalized;
			Scroll();

			lastPosition = touch.position;
		}
	}

	protected override void OnStationaryTouch(GenericTouch touch, int fingerId) {
		if(isScrolling && scrollWhileStationary && fingerId == finger) {
			Scroll();
		}
	}

	protected override void OnCanceledTouch(GenericTouch touch, int fingerId) {
		OnEndedTouch(touch, fingerId);
	}

	protected override void OnEndedTouch(GenericTouch touch, int fingerId)	{
		if(isScrolling && fingerId == finger) {
			isScrolling = false;
			scrollWhileStationary = false; 

			StartCoroutine(StopSmoothRoutine());
		}
	}

	#endregion

	#region SCROLLING
	private void Scroll() {
		Vector3 movement = mTransform.position + scrollDirection * scrollSpeed * Time.deltaTime;
		mTransform.position = WorldGrid.GetPositionWithinBounds(movement, false);
	}

	private IEnumerator StopSmoothRoutine() {
		// Speed shrinks by 0.9 per frame; from the edge speed of 25 it drops below 0.01 after 75
		// frames.
		while(!isScrolling && scrollSpeed > 0.01f) {
			Scroll();
			yield return null;
			scrollSpeed *= 0.9f;
		}
	}
	#endregion
	
	private void SetScreenEdgeBounds() {
		float worldWidth = Screen.width;
		float worldHeight = Screen.height;
		float scrollOffset = worldHeight * 0.1f; //10% of the smaller screenside length

		screenEdgeLeft = new Bounds(new Vector3(scrollOffset/2, worldHeight/2, 0), new Vector3(scrollOffset, worldHeight, 0));
		screenEdgeRight = new Bounds (new Vector3(worldWidth-scrollOffset/2, worldHeight/2, 0), new Vector3(scrollOffset, worldHeight, 0));
		screenEdgeUpper = new Bounds (new Vector3(worldWidth/2, worldHeight-scrollOffset/2, 0), new Vector3(worldWidth, scrollOffset, 0));
		screenEdgeLower = new Bounds (new Vector3(worldWidth/2, scrollOffset/2, 0), new Vector3(worldWidth, scrollOffset, 0));
		screenMiddle = new Bounds (new Vector3(worldWidth/2, worldHeight/2, 0), new Vector3(worldWidth-scrollOffset*2, worldHeight-scrollOffset*2, 0));
	}

	//get the current scroll direction from the edges of the screen
	private Vector3 GetScreenEdgeDirection(GenericTouch touch) {
		Vector3 screenEdgeDirection = Vector3.zero;
		
		if(screenEdgeLeft.Contains(touch.position))
			screenEdgeDirection.x = -1;
		else if(screenEdgeRight.Contains(touch.position))
			screenEdgeDirection.x = 1;

		if(screenEdgeLower.Contains(touch.position))
			screenEdgeDirection.y = -1;
		else if(screenEdgeUpper.Contains(touch.position))
			screenEdgeDirection.y = 1;

		return screenEdgeDirection;
	}

	public static bool IsOnScreenEdge(GenericTouch touch) {
		if(instance != null && !instance.screenMiddle.Contains(touch.position))
			return true;

		return false;
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		instance = null;
	}
}
