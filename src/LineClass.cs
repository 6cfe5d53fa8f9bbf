/*
 * Upgrade levels for one line. Saved with the player data; each starts at 1.
 */
using UnityEngine;

[System.Serializable]
public class LineClass {
	public int rateLevel;
	public int reloadLevel;
	public int earningLevel;

	public LineClass () {
		rateLevel = 1;
		reloadLevel = 1;
		earningLevel = 1;
	}
}
