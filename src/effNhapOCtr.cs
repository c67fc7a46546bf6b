using UnityEngine;

using Spine.Unity;



public class effNhapOCtr : MonoBehaviour {

 	SkeletonAnimation skl;

	/// <summary>
	/// Plays the merge effect of number num ("1", "2", ...), then hides.
	/// </summary>
	public void _runAnim(int num)
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		skl.state.SetAnimation(0, "" + num, false).Complete += ac;
	}

	void ac(Spine.TrackEntry trackEntry)
	{
		skl.timeScale = 0;
		gameObject.SetActive(false);
	}
}
