using UnityEngine;

using Spine.Unity;



public class effComboCtr : MonoBehaviour {

 	SkeletonAnimation skl;

	/// <summary>
	/// Plays the combo effect for count chained merges ("combo2", ...). Coins above 0 are paid
	/// into _COIN and shown.
	/// </summary>
	public void _runAnim(int count, int coins)
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		skl.state.SetAnimation(0, "combo" + count, false).Complete += ac;
		if (coins > 0)
		{
			PopupCtr2.instan.showEffCoin(coins, 0, true);
		}
	}

	void ac(Spine.TrackEntry trackEntry)
	{
		skl.timeScale = 0;
		gameObject.SetActive(false);
	}
}
