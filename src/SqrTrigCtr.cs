using UnityEngine;



// TODO(issue 7): behaviour.
public class SqrTrigCtr : MonoBehaviour {

	public int COL;
	public int chanLe;

	public void setConfigSqr(int colo) { }
	public void chActBong() { }
}
