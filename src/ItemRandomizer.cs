/*
 * Spawns items inside a block area defined by the points list when the level component is enabled.
 * CalculateBoundries reduces the points to integer x and y bounds. toolbarTabIndex then picks one
 * of four modes: coin groups across the width, a full grid of items, one item at a random cell, or
 * one sinus power-up set up from the sinus fields. X positions add this object's world x to the
 * bounds, while y values use the bounds directly, and every spawned object is parented to this
 * transform.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemRandomizer : LevelComponent
{
    public Coin coinItem;
    /// <summary>
    /// Prefab for the grid, single and power-up modes; coin mode uses it only when coinItem is
    /// null.
    /// </summary>
    public GameObject item;    // could be coins, asteroids, powerupcubes etc.

	[Header("Initial shift X")]
    [Range(0, 10)]
    public int initXMin;    // how far to the right is the first object of the group on the x-axis
    public Enums.PowerUpType powerUpType;
    [Range(0, 10)]
    public int initXMax = 3;
    [Header("Number of coins in one group")]
    [Range(1, 5)]
    public int numOfCoinMin = 2;    // number of coins in one group
    [Range(1, 10)]
    public int numOfCoinMax = 5;

    [Header("Minimal horizontal gap")]
    [Range(0, 20)]
    public int minimalHorizontalGap = 6;    // how far by x-axis in blocks between next coin groups

    [Header("Sinus parameters")]
    [Range(0, 10)]
    public float sinMoveSpeed = 1f;
    [Range(0, 10)]
    public int sinAmplitude = 1;
    [Range(0, 10)]
    public float sinFrequency = 1f;
        
    [Header("Shape settings")]
    [Range(0.2f, 2f)]
    public float handleRadius = 0.5f;
    [Tooltip("If unchecked - there is possible to create shapes other than rectangle")]
    public bool blockAddingPoints = true;
    [Header("Points")]
    public List<Vector3Int> points = new List<Vector3Int>();

    /// <summary>
    /// These defaults are overwritten by CalculateBoundries before any mode reads them.
    /// </summary>
    private int vertMin;
	private int vertMax = 9;
    private int horizMin = -1;
    private int horizMax = -1;
    private int horizontalSize = -1;

    public int HorizontalSize{ get { return horizontalSize; } }
	public int HorizontalMin{ get { return horizMin; } }

	[HideInInspector]
    public int toolbarTabIndex;
    [HideInInspector]
    public string currentTab;
       
    /// <summary>
    /// Unity calls Reset when the component is added or reset in the editor; this seeds a square
    /// with corners (1,1) and (3,3).
    /// </summary>
    void Reset()
    {
        points = new List<Vector3Int>();
        points.Add(new Vector3Int(1, 1, 0));
        points.Add(new Vector3Int(1, 3, 0));
        points.Add(new Vector3Int(3, 3, 0));
        points.Add(new Vector3Int(3, 1, 0));
    }
	
	protected override void OnComponentEnable()
	{
        // Setting problems are only logged and spawning still runs; the bounds must be computed
        // before any mode uses them.
        CheckComponentSettings();
        CalculateBoundries();

        // Any index outside 0–3 spawns nothing.
        switch (toolbarTabIndex) {
            case 0:
                InstantiateCoins();
                break;
            case 1:
                FillWithItems();
                break;
            case 2:
                InstantiateOne();
                break;
            case 3:
                InstantiateSinusPowerUp();
                break;
        }
    }
	
	private void CheckComponentSettings()
    {
		if (item == null)
        {
			Debug.LogError("Brak prefaba!");
		}
		if (initXMax < initXMin)
        {
			Debug.LogError("InitXMin jest większe niż InitXMax!");
		}
		if (numOfCoinMax < numOfCoinMin)
        {
			Debug.LogError("numOfCoinMin jest większe niż numOfCoinMax!");
		}
	}

    private void CalculateBoundries()
    {
        // At least one point is needed, because an empty list throws on points[0].
        horizMin = points[0].x;
        horizMax = points[0].x;
        vertMin = points[0].y;
        vertMax = points[0].y;
        for (int i = 1; i < points.Count; i++)
        {
            if(points[i].x < horizMin)
            {
                horizMin = points[i].x; ;
            }
            if (points[i].x > horizMax)
            {
                horizMax = points[i].x; ;
            }
            if (points[i].y < vertMin)
            {
                vertMin = points[i].y; ;
            }
            if (points[i].y > vertMax)
            {
                vertMax = points[i].y; ;
            }
        }

        // Width in blocks between the outermost points; for example, x from 1 to 3 gives 2.
        horizontalSize = horizMax - horizMin; // szerokość obszaru
    }

    void InstantiateCoins()
    {
        // x is an offset from horizMin, stepped forward one coin group at a time.
        int x = 0;
        float levelBlockOffset = transform.position.x;
        while (x < horizontalSize){
            // Integer Random.Range excludes its upper bound, so the +1 lets initXMax and
            // numOfCoinMax be picked.
            int xShift = Random.Range(initXMin, initXMax + 1);
            int numOfCoins = Random.Range(numOfCoinMin, numOfCoinMax + 1);
			// The upper bound is excluded here, so vertMax is never picked; with rows 1 to 3, a
			// group lands on row 1 or row 2.
			int y = Random.Range(vertMin, vertMax);
            for (int i=0;i< numOfCoins;i++){
                // A coin past horizontalSize is skipped with a warning, so a group can be cut
                // short at the right edge.
                if (x + xShift + i <= horizontalSize)
                {
                    if (coinItem != null)
                    {
                        GetCoinFromPool(new Vector3(horizMin + levelBlockOffset + x + xShift + i, y, 0));
                    }else
                    {
                        Instantiate(item, new Vector3(horizMin + transform.position.x + x + xShift + i, y, 0), Quaternion.identity, transform);
                    }
                }else
                {
                    Debug.LogWarning("Nie tworzę monetki... coś jest poza zasięgiem");
                }
            }
            // Example: a shift of 2, 3 coins and a gap of 6 move x on by 11 for the next group.
            x += xShift + numOfCoins + minimalHorizontalGap;
        }
    }

    private void GetCoinFromPool(Vector3 pos)
    {
        Coin coin = coinItem.GetPooledInstance<Coin>();
        if (coin != null)
        {
            coin.SetParameters(pos, transform, true);
           
        }else
        {
            Debug.Log("Problem z pobranie coina z pool");
        }
    }

    void FillWithItems()
    { //wypelnia obszar przedmiotami
        // Covers x from the rounded left edge up to, but not including, the right edge, and y from
        // vertMin up to, but not including, vertMax. For example, bounds 1..3 on both axes at
        // world x 0 give 4 items.
        for (int i = Mathf.RoundToInt(transform.position.x + horizMin); i < Mathf.RoundToInt(transform.position.x + horizMax); i++)
        {// for x axis
            for (int j = vertMin; j < vertMax; j++)
            {
                Instantiate(item, new Vector3(i, j, 0), Quaternion.identity, transform);
            }
        }
    }

    void InstantiateOne()
    {
		int y = Random.Range (vertMin, vertMax);
		// The upper bound is excluded, so the rightmost column and the top row are never chosen.
		int x = Random.Range (Mathf.RoundToInt (transform.position.x + horizMin), Mathf.RoundToInt (transform.position.x + horizMax));
        Instantiate(item, new Vector3(x, y, 0), Quaternion.identity, transform);

    }

	void InstantiateSinusPowerUp()
	{ 
		int y = Random.Range (vertMin, vertMax);
		int x = Random.Range (Mathf.RoundToInt (transform.position.x + horizMin), Mathf.RoundToInt (transform.position.x + horizMax));

		// Row 0 and row 8 are each moved one row inward before spawning.
		if (y == 0) {
			y++;
		}

		if (y == 8) {
			y--;
		}

		GameObject powerUp = Instantiate(item, new Vector3(x, y, 0), Quaternion.identity, transform);
		// The item prefab must carry a SinusPowerUp; otherwise GetComponent returns null and this
		// call throws.
		powerUp.GetComponent<SinusPowerUp> ().SetValues (powerUpType, sinMoveSpeed, sinAmplitude, sinFrequency);

	}

}
