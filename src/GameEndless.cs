using UnityEngine;



/// <summary>
/// The endless mode's controller: only what the other scripts read of it (its tile sprites).
/// The endless game itself is not part of these scripts.
/// </summary>
public class GameEndless : MonoBehaviour {

	public static GameEndless instance;

	public Sprite[] imSqr;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}
}
