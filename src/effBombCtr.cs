using UnityEngine;

using Spine.Unity;



public class effBombCtr : MonoBehaviour {

 	SkeletonAnimation skl;

	/// <summary>
	/// Plays the bomb booster's blast of that mode ("trigon", "endless"), then hides.
	/// </summary>
	public void _runAnim(string mode)
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		skl.state.SetAnimation(0, mode, false).Complete += ac;
	}

	void ac(Spine.TrackEntry trackEntry)
	{
		skl.timeScale = 0;
		gameObject.SetActive(false);
	}
}
