/*
 * Play-tests editor content. Pressing S toggles a run in which either a copy of the edited
 * container or a row of OtherPrefabs spawns at x 30 and scrolls left at the level speed. During a
 * run the editor camera and editor are hidden and the simulation container is shown. Once the
 * content has passed, the level is finished and the editor view returns 2 s later, or with
 * Repeating set a new run starts at once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PrefabEditorSimulation : MonoBehaviour 
{
	private const float SimulationSpawnPointX = 30;

	public float SimulationSpeed = 8;

	public bool Repeating;

	public SimulationMode SimulationMode;

	public MultiplePrefabsMode MultiplePrefabsOrder;

	public GameObject[] OtherPrefabs = new GameObject[] { };

	bool _simulationRunning;

	float _simulationPrefabWidth;
	float _allSimulationPrefabsWidth;

	GameObject _simulatedPrefab;
	List<GameObject> _simulatedPrefabs;

	GameObject _simulationContainer;

	public Camera _editorCamera;

	private PrefabEditor _prefabEditor;
	private LevelManager _levelManager;
	private LevelSpeedManager _speedManager;

	void Start()
	{
		_prefabEditor = FindObjectOfType<PrefabEditor> ();
		_levelManager = FindObjectOfType<LevelManager> ();
		_speedManager = FindObjectOfType<LevelSpeedManager> ();
		_simulationContainer = transform.GetChild (0).gameObject;

		_simulationContainer.SetActive (true); // potrzebne zeby obiekty wewn meganiku serdeczego byly skladowe do lvl managera
		_simulationContainer.SetActive (false);
	}
	
	void Update()
	{
		if (Input.GetKeyDown (KeyCode.S)) 
		{
			StartStopSimulation ();
		}

		if (_simulationRunning) 
		{
			if (SimulationMode == SimulationMode.SinglePrefab) 
			{
				UpdateSinglePrefabSimulation ();
			} 
			else if (SimulationMode == SimulationMode.MultiplePrefabs) 
			{
				UpdateMultiplePrefabSimulation ();
			}
		}
	}

	void UpdateSinglePrefabSimulation()
	{
		_simulatedPrefab.transform.Translate (Vector3.left * _speedManager.LevelSpeed * Time.deltaTime );

		// The run ends once the copy passes 8 units beyond its measured width left of 0; a width
		// of 40 ends it below x -48.
		if (_simulatedPrefab.transform.position.x < -(_simulationPrefabWidth + 8)) 
		{
			StopSimulation ();

			if (Repeating) 
			{
				StartSimulation ();
			}
		}
	}

	void UpdateMultiplePrefabSimulation()
	{
		foreach (GameObject prefab in _simulatedPrefabs) 
		{
			prefab.transform.Translate (Vector3.left * _speedManager.LevelSpeed * Time.deltaTime);
		}

		// The first prefab is the leftmost, so the run ends when it passes the combined width plus
		// 8.
		GameObject firstSimulatedPrefab = _simulatedPrefabs.First ();

		if (firstSimulatedPrefab.transform.position.x < -(_allSimulationPrefabsWidth + 8)) 
		{
			StopSimulation ();

			if (Repeating) 
			{
				StartSimulation ();
			}
		}
	}

	public void StartStopSimulation()
	{
		if (!_simulationRunning) 
		{
			StartSimulation ();
		} 
		else 
		{
			StopSimulation ();
		}
	}

	public void StartSimulation()
	{
		// Cancels a pending restore from an earlier stop so a quick restart keeps the editor
		// hidden.
		CancelInvoke ("StopSimulationAfterPlayerMovementEnd");
		_simulationRunning = true;

		if (SimulationMode == SimulationMode.SinglePrefab) 
		{
			StartSinglePrefabSimulation ();
		} 
		else if (SimulationMode == SimulationMode.MultiplePrefabs) 
		{
			StartMultiplePrefabsSimulation ();
		}

		_editorCamera.gameObject.SetActive (false);
		_simulationContainer.SetActive (true);
		_prefabEditor.gameObject.SetActive (false);

		// PrefabEditor listens for this message to destroy its mouse follower.
		Messenger.Broadcast ("SimulationStarted");
	}

	void StopSimulation()
	{
		if (SimulationMode == SimulationMode.SinglePrefab) 
		{
			StopSinglePrefabSimulation ();
		} 
		else if (SimulationMode == SimulationMode.MultiplePrefabs) 
		{
			StopMultiplePrefabsSimulation ();
		}

		_simulationRunning = false;

		// Restoring the editor view is deferred by 2 s after the level is finished.
		_levelManager.Finish ();

		//mega potworny hack
		Invoke ("StopSimulationAfterPlayerMovementEnd",2f);
	}

	void StopSimulationAfterPlayerMovementEnd ()
	{
		_editorCamera.gameObject.SetActive (true);
		_simulationContainer.SetActive (false);
		_prefabEditor.gameObject.SetActive (true);
	}

	void StartSinglePrefabSimulation ()
	{
		_simulatedPrefab = Instantiate (_prefabEditor.PrefabsContainer.gameObject);
		_simulatedPrefab.transform.SetParent (_simulationContainer.transform);
		// Zeroing first leaves y and z at 0, so only x takes the spawn value.
		_simulatedPrefab.transform.position = Vector3.zero;
		_simulatedPrefab.transform.position = new Vector3 (SimulationSpawnPointX, _simulatedPrefab.transform.position.y, _simulatedPrefab.transform.position.z);
		// Measured after the move, and GetPrefabWidth reads world x, so the width includes the
		// 30-unit spawn offset.
		_simulationPrefabWidth = PrefabEditor.GetPrefabWidth (_simulatedPrefab);
	}

	void StopSinglePrefabSimulation ()
	{
		Destroy (_simulatedPrefab.gameObject);
	}

	/// <summary>
	/// Lays the prefabs end to end from x 30: each is centred at the running spawn point plus half
	/// its width, then the spawn point advances by that width. Widths 10 and 6 put the centres at
	/// 35 and 43 and give a total of 16.
	/// </summary>
	void StartMultiplePrefabsSimulation ()
	{
		_simulatedPrefabs = new List<GameObject> ();
	
		float prefabsSpawnPoint = SimulationSpawnPointX;
		_allSimulationPrefabsWidth = 0;

		List<GameObject> prefabsOrder = MultiplePrefabsOrder == MultiplePrefabsMode.Random ? 
			OtherPrefabs.Shuffle() : OtherPrefabs.ToList();

		foreach (GameObject prefab in prefabsOrder) 
		{
			GameObject instantiatedPrefab = Instantiate(prefab);
			instantiatedPrefab.transform.SetParent (_simulationContainer.transform);

			// Measured at the instantiated position, before the prefab is moved to its slot.
			float prefabWidth = PrefabEditor.GetPrefabWidth(instantiatedPrefab);
			instantiatedPrefab.transform.position = new Vector3 (prefabsSpawnPoint + prefabWidth / 2, instantiatedPrefab.transform.position.y, instantiatedPrefab.transform.position.z);

			prefabsSpawnPoint += prefabWidth;
			_allSimulationPrefabsWidth += prefabWidth;

			_simulatedPrefabs.Add (instantiatedPrefab);
		}
	}

	void StopMultiplePrefabsSimulation ()
	{
		foreach (GameObject prefab in _simulatedPrefabs) 
		{
			Destroy (prefab.gameObject);
		}
	}
}
