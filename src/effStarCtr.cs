using UnityEngine;

using Spine.Unity;



public class effStarCtr : MonoBehaviour {

 	SkeletonAnimation skl;

	/// <summary>
	/// Plays the blast of merged 7s: the small one on the first merge of a chain, else the big
	/// one; then hides.
	/// </summary>
	public void _runAnim(bool first)
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		skl.state.SetAnimation(0, first ? "small" : "big", false).Complete += ac;
	}

	void ac(Spine.TrackEntry trackEntry)
	{
		skl.timeScale = 0;
		gameObject.SetActive(false);
	}
}
