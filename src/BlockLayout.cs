using UnityEngine;



/// <summary>
/// One puzzle piece: its parts (myChild at local myPosChild), the board cells it covers when laid
/// (arBG) and its tray place (myGame).
/// </summary>
public class BlockLayout : MonoBehaviour {

	public int id;
	public GameObject[] myChild, arBG;
	public Vector2[] myPosChild;
	public Vector3 myGame;
	public bool Lay;

	void Start()
	{
		for (int i = 0; i < myChild.Length; i++)
		{
			myChild[i].GetComponent<imD>()._col = id;
		}
	}

	/// <summary>
	/// On picks the piece up: it becomes the dragged target at full size, drawn in front.
	/// </summary>
	public void setRender(bool on)
	{
		for (int i = 0; i < myChild.Length; i++)
		{
			myChild[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = on ? 2 : 1;
		}

		if (on)
		{
			GamePuzzle.instance.taget = gameObject;
			GamePuzzle.instance.arOj = myChild;
			GamePuzzle.instance.arO = new GameObject[myChild.Length];
			transform.localScale = Vector3.one;
			GameLoad.stMove = true;
		}
	}

	/// <summary>
	/// Picks up a laid piece: its parts go back to their places in the piece and its cells are freed.
	/// </summary>
	public void setPosChild()
	{
		for (int i = 0; i < myChild.Length; i++)
		{
			myChild[i].transform.localPosition = myPosChild[i];
			arBG[i].GetComponent<SqrCtr>().CO = false;
		}
		Lay = false;
		setRender(true);
	}

	/// <summary>
	/// On release: lays the piece on the free cells under its parts, or sends it back to the tray.
	/// </summary>
	public bool checkLay()
	{
		GameObject[] arS = new GameObject[myChild.Length];
		bool ok = true;
		for (int i = 0; i < myChild.Length; i++)
		{
			arS[i] = FScript._checkLayer(myChild[i].transform.position, "SQR");
			if (arS[i] == null || arS[i].GetComponent<SqrCtr>().CO)
			{
				ok = false;
			}
		}

		setRender(false);
		if (!ok)
		{
			transform.localPosition = myGame;
			transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
			return false;
		}

		for (int i = 0; i < myChild.Length; i++)
		{
			myChild[i].transform.position = arS[i].transform.position;
			arS[i].GetComponent<SqrCtr>().CO = true;
			arBG[i] = arS[i];
		}
		Lay = true;
		return true;
	}
}
