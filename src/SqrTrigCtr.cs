using System.Collections;

using UnityEngine;

using UnityEngine.UI;



/// <summary>
/// One cell of the trigon board. COL 0 is empty, COL &gt; 0 shows arImBlock[COL - 1] in child 0.
/// chanLe is the cell's column; its parity is the cell's orientation (even up).
/// </summary>
public class SqrTrigCtr : MonoBehaviour {

	public int COL;
	public int chanLe;

	[SerializeField]
	private Color _clB;

	private bool ac;

	private byte ndm;

	public void setConfigSqr(int colo)
	{
		COL = colo;
		transform.GetChild(0).gameObject.SetActive(COL > 0);
		if (COL > 0)
		{
			transform.GetChild(0).GetComponent<Image>().sprite = GameTrigon.instance.arImBlock[COL - 1];
		}
	}

	/// <summary>
	/// Tints the cell while a held piece is over it. A further call while tinted keeps the tint one
	/// more frame, as SqrCtr does.
	/// </summary>
	public void chActBong()
	{
		if (!ac)
		{
			ac = true;
			GetComponent<Image>().color = _clB;
			StartCoroutine(offBong());
		}
		else
		{
			ndm = 1;
		}
	}

	IEnumerator offBong()
	{
		yield return 0;
		if (ndm > 0)
		{
			ndm--;
			StartCoroutine(offBong());
		}
		else
		{
			GetComponent<Image>().color = Color.white;
			ac = false;
		}
	}
}
