/*
 * Plays the "animation" clip of this object's Spine skeleton once per _runAnim call. On
 * completion, ac freezes the skeleton on that clip's first frame and deactivates the object.
 */
using UnityEngine;

using Spine.Unity;


public class smokeCtr : MonoBehaviour {


 	SkeletonAnimation skl;

	public void _runAnim()
	{
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;
		skl.state.SetAnimation(0, "animation", false).Complete += ac;
	}


	void ac(Spine.TrackEntry trackEntry)
	{
		skl.AnimationState.Complete -= ac;

        // A time scale of 0 with the clip set again holds the skeleton on its first frame until
        // the next _runAnim.
        skl.timeScale = 0;
		skl.state.SetAnimation(0, "animation", false);

        gameObject.SetActive(false);
	}

}
