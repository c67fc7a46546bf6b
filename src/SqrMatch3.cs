using UnityEngine;



/// <summary>
/// A cell of the match-3 board: the tile now over it (obUiSqr) and that tile's id and level.
/// </summary>
public class SqrMatch3 : MonoBehaviour {

	public int ID, Lev, LevBg, X, Y;
	public bool Check, UseOk;
	public GameObject obUiSqr;

	/// <summary>
	/// Binds the tile at the cell's position and marks it in use; with take, copies its id and
	/// level. With no tile there the cell is empty.
	/// </summary>
	public void timVaXetSqrUi(bool take)
	{
		obUiSqr = FScript._checkLayer(transform.position, "UiSqr");
		if (obUiSqr == null)
		{
			ID = 0;
			Lev = 0;
			return;
		}
		imMatch3 im = obUiSqr.GetComponent<imMatch3>();
		im._useUi = true;
		if (take)
		{
			ID = im._ID;
			Lev = im._LevUi;
		}
	}

	/// <summary>
	/// id above 0 shows the tile as id at Lev. 0 empties the cell: its tile goes back to the pool,
	/// parked off the board, so moveNewBl refills the cell.
	/// </summary>
	public void configSqr(int id)
	{
		if (id > 0)
		{
			ID = id;
			obUiSqr.GetComponent<imMatch3>().getUiID(id, Lev);
			return;
		}
		if (obUiSqr != null)
		{
			obUiSqr.GetComponent<imMatch3>()._useUi = false;
			obUiSqr.transform.position = new Vector2(0, 20);
		}
		obUiSqr = null;
		ID = 0;
		Lev = 0;
		Check = false;
	}
}
