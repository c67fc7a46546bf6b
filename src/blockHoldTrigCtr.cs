using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;



/// <summary>
/// One of the three piece slots of the trigon mode. Its children are the parts; createBlockH shows
/// piece _blockCur with the first of them and lists those in arActChild. Exist &gt; 0 while it
/// holds a piece.
/// </summary>
public class blockHoldTrigCtr : MonoBehaviour {

	public int Exist;
	public int _blockCur;
	public int _ncl;
	public GameObject[] arActChild;

	// The parts of each piece id as "row,column" pairs split by ";", the columns counted as on the
	// board with odd rows shifted: a part is an up triangle when row + column is even. Within a
	// rotation group (GameTrigon.arMin to arMax) id + 1 is the piece turned by 60 degrees.
	private static string[] arBlock = new string[] {
		"0,0", "0,1",
		"0,0;0,1", "0,1;0,2", "0,0;1,0",
		"0,0;0,1;0,2", "0,1;0,2;1,2", "0,2;1,1;1,2", "0,1;0,2;0,3", "0,0;1,0;1,1", "0,0;0,1;1,0",
		"0,2;1,1;1,2;1,3", "0,1;0,2;0,3;1,2",
		"0,0;0,1;0,2;1,0;1,1", "0,0;0,1;0,2;1,0;1,2", "0,0;0,1;0,2;1,1;1,2",
		"0,1;0,2;1,0;1,1;1,2", "0,0;0,2;1,0;1,1;1,2", "0,0;0,1;1,0;1,1;1,2",
		"0,4;1,1;1,2;1,3;1,4;2,3;2,4", "0,1;0,2;1,1;1,2;1,3;1,4;2,1",
		"0,0;1,0;1,1;1,2;1,3;2,0;2,1", "0,2;0,3;1,0;1,1;1,2;1,3;2,3",
		"0,2;1,1;1,2;1,3;2,0;2,1;2,2;2,3;2,4", "0,1;0,2;0,3;0,4;0,5;1,2;1,3;1,4;2,3",
		"0,0;0,1;0,2;0,3;0,4", "0,1;0,2;1,2;1,3;2,3", "0,2;1,1;1,2;2,0;2,1",
		"0,1;0,2;0,3;0,4;0,5", "0,0;1,0;1,1;2,1;2,2", "0,2;0,3;1,1;1,2;2,1",
		"0,0;0,1;0,2;1,0;1,1;1,2"
	};

	// The slot's place and scale under boxBlock.
	private Vector3 myPos, myScale;

	void Awake()
	{
		myPos = transform.localPosition;
		myScale = transform.localScale;
	}

	/// <summary>
	/// Shows piece id in colour colo (GameTrigon.arImBlock), its parts laid out with the board's
	/// spacings around the slot, each part's label holding row + column.
	/// </summary>
	public void createBlockH(int id, int colo)
	{
		_blockCur = id;
		_ncl = colo;
		Exist = 1;
		string[] ar = arBlock[id].Split(char.Parse(";"));
		Vector3[] pos = new Vector3[ar.Length];
		int[] lab = new int[ar.Length];
		Vector3 mid = Vector3.zero;
		for (int i = 0; i < ar.Length; i++)
		{
			string[] rc = ar[i].Split(char.Parse(","));
			lab[i] = int.Parse(rc[0]) + int.Parse(rc[1]);
			pos[i] = new Vector3(int.Parse(rc[1]) * GameLoad._Space2, -int.Parse(rc[0]) * GameLoad._Space1 + lab[i] % 2 * GameLoad._Space, 0);
			mid += pos[i] / ar.Length;
		}
		arActChild = new GameObject[ar.Length];
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(i < ar.Length);
		}
		for (int i = 0; i < ar.Length; i++)
		{
			arActChild[i] = transform.GetChild(i).gameObject;
			arActChild[i].transform.localPosition = pos[i] - mid;
			// A down part is turned as the board's down cells are.
			arActChild[i].transform.localRotation = Quaternion.Euler(0, 0, lab[i] % 2 * 180);
			arActChild[i].transform.GetChild(0).GetComponent<Text>().text = "" + lab[i];
			arActChild[i].GetComponent<Image>().sprite = GameTrigon.instance.arImBlock[colo];
			arActChild[i].GetComponent<Image>().color = Color.white;
		}
		transform.localScale = myScale;
	}

	public void rotaBlock()
	{
		createBlockH(GameTrigon.instance.xetBlockRota(_blockCur, false), _ncl);
		GameTrigon.instance.myParent();
		transform.localPosition = myPos;
	}

	/// <summary>
	/// 0 dims the piece (it fits nowhere), 1 undims it, 2 plays it out before a swap, 3 empties the
	/// slot after a drop, 4 moves the piece back to its slot and then reopens input.
	/// </summary>
	public void setReturnB(int mode)
	{
		switch (mode)
		{
			case 0:
			case 1:
				for (int i = 0; i < arActChild.Length; i++)
				{
					arActChild[i].GetComponent<Image>().color = mode == 0 ? new Color(1f, 1f, 1f, 0.4f) : Color.white;
				}
				break;
			case 2:
				transform.DOScale(0, 0.3f);
				break;
			case 3:
				Exist = 0;
				for (int i = 0; i < arActChild.Length; i++)
				{
					arActChild[i].SetActive(false);
				}
				GameTrigon.instance.myParent();
				transform.localPosition = myPos;
				transform.localScale = myScale;
				break;
			case 4:
				GameTrigon.instance.myParent();
				transform.localScale = myScale;
				transform.DOMove(transform.parent.TransformPoint(myPos), 0.2f).OnComplete(() =>
				{
					PopupCtr2.instan.checkOnPlay();
					GameLoad.useIt = false;
				});
				break;
		}
	}
}
