using UnityEngine;

using Spine.Unity;



/// <summary>
/// The mix-line monster (id 11): drawn on the cell ImMonster, it eats or steps once per move.
/// </summary>
public class monsterCtr : MonoBehaviour {

	public GameObject ImMonster;

 	SkeletonAnimation skl;

	/// <summary>
	/// mode 1 shows it pending on cell, 2 shows it placed there, 3 makes it act from ImMonster: it
	/// eats a neighbouring piece or steps to an empty neighbour (GameMixLine.monterCheck).
	/// </summary>
	public void cfMontster(GameObject cell, int mode)
	{
		if (mode < 3)
		{
			ImMonster = cell;
			gameObject.SetActive(true);
			transform.position = cell.transform.position;
			transform.localScale = Vector3.one * (mode == 1 ? 0.5f : 1f);
			_runAnim("idle", 9);
		}
		else
		{
			GameObject target = GameMixLine.instance.monterCheck(ImMonster);
			if (target != null)
			{
				ImMonster.GetComponent<SqrLineCtr>().getId(0, false);
				target.GetComponent<SqrLineCtr>().getId(0, false);
				target.GetComponent<SqrLineCtr>().Exist = true;
				target.GetComponent<SqrLineCtr>().getId(11, true);
			}
		}
	}

	/// <summary>
	/// Plays nameAnim with order as the renderer's sortingOrder; after "chet" it hides.
	/// </summary>
	public void _runAnim(string nameAnim, int order)
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		GetComponent<MeshRenderer>().sortingOrder = order;
		Spine.TrackEntry tr = skl.state.SetAnimation(0, nameAnim, nameAnim == "idle");
		if (nameAnim == "chet")
		{
			tr.Complete += ac;
		}
	}

	void ac(Spine.TrackEntry trackEntry)
	{
		gameObject.SetActive(false);
	}
}
