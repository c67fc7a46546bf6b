/*
 * Plays a mode-specific Spine clip and, when it completes, opens that mode through
 * PopupCtr2.instan.okLoadGame. Values of sw from 0 to 5 each map to one named clip. Any other
 * value starts no clip and attaches no completion handler.
 */
using UnityEngine;

using Spine.Unity;



public class spinRandomCtr : MonoBehaviour {

 	SkeletonAnimation skl;

    private int _sw;


	public void _runAnim(int sw)
	{
		
		skl = GetComponent<SkeletonAnimation>();
		skl.timeScale = 1;

		switch(sw)
		{
			case 0:
				skl.state.SetAnimation(0, "endless", false).Complete += ac;
				break;
			case 1:
				skl.state.SetAnimation(0, "puzzle", false).Complete += ac;
				break;
			case 2:
				skl.state.SetAnimation(0, "merge", false).Complete += ac;
				break;
			case 3:
				skl.state.SetAnimation(0, "trigon", false).Complete += ac;
				break;
            case 4:
                skl.state.SetAnimation(0, "mixline", false).Complete += ac;
                break;
            case 5:
                skl.state.SetAnimation(0, "match3", false).Complete += ac;
                break;
		}

        // _sw is stored so the completion handler, which only receives the track entry, knows
        // which mode to load.
        _sw = sw;
       
	}


	void ac(Spine.TrackEntry trackEntry)
	{
      

		PopupCtr2.instan.okLoadGame(_sw);

        skl.AnimationState.Complete -= ac;

        // After loading is triggered, the skeleton is frozen on the first frame of "endless" and
        // the object is hidden.
        skl.timeScale = 0;
		skl.state.SetAnimation(0, "endless", false);

        gameObject.SetActive(false);
	}


}
