using UnityEngine;



// TODO(issue 7): behaviour.
public class blockHoldTrigCtr : MonoBehaviour {

	public int Exist;
	public int _blockCur;
	public int _ncl;
	public GameObject[] arActChild;

	public void createBlockH(int id, int colo) { }
	public void rotaBlock() { }
	public void setReturnB(int mode) { }
}
