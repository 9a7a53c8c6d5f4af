using System;

/// <summary>
/// Two whole numbers, e.g. an inclusive range from Left to Right.
/// </summary>
[Serializable]
public struct IntPair
{
	public int Left;
	public int Right;

	public IntPair(int _left, int _right)
	{
		Left = _left;
		Right = _right;
	}
}
