using UnityEngine;



// TODO(issue 4): behaviour.
public class BlockLayout : MonoBehaviour {

	public int id;
	public GameObject[] myChild, arBG;
	public Vector2[] myPosChild;
	public Vector3 myGame;
	public bool Lay;

	public void setRender(bool on) { }
	public void setPosChild() { }
	public bool checkLay() { return false; }
}
