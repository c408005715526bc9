/*
 * Snaps 2D positions to a grid with separate cell width and height. An optional offset shifts the
 * x grid lines.
 */
using UnityEngine;

/// <summary> 
/// A class to convert arbitrary positions to the nearest grid intersections.
/// </summary>
public class GridHelper
{
	public float CellWidth;
	public float CellHeight;

	public GridHelper(float cellWidth, float cellHeight)
	{
		CellWidth = cellWidth;
		CellHeight = cellHeight;
	}

	public Vector2 NearestField(Vector2 position, float offset = 0f)
	{
		return new Vector2()
		{
			y = Mathf.Round(NearestMultipleOf(CellHeight, position.y)),
			x = NearestMultipleOf(CellWidth, position.x, offset)
		};
	}

	/// <summary>
	/// Returns the nearer of the two offset multiples on either side of value, with ties going to
	/// the higher one. Example: multiple 2, offset 0.5 and value 3.2 give bounds 2.5 and 4.5, so
	/// the result is 2.5.
	/// </summary>
	public float NearestMultipleOf(float multipleOfNumber, float value, float offset = 0f)
	{
		float lowerBoundary = Mathf.Floor((value - offset) / multipleOfNumber);
		float higherBoundary = lowerBoundary + 1;

		lowerBoundary *= multipleOfNumber;
		lowerBoundary += offset;

		higherBoundary *= multipleOfNumber;
		higherBoundary += offset;

		if (value - lowerBoundary < higherBoundary - value)
			return lowerBoundary;
		else
			return higherBoundary;
	}
}
