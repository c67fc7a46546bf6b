using UnityEngine;



// TODO(issue 9): behaviour.
public class SqrMatch3 : MonoBehaviour {

	public int ID, Lev, LevBg, X, Y;
	public bool Check, UseOk;
	public GameObject obUiSqr;

	public void timVaXetSqrUi(bool take) { }
	public void configSqr(int id) { }
}
