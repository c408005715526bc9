/*
 * Handles the level-end camera zoom. A single static instance records the player and the starting
 * size on level preparation and picks a target position by stage. DelayedZoomOnShip waits 1.2 s,
 * then ZoomOnShip parents the camera to the player and tweens its size, local position and X
 * rotation over 2 s.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Level zoom at the end of the level
/// </summary>
public class CameraLevelEndZoom : LevelComponent
{
    public static CameraLevelEndZoom instance;

    public float ZoomOffset;
    public AnimationCurve AnimationCurve;

    private const float PlayerStartPos = -8f;
    private const float PlayerEndPos = 1.5f;

    private PlayerController _player;
    private Vector3 _startPosition;
    private float _startCameraSize;

    private bool _levelEnded;
    private bool _cameraZoomRequested;

    Vector2 _w01_destinatePosition = new Vector2(1.25f, 5.75f);
    Vector2 _w02_destinatePosition = new Vector2(-.21f, 7.19f);

    public Vector2 DestinatePosition1 = new Vector2(.35f, -.4f);
    public Vector2 DestinatePosition2 = new Vector2(.35f, -.4f);
    public float DestinateCameraSize = 4.15f;

    // Use this for initialization
    void Awake()
    {
        // Keeps the first instance; a later one destroys its own GameObject.
        if(instance == null)
        {
            instance = this;
        } 
        else if(instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    protected override void OnPrepareLevel()
    {
        _player = FindObjectOfType<PlayerController>();
        _startCameraSize = GetComponent<Camera>().orthographicSize;

        // Stage 0 uses the first preset; every other stage uses the second.
        if (GameManager.instance.currentStage == 0)
        {
            DestinatePosition1 = _w01_destinatePosition;
        }
        else
        {
            DestinatePosition1 = _w02_destinatePosition;
        }
    }

    void Update()
    {
    }

    public void DelayedZoomOnShip()
    {
        Invoke("ZoomOnShip", 1.2f);
    }

    void ZoomOnShip()
    {        
        // Time scale is restored first, so the 2 s tweens run at normal speed.
        Time.timeScale = 1f;
        // With the player as parent, the local position tween below follows the ship.
        transform.parent = FindObjectOfType<PlayerController>().transform;
        _levelEnded = true;
        // CameraTransformManager is disabled while the tweens move the camera.
        GetComponent<CameraTransformManager>().enabled = false;


        float iTimeTween = 2f;

        Hashtable htOrtocam = new Hashtable();
        htOrtocam.Add("from", GetComponent<Camera>().orthographicSize);
        htOrtocam.Add("to", DestinateCameraSize);
        htOrtocam.Add("time", iTimeTween);
        htOrtocam.Add("easetype", iTween.EaseType.easeInOutSine);
        htOrtocam.Add("onupdate", "OnZoomValue");

        Hashtable htPosition = new Hashtable();            
        htPosition.Add("position", new Vector3(DestinatePosition1.x, DestinatePosition1.y, transform.position.z));
        htPosition.Add("islocal", true);
        htPosition.Add("time", iTimeTween);
        htPosition.Add("easetype", iTween.EaseType.easeInOutSine);

        
            
        Hashtable htRotation = new Hashtable();
        // Only the X rotation is tweened, linearly to 4.3 degrees.
        htRotation.Add("x", 4.3);
        htRotation.Add("time", iTimeTween);
        htRotation.Add("easetype", iTween.EaseType.linear);

            
        iTween.MoveTo(gameObject, htPosition);
        iTween.ValueTo(gameObject, htOrtocam);
        iTween.RotateTo(gameObject, htRotation);
            
    }

    void OnZoomValue(float value)
    {
        // iTween calls this on each update with the interpolated orthographic size.
        GetComponent<Camera>().orthographicSize = value;
    }

    public void ZoomCamera()
    {
        _cameraZoomRequested = true;
    }
}
