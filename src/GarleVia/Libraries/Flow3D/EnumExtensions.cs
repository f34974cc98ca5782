/*
 * Adds helpers to the grid's Direction enum: testing opposite pairs, turning a quarter clockwise
 * (Left→Top→Right→Bottom), and converting to a Unity unit vector. Any value other than the four
 * sides maps to Unknown or to the zero vector.
 */
using UnityEngine;

namespace GarleVia.Libraries.Flow3D
{
	public static class EnumExtensions
	{
		public static bool IsOpposite(this Direction direction, Direction other)
		{
			return direction == Direction.Bottom && other == Direction.Top
				|| direction == Direction.Top && other == Direction.Bottom
				|| direction == Direction.Left && other == Direction.Right
				|| direction == Direction.Right && other == Direction.Left;
		}

		public static Direction GetDirectionClockwise(this Direction direction)
		{
			switch (direction)
			{
				case Direction.Left: return Direction.Top;
				case Direction.Top: return Direction.Right;
				case Direction.Right: return Direction.Bottom;
				case Direction.Bottom: return Direction.Left;
				default: return Direction.Unknown;
			}
		}

		/// <summary>
		/// Top maps to +y (Vector3.up), although grid y grows toward Bottom.
		/// </summary>
		public static Vector3 AsVector3(this Direction direction)
		{
			switch (direction)
			{
				case Direction.Left: return Vector3.left;
				case Direction.Top: return Vector3.up;
				case Direction.Right: return Vector3.right;
				case Direction.Bottom: return Vector3.down;
				default: return Vector3.zero;
			}
		}
	}

}
