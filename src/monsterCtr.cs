using UnityEngine;



// TODO(issue 8): behaviour.
public class monsterCtr : MonoBehaviour {

	public GameObject ImMonster;

	public void cfMontster(GameObject cell, int mode) { }
	public void _runAnim(string nameAnim, int order) { }
}
