/*
 * In-scene level prefab editor that also runs in edit mode. A selected prefab becomes a follower
 * that tracks the mouse, snapped to the grid when SnapToGrid is set. Depending on Mode, a left
 * click places the follower into PrefabsContainer, picks up and re-places an existing piece, or
 * deletes the piece under the cursor. Placed pieces get an EditorPrefabFlag, which is how later
 * picks find their root object. The static helpers measure a prefab's horizontal extent, and
 * GetPrefabWidth is also used by the simulation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using System.Linq;

[ExecuteInEditMode]
public class PrefabEditor : MonoBehaviour 
{
	public GameObject PrefabToInsert;

	[HideInInspector]
	public Transform PrefabsContainer { get; set; }

	/// <summary>
	/// Mode seen in the previous frame; a difference means the mode changed and the follower must
	/// be discarded.
	/// </summary>
	private EditorMode _previousFrameMode;
	private EditorMode _mode = EditorMode.Insert;
	[HideInInspector]
	public EditorMode Mode
	{
		get
		{
			return _mode;
		}
		set
		{
			_mode = value;
		}
	}
		
	public bool SnapToGrid = true;

	public float VerticalCellWidth = 1f;

	private GridHelper _gridHelper;
	/// <summary>
	/// Built on first access, so Update can set CellWidth even before Start has run.
	/// </summary>
	private GridHelper GridHelper
	{
		get
		{
			if (_gridHelper == null) 
			{
				_gridHelper = new GridHelper (VerticalCellWidth, 1f);
			}

			return _gridHelper;
		}
	}

	/// <summary>
	/// Prefab asset last accepted by OnValidate; comparing it with PrefabToInsert detects a new
	/// selection.
	/// </summary>
	private GameObject _validatedPrefabToInsert;
	/// <summary>
	/// Live object following the mouse: a fresh instance in Insert mode or the picked-up piece in
	/// Edit mode; null when nothing follows.
	/// </summary>
	private GameObject _instanitiatedPrefabToInsert;

	void Start()
	{
		PrefabsContainer = transform.GetChild (0);
		Mode = EditorMode.Insert;
		_gridHelper = new GridHelper (VerticalCellWidth, 1f);
		Messenger.AddListener ("SimulationStarted", DestroyFollowingGameobject);
	}

	void Update ()
	{
		// Copied every frame so inspector edits to VerticalCellWidth apply immediately.
		GridHelper.CellWidth = VerticalCellWidth;
		PrefabFollowTheMouse();
		HandleScrollInput ();
		HandleModeChange ();

		if (Mode == EditorMode.Insert) 
		{
			HandleInsertInput ();
		} 
		else if (Mode == EditorMode.Edit)
		{
			HandleEditInput ();
		}
		else if (Mode == EditorMode.Remove)
		{
			HandleRemoveInput ();
		}
	}

	void HandleModeChange()
	{
		if (Mode != _previousFrameMode)
		{
			DestroyFollowingGameobject ();
		}

		_previousFrameMode = Mode;
	}

	private void LateUpdate ()
	{
		UpdateGameViewFocus ();
	}

	void HandleScrollInput()
	{
		float scrollValue = Input.GetAxis ("Mouse ScrollWheel") * 6;
		// The container's x is clamped to at most 0: from x -1 a scroll of 0.1 (times 6 is 0.6)
		// gives -0.4, but from -0.3 it would reach 0.3 and is clamped to 0.
		float newPosition = PrefabsContainer.position.x + scrollValue <= 0 ? PrefabsContainer.position.x + scrollValue : 0;
		PrefabsContainer.position = new Vector3 (newPosition, PrefabsContainer.position.y, PrefabsContainer.position.z);
	}

	void HandleEditInput()
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			// The first click picks up the flagged root under the cursor, leaving nothing selected
			// if there is none; the next click drops it back into the container.
			if (PrefabToInsert == null) 
			{
				GameObject pickedUpObject = FindObjectUnderMouseCursor ();
				_instanitiatedPrefabToInsert = pickedUpObject;
				PrefabToInsert = pickedUpObject;
			} 
			else 
			{
				PlacePrefab ();
				PrefabToInsert = null;
			}
		}
	}

	void HandleInsertInput ()
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			// Skips the click that only gave the game view focus; see _canPlacePrefabs.
			if (_instanitiatedPrefabToInsert == null || !_canPlacePrefabs) 
			{
				return;
			}

			// The follower goes to the container, then a fresh copy of the same prefab becomes the
			// follower so the player can keep placing.
			PlacePrefab ();
			InstanitiateSelectedPrefab ();
		}

		if (Input.GetMouseButtonDown (1))
		{
			DestroyFollowingGameobject ();
		}
	}

	void DestroyFollowingGameobject()
	{
		// Clearing _validatedPrefabToInsert lets OnValidate spawn a follower again even if the
		// same prefab is reselected.
		if (PrefabToInsert != null)
		{
			Destroy (_instanitiatedPrefabToInsert.gameObject);
			_validatedPrefabToInsert = null;
			PrefabToInsert = null;
		}
	}

	void HandleRemoveInput()
	{
		if (Input.GetMouseButtonDown (0)) 
		{
			GameObject objectUnderCursor = FindObjectUnderMouseCursor ();

			if (objectUnderCursor != null) 
			{
				Destroy (objectUnderCursor);
			}
		}
	}

	GameObject FindObjectUnderMouseCursor()
	{
		// The mouse is projected onto the z = 0 plane before bounds are tested.
		Vector3 mouseWorldPosition = GetWorldPositionOnPlane (Input.mousePosition, 0);

		// The scan includes the container itself; the first transform whose renderer or collider
		// bounds contain the point wins.
		Transform[] allDescendants = PrefabsContainer.GetComponentsInChildren<Transform>();
		GameObject objectUnderCursor = null;

		foreach (Transform transform in allDescendants)
		{
			Renderer childRenderer = transform.GetComponent<Renderer> ();

			if (childRenderer != null)
			{
				if (childRenderer.bounds.Contains (mouseWorldPosition))
				{
					objectUnderCursor = transform.gameObject;
					break;
				}
			}

			Collider2D childColider = transform.GetComponent<Collider2D> ();

			if (childColider != null) 
			{
				if (childColider.bounds.Contains (mouseWorldPosition))
				{
					objectUnderCursor = transform.gameObject;
					break;
				}
			}
		}

		if (objectUnderCursor != null) 
		{
			// A hit is mapped up to the nearest EditorPrefabFlag so the whole placed piece is
			// returned; a hit without one yields null.
			EditorPrefabFlag editorPrefabFlag = objectUnderCursor.GetComponentInParent<EditorPrefabFlag> ();

			if (editorPrefabFlag != null)
			{
				return editorPrefabFlag.gameObject;
			}
		}

		return null;
	}

	void PlacePrefab()
	{
		// The flag is added once so the piece can later be picked in Edit or Remove mode; nulling
		// the reference stops it following the mouse.
		_instanitiatedPrefabToInsert.transform.SetParent (PrefabsContainer);
		if (_instanitiatedPrefabToInsert.GetComponent<EditorPrefabFlag> () == null)
			_instanitiatedPrefabToInsert.AddComponent<EditorPrefabFlag> ();
		_instanitiatedPrefabToInsert = null;
	}

	/// <summary>
	/// Runs on inspector changes: in Insert mode, a first or changed PrefabToInsert spawns a
	/// follower; in other modes the selection is cleared.
	/// </summary>
	void OnValidate() 
	{
		if (_validatedPrefabToInsert == null && Mode == EditorMode.Insert) //Wywoluje gdy pierwszy raz dodajemy prefaba
		{
			_validatedPrefabToInsert = PrefabToInsert;
			InstanitiateSelectedPrefab ();
		}
		else if (_validatedPrefabToInsert != PrefabToInsert && Mode == EditorMode.Insert) 
		{
			_validatedPrefabToInsert = PrefabToInsert;
			InstanitiateSelectedPrefab ();
		}

		if (Mode != EditorMode.Insert) 
		{
			PrefabToInsert = null;
		} 
	}

	void InstanitiateSelectedPrefab()
	{
		if (_validatedPrefabToInsert != null) 
		{
			if (_instanitiatedPrefabToInsert != null) 
			{
				Destroy (_instanitiatedPrefabToInsert.gameObject);
			}

			_instanitiatedPrefabToInsert = Instantiate (_validatedPrefabToInsert);
			// Parented to the editor rather than the container, so it is not picked or measured
			// until it is placed.
			_instanitiatedPrefabToInsert.transform.SetParent (transform);
		}
	}

	void PrefabFollowTheMouse()
	{
		if (_instanitiatedPrefabToInsert == null) return;
		
		Vector3 mousePositionToWorldPosition = GetWorldPositionOnPlane (Input.mousePosition, 0);

		if (SnapToGrid) 
		{
			// The offset keeps the grid aligned with the scrolled container: x -2.5 with cell
			// width 1 gives -0.5, since C# % keeps the dividend's sign.
			_instanitiatedPrefabToInsert.transform.position = _gridHelper.NearestField (mousePositionToWorldPosition, PrefabsContainer.position.x % VerticalCellWidth);
		} 
		else 
		{
			_instanitiatedPrefabToInsert.transform.position = mousePositionToWorldPosition;
		}
	}

	public void SetEditedPrefab (GameObject prefab)
	{
		// The current container is destroyed, and the given prefab becomes the container at the
		// origin under the editor.
		Destroy (PrefabsContainer.gameObject);
		PrefabsContainer = prefab.transform;
		prefab.transform.SetParent (transform);
		prefab.transform.position = Vector3.zero;
	}

	/// <summary>
	/// Returns the rightmost world x reached by any descendant: its position plus half its renderer
	/// width, or the full width for a tilemap renderer. A sprite at x 3 with width 2 gives 4;
	/// starting from 0 keeps the result from going negative.
	/// </summary>
	public static float GetPrefabWidth (GameObject prefab)
	{
		Transform[] allDescendants = prefab.GetComponentsInChildren<Transform>();

		float maxWidth = 0;

		foreach (Transform transform in allDescendants)
		{
			Renderer childRenderer = transform.GetComponent<Renderer> ();

			float childWidthOffset = transform.position.x;

			if (childRenderer != null) 
			{
				if (childRenderer is UnityEngine.Tilemaps.TilemapRenderer ) 
				{
					childWidthOffset += childRenderer.bounds.size.x;
				} 
				else 
				{
					
					childWidthOffset += childRenderer.bounds.size.x / 2;
				}
			}

			if (childWidthOffset > maxWidth) 
			{
				maxWidth = childWidthOffset;
			}
		}

		return maxWidth;
	}

	/// <summary>
	/// Combines per-transform min and max x from non-tilemap, non-particle renderers, non-tilemap
	/// colliders, occupied tilemap cells and ItemRandomizer point x values, the last two offset by
	/// the transform's x. Sentinel starts let a transform with none of these contribute nothing; if
	/// no transform contributes, the result stays MaxValue and MinValue.
	/// </summary>
	public static PrefabBounds GetPrefabBounds (GameObject prefab)
	{
		Transform[] allDescendants = prefab.GetComponentsInChildren<Transform>();

		float minPrefabPosition = float.MaxValue;
		float maxPrefabPosition = float.MinValue;

		foreach (Transform transform in allDescendants)
		{
			float minTransformPosition = float.MaxValue;
			float maxTransformPosition = float.MinValue;

			Renderer childRenderer = transform.GetComponent<Renderer> ();

			if (childRenderer != null && !(childRenderer is UnityEngine.Tilemaps.TilemapRenderer) && !(childRenderer is UnityEngine.ParticleSystemRenderer)) 
			{
				minTransformPosition = childRenderer.bounds.min.x ;
				maxTransformPosition = childRenderer.bounds.max.x;
			}

			Collider2D collider = transform.GetComponent<Collider2D>();

			if (collider != null && !(collider is UnityEngine.Tilemaps.TilemapCollider2D))
			{
				if (minTransformPosition > collider.bounds.min.x) 
				{
					minTransformPosition = collider.bounds.min.x ;
				}

				if (maxTransformPosition < collider.bounds.max.x) 
				{
					maxTransformPosition = collider.bounds.max.x;
				}
			}

			Tilemap testTilemap = transform.GetComponent<Tilemap> ();

			if (testTilemap != null)
			{
				PrefabBounds tilemapBounds = GetTilesBounds (testTilemap);

				if (minTransformPosition > transform.position.x + tilemapBounds.LeftBound) 
				{
					minTransformPosition = transform.position.x + tilemapBounds.LeftBound;
				}

				if (maxTransformPosition < transform.position.x + tilemapBounds.RightBound) 
				{
					maxTransformPosition = transform.position.x + tilemapBounds.RightBound;
				}

			}

			ItemRandomizer itemRandomizer = transform.GetComponent<ItemRandomizer> ();

			if (itemRandomizer != null)
			{
				int min = itemRandomizer.points.Min(p=> p.x);
				int max = itemRandomizer.points.Max(p=> p.x);

				if (minTransformPosition > transform.position.x + min) 
				{
					minTransformPosition = transform.position.x + min;
				}

				if (maxTransformPosition < transform.position.x + max) 
				{
					maxTransformPosition = transform.position.x + max;
				}

			}

			if (minTransformPosition < minPrefabPosition) 
			{
				minPrefabPosition = minTransformPosition;
			}

			if (maxTransformPosition > maxPrefabPosition) 
			{
				maxPrefabPosition = maxTransformPosition;
			}
		}

		return new PrefabBounds 
		{
			LeftBound = minPrefabPosition,
			RightBound = maxPrefabPosition
		};
	}

	/// <summary>
	/// Finds the first and last occupied columns in layer z = 0 by scanning in from each side.
	/// Results are in cells, with the right bound one past the last column: tiles in columns 2 to 4
	/// give 2 and 5. An empty map returns the sentinels, so it loses every min and max comparison.
	/// </summary>
	static PrefabBounds GetTilesBounds (UnityEngine.Tilemaps.Tilemap tilemap)
	{
		float? leftBound = null;
		float? rightBound = null;

		BoundsInt bounds = tilemap.cellBounds;

		for (int x = bounds.xMin; x < bounds.xMax; x++)
		{
			for (int y = bounds.yMin; y < bounds.yMax; y++)
			{
				TileBase tile = tilemap.GetTile (new Vector3Int (x, y, 0));
				if (tile != null) 
				{
					leftBound = x;
					break;
				}
			}

			if (leftBound != null) 
			{
				break;
			}
		}

		// xMax is one past the cell range, so the first pass finds no tile.
		for (int x = bounds.xMax; x >= bounds.xMin; x--)
		{
			for (int y = bounds.yMin; y < bounds.yMax; y++)
			{
				TileBase tile = tilemap.GetTile (new Vector3Int (x, y, 0));
				if (tile != null) 
				{
					rightBound = x + 1;
					break;
				}
			}

			if (rightBound != null) 
			{
				break;
			}
		}

		return new PrefabBounds 
		{
			LeftBound = leftBound ?? float.MaxValue,
			RightBound = rightBound ?? float.MinValue
		};
	}

	/// <summary>
	/// Intersects the camera ray through the screen point with the plane at depth z.
	/// </summary>
	public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z) 
	{
		Ray ray = Camera.main.ScreenPointToRay (screenPosition);
		Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
		float distance;
		xy.Raycast (ray, out distance);
		return ray.GetPoint (distance);
	}

	private bool _hasFocus;
	private bool _hadFocusInPreviousFrame;
	/// <summary>
	/// True only once focus has lasted past one LateUpdate, so a click that arrives with the focus
	/// gain does not place anything.
	/// </summary>
	bool _canPlacePrefabs
	{
		get
		{
			return _hasFocus && _hadFocusInPreviousFrame;
		}
	}

	void OnApplicationFocus (bool hasFocus)
	{
		_hasFocus = hasFocus;

		// Regaining focus resets the flag; UpdateGameViewFocus sets it again in the next
		// LateUpdate.
		if (_hasFocus) 
		{
			_hadFocusInPreviousFrame = false;
		}
	}

	void UpdateGameViewFocus()
	{
		if (!_hadFocusInPreviousFrame && _hasFocus) 
		{
			_hadFocusInPreviousFrame = true;
		}
	}
}
