/*
 * Runs a 9x9 swap-and-match board on a Unity canvas, animated with DOTween. A drag on a tile picks
 * its neighbour in the drag direction and the pair swaps. Lines of three or more equal IDs are
 * cleared, and longer or crossing lines turn one tile into a special whose Lev chooses a blast
 * shape. A move is a chain of tween callbacks and coroutines: CheckDk, creArPoSqr, convertPosSqr,
 * checkEat, then getCfSqr or offUiSqr, moveNewBl and updArPosSqr, looping back to checkEat until a
 * scan finds nothing and PopupCtr2.instan.checkOnPlay is called. The last drag direction, direc,
 * also decides which way tiles fall, while ob1, ob2, eRoi and listSqrItem carry the move's state
 * from step to step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameMatch3 : MonoBehaviour
{
    /// <summary>
    /// Only the first instance to run Awake is stored here; a later one leaves this field unchanged
    /// and is not destroyed.
    /// </summary>
    public static GameMatch3 instance;
    /// <summary>
    /// UiG1 is the canvas whose children 0, 1 and 2 hold the cells, the tile visuals and the pooled
    /// effects. prPoinSqr is cloned as each grid cell, prSqrUi as each tile visual and merge ghost,
    /// and prUiBulet as each Lev 7 bullet.
    /// </summary>
    [SerializeField]
    GameObject UiG1,prPoinSqr,prSqrUi,prUiBulet;
	/// <summary>
	/// Both come from UiG1's first two children in Start. The board is centred on boxSqr's
	/// position, and every tile visual is parented under boxUiSqr.
	/// </summary>
	GameObject boxSqr,boxUiSqr;
    /// <summary>
    /// Two cell backgrounds. creArPoSqr gives cell (i, j) sprite (i + j) % 2, which makes a
    /// checkerboard.
    /// </summary>
    public Sprite[] spBgSqr;
    public Sprite[] mau1;
    public Sprite[] mau2;
    public Sprite[] mau3;
    public Sprite[] mau4;
    public Sprite[] mau5;
    public Sprite[] mau6;
    public Sprite[] mau7;
    string[] arTableG = new string[5];
    /// <summary>
    /// Only arTableId[0] is read. It holds "-" separated "ID,Lev" pairs in i-major cell order,
    /// parsed by creArPoSqr for the first layout and by resetGame to restore it.
    /// </summary>
    string[] arTableId = new string[5];

    /// <summary>
    /// Cells indexed [i, j] in the current orientation, rebuilt on every creArPoSqr call. Each
    /// cell's SqrMatch3.X and Y hold its own indices, and the blast code reads them back to find
    /// rows and columns.
    /// </summary>
    GameObject [,] arPoSqr;
    /// <summary>
    /// Every tile visual made for the board, one per cell, in creation order. arUiSqrNull searches
    /// it for visuals whose _useUi is false, so moveNewBl can reuse them as new tiles.
    /// </summary>
    GameObject[] arSqrUi;
    /// <summary>
    /// Pool of bullet visuals for the Lev 7 blast, filled by the first ten cells of the first
    /// build.
    /// </summary>
    GameObject[] arUiBul = new GameObject[10];
    /// <summary>
    /// Pool of ghosts for the merge animation, indexed by position in the match list, so a match of
    /// n tiles uses slots 0 to n - 1.
    /// </summary>
    GameObject[] arUiGhep = new GameObject[18];
    GameObject[] arEatBl;
    /// <summary>
    /// Lev values handed out by Lev 7 bullets, drawn uniformly from these 8 entries. Lev 1 and Lev
    /// 2 each come up 3 times in 8, and Lev 3 and Lev 4 once in 8 each.
    /// </summary>
    int[] arItemNo = {1, 4, 2, 1, 2, 3, 1, 2};
    /// <summary>
    /// ob1 is the pressed tile and ob2 is its neighbour in the drag direction. Both are set back to
    /// null when the move ends or is rejected, and most move steps read them.
    /// </summary>
    public GameObject ob1;
    GameObject ob2;
    int sCh, cEat;
    [SerializeField]
    List<GameObject> listSqrItem = new List<GameObject>();
    /// <summary>
    /// World distance between neighbouring cell centres. Cells are placed with it and found again
    /// with it through FScript._checkLayer, so both uses depend on the same value.
    /// </summary>
    float space = .83f;
    int sizeW, sizeH;
    /// <summary>
    /// Becomes true once anything has been cleared during the current move. When a scan finds no
    /// match, true leads to refill and false leads to swapping ob1 and ob2 back.
    /// </summary>
    bool eRoi;
    /// <summary>
    /// Tile ID given by a right-click; Start sets it to 1.
    /// </summary>
    public int idd;
    int _w, _h;
    /// <summary>
    /// Drag direction, as CheckDk's neighbour offsets show: 0 down, 1 up, 2 left, 3 right. It also
    /// sets the board orientation used by creArPoSqr, moveNewBl and offUiSqr.
    /// </summary>
    int direc;
    /// <summary>
    /// Flips on each 4-tile match, so rewards alternate between Lev 2 and Lev 1, starting with Lev
    /// 2.
    /// </summary>
    bool dbom,move,onNew;
    /// <summary>
    /// World point of the press; the drag distance and direction are measured from it.
    /// </summary>
    Vector2 mPos;
    void Awake()
    {
		if (instance == null) {
			instance = this;
		}
        // The canvas scaler's width/height balance comes from GameLoad.CM.
        UiG1.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
    }
    // Use this for initialization
    void Start()
    {
		boxSqr = UiG1.transform.GetChild (0).gameObject;
		boxUiSqr = UiG1.transform.GetChild (1).gameObject;
        arTableG[0] = "0,1,1,1,1,1,0,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,0,1,1,1,1,1,0";
        arTableG[1] = "1,0,0,0,0,0,1,1,1,0,0,0,1,1,1,1,1,0,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1";
        arTableG[2] = "1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,0,1,0,1,1,1,1,1,0,1,1,1,1,1,0,1,0,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1";
        arTableG[3] = "1,1,1,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1,1,1,1,0,1,1,1";
        arTableG[4] = "1,1,1,1,1,0,0,1,1,1,1,1,1,0,0,1,1,1,1,1,1,0,0,1,1,1,1,1,0,1,1,1,1,1,1,1,1,1,1,1,1,0,1,1,1,1,1,0,0";

        arTableId[0] = "5,0-1,0-4,0-4,0-1,0-3,0-4,0-4,0-1,0-3,0-6,0-3,0-2,0-1,0-1,0-2,0-1,0-4,0-4,0-2,0-1,0-1,0-2,0-2,0-5,0-2,0-6,0-3,0-1,0-3,0-5,0-4,0-6,0-2,0-6,0-3,0-1,0-3,0-1,0-1,0-2,0-4,0-1,0-6,0-6,0-3,0-4,0-1,0-5,0-3,0-1,0-6,0-3,0-4,0-2,0-1,0-3,0-1,0-3,0-4,0-3,0-6,0-5,0-1,0-5,0-5,0-3,0-1,0-2,0-2,0-1,0-6,0-2,0-5,0-2,0-4,0-2,0-6,0-3,0-1,0-1,0";

        space = .83f;
        // 9x9
        sizeW = 9;
        sizeH = 9;
        idd = 1;
        direc = 0;
        // Sized for the 9x9 default. creArPoSqr replaces arPoSqr with a [_w, _h] array on each
        // call, while arSqrUi must hold one visual per cell.
        arPoSqr = new GameObject[sizeW , sizeH];
        arSqrUi = new GameObject[(sizeW*sizeH)];
        arEatBl = new GameObject[(sizeW*sizeH)];
        PopupCtr2.instan.setCM();
        // The board is built 0.3 seconds after Start, through createGame, not here.
        Invoke("createGame", .3f);
    }

	// Update is called once per frame
	void Update () {
		// A press is only taken while GameLoad.onPlay is true; CheckDk and the ID 8 tap set it to
		// false when a move starts.
		if ( Input.GetMouseButtonDown (0) && GameLoad.onPlay) {
            
            ob1 = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "SQR");
            if ( ob1 ) {
                GameLoad.Act = true;
                // Only a tile with an ID above 0 can start a drag. Pressing an empty cell sets
                // GameLoad.Act but starts no drag.
                if ( ob1.GetComponent<SqrMatch3> ().ID > 0) {
                    mPos = Camera.main.ScreenToWorldPoint ( Input.mousePosition );
                    GameLoad.stMove = true;
                } 
            }
		}
		// This is handled before the drag test, so a release in the same frame the pointer first
		// passes the drag threshold still counts as a tap. A tap on an ID 8 tile, with no drag,
		// sends that tile alone into offUiSqr.
		if ( Input.GetMouseButtonUp (0) ) {
            if ( ob1 != null && GameLoad.stMove) {
                if ( ob1.GetComponent<SqrMatch3> ().ID == 8 ) {
                    GameLoad.onPlay = false;
                    listSqrItem.Add ( ob1 );
                    StartCoroutine ( offUiSqr () );
                }

                
            } else if (GameLoad.onPlay) {
                GameLoad.Act = false;
            }
            GameLoad.stMove = false;
		}
		// A drag fires once the pointer is more than 0.6 world units from mPos. Example: from (0,
		// 0) to (0.5, -0.7) the distance is about 0.86; x grew and y fell, and |dy| 0.7 beats |dx|
		// 0.5, so direc becomes 0, down.
		if (GameLoad.stMove&&Vector2.Distance(Camera.main.ScreenToWorldPoint(Input.mousePosition),mPos)>0.6f) {
            Vector2 ve = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // Each quadrant picks vertical only when |dy| is strictly larger, so an exact diagonal
            // goes horizontal. A pointer exactly level with or above mPos is taken by the first
            // branch whose test it passes.
            if(ve.x>=mPos.x&&ve.y>=mPos.y)
            {
                if(Mathf.Abs(ve.y-mPos.y)>Mathf.Abs(ve.x-mPos.x))
                {
                    direc = 1;
                }
                else
                {
                    direc = 3;
                }
                CheckDk();
            }
            else if (ve.x >= mPos.x && ve.y <= mPos.y)
            {
                if (Mathf.Abs(ve.y - mPos.y) > Mathf.Abs(ve.x - mPos.x))
                {
                    direc = 0;
                }
                else
                {
                    direc = 3;
                }
                CheckDk();
            }
            else if (ve.x <= mPos.x && ve.y >= mPos.y)
            {
                if (Mathf.Abs(ve.y - mPos.y) > Mathf.Abs(ve.x - mPos.x))
                {
                    direc = 1;
                }
                else
                {
                    direc = 2;
                }
                CheckDk();
            }
            else if (ve.x <= mPos.x && ve.y <= mPos.y)
            {
                if (Mathf.Abs(ve.y - mPos.y) > Mathf.Abs(ve.x - mPos.x))
                {
                    direc = 0;
                }
                else
                {
                    direc = 2;
                }
                CheckDk();
            }
            // Clearing stMove here limits each press to one swap attempt.
            GameLoad.stMove = false;
        }
        // Right click resets the tile under the cursor to level 0.
        if (Input.GetMouseButtonDown(1))
        {
            // The ID handed to configSqr is idd, not the tile's previous ID.
            GameObject oL = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "SQR");
            if ( oL != null ) {
                oL.GetComponent<SqrMatch3> ().Lev = 0;
                oL.GetComponent<SqrMatch3>().configSqr(idd);
            }
        }
    }
    /// <summary>
    /// Builds the grid, then asks PopupCtr2 to show its background.
    /// </summary>
    void createGame()
    {
        creArPoSqr();
        PopupCtr2.instan.setBG(true);
    }
    /// <summary>
    /// Builds the grid on the first call. Later calls, with GameLoad.lok true, only re-read arPoSqr
    /// from the tile physically at each position. For direc 2 and 3 the axes are swapped (_w =
    /// sizeH), so i and j map to screen columns or rows according to direc. X and Y are set
    /// again at the end of every pass, so these must stay the grid indices used by arPoSqr.
    /// </summary>
    void creArPoSqr()
    {
        // For direc 2 and 3 the first index runs along screen y and the second along screen x, so
        // the dimensions swap. Every formula below puts j = 0 on the side the player swiped
        // toward: bottom for 0, top for 1, left for 2, right for 3.
        if (direc <= 1)
        {
            _w = sizeW;
            _h = sizeH;
        }
        else
        {
            _w = sizeH;
            _h = sizeW;
        }
        // arTableId holds one "ID,Lev" pair per cell, separated by "-". It is read in i-major
        // order through dem, so it needs at least _w*_h entries, or _arBlE[dem] goes out of range.
        string[] _arBlE = arTableId[0].Split(char.Parse("-"));
        // dem counts cells in i-major order. It indexes both _arBlE and arSqrUi, and fills the
        // first slots of the two pools.
        int dem = 0;
        // Replaced on every call. On later calls the same cell objects are only found again, so
        // their indices change with direc while their screen positions stay put.
        arPoSqr = new GameObject[_w, _h];
        for (int i = 0; i < _w; i++)
        {
            // bool changeBg
            bool cBg = false;
            // Odd i starts on the second sprite and cBg flips at every j, which gives sprite (i +
            // j) % 2. For example, cell (1, 0) gets spBgSqr[1] and cell (1, 1) gets spBgSqr[0].
            if (i % 2f != 0f)
            {
                cBg = true;
            }
            for (int j = 0; j < _h; j++)
            {
                if (!GameLoad.lok)
                {
                    if (direc == 0)
                    {
                        // With _w = 9 and space 0.83, x runs from the box centre minus 4 * 0.83 =
                        // 3.32 to the centre plus 3.32, so the grid is centred on boxSqr; here j
                        // grows upward.
                        arPoSqr[i, j] = Instantiate(prPoinSqr, new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y - (_h - 1) * space / 2f + j * space), Quaternion.identity);
                        arSqrUi[dem] = Instantiate(prSqrUi, new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y - (_h - 1) * space / 2f + j * space), Quaternion.identity);
                    }
                    if (direc == 1)
                    {
                        // Here j grows downward, so j = 0 is the top row.
                        arPoSqr[i, j] = Instantiate(prPoinSqr, new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y + (_h - 1) * space / 2f - j * space), Quaternion.identity);
                        arSqrUi[dem] = Instantiate(prSqrUi, new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y + (_h - 1) * space / 2f - j * space), Quaternion.identity);
                    }
                    if (direc == 2)
                    {
                        // Here i counts rows from the top and j counts columns from the left.
                        arPoSqr[i, j] = Instantiate(prPoinSqr, new Vector2(boxSqr.transform.position.x - (_h - 1) * space / 2f + j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), Quaternion.identity);
                        arSqrUi[dem] = Instantiate(prSqrUi, new Vector2(boxSqr.transform.position.x - (_h - 1) * space / 2f + j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), Quaternion.identity);
                    }
                    if (direc == 3)
                    {
                        // Here i counts rows from the top and j counts columns from the right.
                        arPoSqr[i, j] = Instantiate(prPoinSqr, new Vector2(boxSqr.transform.position.x + (_h - 1) * space / 2f - j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), Quaternion.identity);
                        arSqrUi[dem] = Instantiate(prSqrUi, new Vector2(boxSqr.transform.position.x + (_h - 1) * space / 2f - j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), Quaternion.identity);
                    }

                    if (!cBg)
                    {
                        arPoSqr[i, j].GetComponent<Image>().sprite = spBgSqr[0];
                        cBg = true;
                    }
                    else
                    {
                        arPoSqr[i, j].GetComponent<Image>().sprite = spBgSqr[1];
                        cBg = false;
                    }

                    arPoSqr[i, j].transform.SetParent(boxSqr.transform);
                    arPoSqr[i, j].transform.localScale = Vector3.one;

                    arSqrUi[dem].transform.SetParent(boxUiSqr.transform);
                    arSqrUi[dem].transform.localScale = Vector3.one;
                    // _arBl[0] is the ID and _arBl[1] is the Lev; int.Parse throws on a pair that
                    // is not two integers.
                    string[] _arBl = _arBlE[dem].Split(char.Parse(","));
                    arSqrUi[dem].GetComponent<imMatch3>().getUiID(int.Parse(_arBl[0]), int.Parse(_arBl[1]));
                    // timVaXetSqrUi(true) runs on each cell here. It runs again on the two swapped
                    // cells after a swap tween, and on every cell after a refill, each time before
                    // a scan reads them.
                    arPoSqr[i, j].GetComponent<SqrMatch3>().timVaXetSqrUi(true);

                    // The pools are filled while cells are made: 10 bullet visuals (for the Lev 7
                    // effect, which uses at most 10 because Random.Range(8, 11) tops out at 10)
                    // and 18 half-transparent merge ghosts. arUiGhep has 18 slots, so a match list
                    // longer than 18 would overflow it in checkEat.
                    if (dem < arUiBul.Length)
                    {
                        arUiBul[dem] = Instantiate(prUiBulet);
                        arUiBul[dem].transform.SetParent(UiG1.transform.GetChild(2).transform);
                        arUiBul[dem].transform.localScale = Vector3.one;
                        arUiBul[dem].SetActive(false);
                    }
                    if (dem < arUiGhep.Length)
                    {
                        arUiGhep[dem] = Instantiate(prSqrUi);
                        arUiGhep[dem].transform.SetParent(UiG1.transform.GetChild(2).transform);
                        arUiGhep[dem].transform.localScale = Vector3.one;
                        // The ghost copies carry no BoxCollider2D and are drawn at half alpha.
                        Destroy(arUiGhep[dem].GetComponent<BoxCollider2D>());
                        Color _C = arUiGhep[dem].GetComponent<Image>().color;
                        _C.a = .5f;
                        arUiGhep[dem].GetComponent<Image>().color = _C;
                        arUiGhep[dem].SetActive(false);
                    }
                }
                else
                {
                    // Later calls find each cell by its computed position on layer SQR. Every
                    // position must hold a cell, because the lines after this read its SqrMatch3
                    // straight away.
                    if (direc == 0)
                    {
                        arPoSqr[i, j] = FScript._checkLayer(new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y - (_h - 1) * space / 2f + j * space), "SQR");
                    }
                    if (direc == 1)
                    {
                        arPoSqr[i, j] = FScript._checkLayer(new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y + (_h - 1) * space / 2f - j * space), "SQR");
                    }
                    if (direc == 2)
                    {
                        arPoSqr[i, j] = FScript._checkLayer(new Vector2(boxSqr.transform.position.x - (_h - 1) * space / 2f + j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), "SQR");
                    }
                    if (direc == 3)
                    {
                        arPoSqr[i, j] = FScript._checkLayer(new Vector2(boxSqr.transform.position.x + (_h - 1) * space / 2f - j * space, boxSqr.transform.position.y + (_w - 1) * space / 2f - i * space), "SQR");
                    }
                }
                // X and Y are rewritten on every pass, so they follow the current orientation;
                // checkEat and offUiSqr index arPoSqr with them.
                arPoSqr[i, j].GetComponent<SqrMatch3>().X = i;
                arPoSqr[i, j].GetComponent<SqrMatch3>().Y = j;
                // The visual's child 1 text shows the cell's "i,j" indices.
                arPoSqr[i, j].GetComponent<SqrMatch3>().obUiSqr.transform.GetChild(1).GetComponent<Text>().text = i + "," + j;
                dem++;
            }
        }
        // Only the first build turns play on.
        if (!GameLoad.lok)
        {
            GameLoad.lok = true;
            GameLoad.onPlay = true;
            GameLoad.Act = false;
        }
        else
        {
            // A rebuild called from CheckDk ends here, with the cells indexed for the new direc,
            // so the swap and the matching that follows both run in that orientation.
            convertPosSqr (true);
        }
    }
    /// <summary>
    /// Restores every tile's ID and Lev from arTableId[0], clears Check and UseOk, then hands back
    /// to PopupCtr2.
    /// </summary>
    public void resetGame()
    {
        string[] _arBlE = arTableId[0].Split(char.Parse("-"));
        int dem = 0;
        for (int i = 0; i < _w; i++)
        {
            for (int j = 0; j < _h; j++)
            {
                string[] _arBl = _arBlE[dem].Split(char.Parse(","));
                // Cells are found with the direc 0 placement, so pair dem goes to column i, row j
                // counted from the bottom, whatever direc the last move left.
                GameObject sq = FScript._checkLayer(new Vector2(boxSqr.transform.position.x - (_w - 1) * space / 2f + i * space, boxSqr.transform.position.y - (_h - 1) * space / 2f + j * space), "SQR");
                sq.GetComponent<SqrMatch3>().Lev = int.Parse(_arBl[1]);
                sq.GetComponent<SqrMatch3>().Check = false;
                sq.GetComponent<SqrMatch3>().UseOk = false;
                sq.GetComponent<SqrMatch3>().configSqr(int.Parse(_arBl[0]));
                dem++;
            }
        }
        PopupCtr2.instan.checkOnPlay ();
    }
    /// <summary>
    /// Dropping stMove stops a drag that was in progress when the app paused from firing a swap on
    /// resume.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        GameLoad.stMove = false;
        if (pauseStatus == false)
        {
            print("onC");

        }
    }

    
	
	/// <summary>
	/// Prints the board in arTableId's "ID,Lev-" format, in i-major order, leaving out cells whose
	/// ID is 0 and ending with a trailing "-".
	/// </summary>
	void getDataTableG()
	{
		string sdd = string.Empty;
		for (int i = 0; i < sizeW; i++) {
			for (int j = 0; j < sizeH; j++) {
				if (arPoSqr [i, j].GetComponent<SqrMatch3> ().ID > 0) {
					sdd += arPoSqr [i, j].GetComponent<SqrMatch3> ().ID + "," + arPoSqr [i, j].GetComponent<SqrMatch3> ().Lev + "-";
				}
			}
		}
		print ( sdd );
	}
    /// <summary>
    /// Starts a move. It finds the neighbour of ob1 in direc; if there is one, it rebuilds the
    /// indexing in the new orientation, and creArPoSqr then runs the swap through
    /// convertPosSqr(true).
    /// </summary>
    public void CheckDk()
    {
        // Set before anything else, so new presses are ignored from this point of the move.
        GameLoad.onPlay = false;
        Vector2 _Ve = Vector2.zero;
        switch (direc)
        {
            case 0:
                // The neighbour is found one spacing away from ob1's world position, not by grid
                // index, because arPoSqr is still indexed for the previous direc at this point.
                _Ve = new Vector2(ob1.transform.position.x, ob1.transform.position.y - space);
                break;
            case 1:
                _Ve = new Vector2(ob1.transform.position.x, ob1.transform.position.y + space);
                break;
            case 2:
                _Ve = new Vector2(ob1.transform.position.x - space, ob1.transform.position.y);
                break;
            case 3:
                _Ve = new Vector2(ob1.transform.position.x + space, ob1.transform.position.y );
                break;
        }
        ob2 = FScript._checkLayer(_Ve, "SQR");
        if (ob2)
        {
            // UseOk marks the two tiles the player moved. When a match includes one of them,
            // checkEat puts the new special on it.
            ob1.GetComponent<SqrMatch3>().UseOk = true;
            ob2.GetComponent<SqrMatch3>().UseOk = true;
            creArPoSqr();
        } else {
            // At an edge with no neighbour, the move ends at once.
            ob1 = null;
            ob2 = null;
            PopupCtr2.instan.checkOnPlay ();

        }
    }

	/// <summary>
	/// Animates the swap of ob1 and ob2. forward true is a real swap. forward false is the swap-back
	/// after no match was found, or the return after a combo that does not merge.
	/// </summary>
	void convertPosSqr(bool forward)
	{
        // kBl is true when the pair forms a combo instead of an ordinary swap. That happens when
        // either tile has ID 7, when one has ID 8 and the other has a Lev above 0 other than 4, or
        // when both have ID 8.
        bool kBl = false;
        if ((ob1.GetComponent<SqrMatch3>().ID == 7 || ob2.GetComponent<SqrMatch3>().ID == 7)
               || (ob1.GetComponent<SqrMatch3>().ID == 8 &&  ob2.GetComponent<SqrMatch3>().Lev > 0 && ob2.GetComponent<SqrMatch3>().Lev != 4)
               || ((ob1.GetComponent<SqrMatch3>().Lev > 0 && ob1.GetComponent<SqrMatch3>().Lev != 4 && ob2.GetComponent<SqrMatch3>().ID == 8) || (ob1.GetComponent<SqrMatch3>().ID == 8 && ob2.GetComponent<SqrMatch3>().ID == 8)))
        {
            kBl = true;
        }
        // Ordinary swap: the two tile visuals trade places, then the board is re-read and checked
        // for matches. If checkEat finds nothing it calls back here with forward false, which swaps
        // them back and returns control.
        if (!kBl)
        {
            // The second tween lasts 0.11 s against 0.1 s, so its OnComplete runs after both
            // visuals have landed.
            ob1.GetComponent<SqrMatch3>().obUiSqr.transform.DOMove(ob2.transform.position, .1f);
            ob2.GetComponent<SqrMatch3>().obUiSqr.transform.DOMove(ob1.transform.position, .11f).OnComplete(
                () =>
                {
                    ob1.GetComponent<SqrMatch3>().timVaXetSqrUi(true);
                    ob2.GetComponent<SqrMatch3>().timVaXetSqrUi(true);

                    if (forward)
                    {
                        eRoi = false;
                        // Only one of them can have ID 8 here, since two ID 8 tiles make kBl true.
                        // The ID 8 tile goes off on its own instead of being matched.
                        if (ob1.GetComponent<SqrMatch3>().ID == 8 || ob2.GetComponent<SqrMatch3>().ID == 8)
                        {
                            if (ob1.GetComponent<SqrMatch3>().ID == 8)
                            {
                                ob1.GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(ob1);
                            }
                            else
                            {
                                ob2.GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(ob2);
                            }
                            StartCoroutine(offUiSqr());
                        }
                        else
                        {
                            // With again true, an empty scan after a match leads to refill through
                            // moveNewBl rather than ending the move.
                            StartCoroutine(checkEat(.03f, true));
                        }
                    }
                    else
                    {
                        ob1 = null;
                        ob2 = null;
                        PopupCtr2.instan.checkOnPlay();
                    }
                }
           );
        }
        else
        {
            if ( forward ) {
                // Only ob1's visual slides onto ob2; ob2's visual stays where it is, which is why
                // the return path below only tweens ob1.
                ob1.GetComponent<SqrMatch3>().obUiSqr.transform.DOMove(ob2.transform.position, .1f).OnComplete(
               () =>
               {
                // Two ID 8 tiles or two ID 7 tiles only slide and return, through the forward false
                // branch. They never merge.
                if ((ob1.GetComponent<SqrMatch3>().ID == 8 && ob2.GetComponent<SqrMatch3>().ID == 8) || (ob1.GetComponent<SqrMatch3>().ID == 7 && ob2.GetComponent<SqrMatch3>().ID == 7))
                {
                    convertPosSqr(false);
                }
                else
                {
                    // The merged Lev defaults to ob1's, and each later check overrides the earlier
                    // ones. Lev 4 with Lev 1 or 2 gives 3 (row and column), Lev 4 with 3 gives 6
                    // (diagonals plus cross), and Lev 4 with 5 gives 7 (bullets).
                    int _sLev = ob1.GetComponent<SqrMatch3>().Lev;
                    if ((ob1.GetComponent<SqrMatch3>().Lev == 4 && ob2.GetComponent<SqrMatch3>().Lev < 3) || (ob1.GetComponent<SqrMatch3>().Lev < 3 && ob2.GetComponent<SqrMatch3>().Lev == 4))
                    {
                        _sLev = 3;
                    }
                    if ((ob1.GetComponent<SqrMatch3>().Lev == 4 && ob2.GetComponent<SqrMatch3>().Lev == 3) || (ob1.GetComponent<SqrMatch3>().Lev == 3 && ob2.GetComponent<SqrMatch3>().Lev == 4))
                    {
                        _sLev = 6;
                    }
                    if ((ob1.GetComponent<SqrMatch3>().Lev == 4 && ob2.GetComponent<SqrMatch3>().Lev == 5) || (ob1.GetComponent<SqrMatch3>().Lev == 5 && ob2.GetComponent<SqrMatch3>().Lev == 4))
                    {
                        _sLev = 7;
                    }
                    // A tile with an ID below 7 dropped on a Lev 5 tile makes ob2 a Lev 5 carrying
                    // ob1's ID, so offUiSqr case 5 clears every tile with ob1's ID.
                    if (ob1.GetComponent<SqrMatch3>().ID < 7 && ob2.GetComponent<SqrMatch3>().Lev == 5)
                    {
                        _sLev = 5;
                        ob2.GetComponent<SqrMatch3>().ID = ob1.GetComponent<SqrMatch3>().ID;
                    }
                    // ob2 holds the merged special. When ob1 is Lev 5 and ob2 matches none of the
                    // checks above, ob2 keeps its own ID and takes Lev 5, so case 5 clears ob2's
                    // ID.
                    ob2.GetComponent<SqrMatch3>().Lev = _sLev;

                    ob2.GetComponent<SqrMatch3>().Check = true;
                    // The visual is moved to the fixed world point (0, 20) while the tile waits in
                    // listSqrItem.
                    ob2.GetComponent<SqrMatch3>().obUiSqr.transform.position = new Vector2(0, 20);
                    listSqrItem.Add(ob2);
                    // ob1 is emptied, so its cell becomes a gap that moveNewBl refills.
                    ob1.GetComponent<SqrMatch3>().ID = 0;
                    ob1.GetComponent<SqrMatch3>().Lev = 0;
                    StartCoroutine(offUiSqr());
                }
               }
               );
            }
            else
            {
                // ob2's visual never moved during the combo slide, so it is only snapped back,
                // while ob1's returns with a tween.
                ob2.GetComponent<SqrMatch3>().obUiSqr.transform.position = ob2.transform.position;

                ob1.GetComponent<SqrMatch3>().obUiSqr.transform.DOMove(ob1.transform.position, .1f).OnComplete(
               () =>
               {
                   ob1.GetComponent<SqrMatch3>().timVaXetSqrUi(true);
                   ob2.GetComponent<SqrMatch3>().timVaXetSqrUi(true);
                   ob1 = null;
                   ob2 = null;
                   PopupCtr2.instan.checkOnPlay();
               }
               );
                 
            }
        }
        

    }
    // sau khi doi vi tri 2 item xem sau khi doi vi tri o tren con cac phan tu nao ma 3 ghep nhau len khong
    IEnumerator checkEat( float tii, bool again )
	{
        // tii is the pause before scanning: 0.03 s after a swap, and 0.2 s inside the cascade.
        yield return new WaitForSeconds(tii);
        // Holds the match plus any crossing tiles, up to sizeW + sizeH = 18 entries.
        GameObject[] arr2 = new GameObject[sizeW + sizeH];
        int _idEat = 0;
		int ns = 0;
        int db = 0;
        bool sel = false;
        // First pass: for each i, it walks arPoSqr[j, i] along the first index. Only the first run
        // of three or more that it finds is used, and i = 100 ends the pass.
        for (int i = 0; i < _w; i++)
		{
            // check theo dong
			GameObject[] tm = new GameObject[_w];
			bool sb = false;
			int tt = 0;
			for (int j = 0; j < _h ; j++)
			{
				// Inside a run, each equal ID extends it. On a break, a run of three or more is
				// kept by jumping j to the last index, so the record step below fires in this same
				// iteration. A shorter run is dropped, and the breaking tile may start a new one.
				if (sb) {
					if (tm[0].GetComponent<SqrMatch3> ().ID == arPoSqr[j , i].GetComponent<SqrMatch3> ().ID ) {
						tm [tt] = arPoSqr [j, i ];
						tt++;
					} else {
						if (tt > 2) {
							j = _w - 1;
						} else {
							tt = 0;
							sb = false;
						}
					}
				}

				// A run can only start at j <= _h - 3, where there is room for three. It needs an
				// ID from 1 to 6 whose next tile has the same ID, so IDs 7 and 8 never start a
				// run.
				if ( !sb && j < _h - 2) {
					if (arPoSqr [j, i ].GetComponent<SqrMatch3> ().ID > 0 && arPoSqr [j, i ].GetComponent<SqrMatch3> ().ID < 7 && arPoSqr [j, i ].GetComponent<SqrMatch3> ().ID == arPoSqr [j + 1, i ].GetComponent<SqrMatch3> ().ID) {
						tm [ tt ] = arPoSqr [j, i ];
						sb = true;
						tt = 1;
					}
				}
				// Example: IDs 2,3,3,3,3,1 from j = 0. The run starts at j = 1, grows to tt = 4 at
				// j = 4, breaks at j = 5, jumps to j = 8 and is recorded here with ns = 4.
				if (j > _h - 2 && tt > 2) {
						_idEat = tm [0].GetComponent<SqrMatch3> ().ID;
						for (int x = 0; x < tt; x++) {
							arr2 [x] = tm [x];
                            // db and sel note a player-moved tile in the run; that tile becomes
                            // the special's position.
                            if (arr2[x].GetComponent<SqrMatch3>().UseOk) {
                                db = x;
                                sel = true;
                            }
						}
						ns = tt;
						i = 100;
				}
			}
		}
		// A line was found, so each of its tiles is checked along the other index for at least two
		// more tiles of the same ID, which makes an L or T shape.
		if (_idEat > 0) {
			int _ns = ns;
			// All tiles in the run share this index, because the scan held the second index fixed.
			int _pos = arr2 [0].GetComponent<SqrMatch3> ().Y;
			for (int j = 0; j < _ns; j++) {
				GameObject[] tm = new GameObject[10];
				int _rt = 0;
				int _lenReT = 1;
				int _lenReG = 1;
				for (int t = _pos + 1; t < _h; t++) {
					if (arPoSqr [arr2 [j].GetComponent<SqrMatch3> ().X, t].GetComponent<SqrMatch3> ().ID == _idEat) {
						tm [_rt] = arPoSqr [arr2 [j].GetComponent<SqrMatch3> ().X, t];
						_lenReT += 1;
						_rt += 1;
					} else {
						t = 100;
					}
				}
				for (int g = _pos - 1; g >= 0; g--) {
					if (arPoSqr [arr2 [j].GetComponent<SqrMatch3> ().X, g].GetComponent<SqrMatch3> ().ID == _idEat) {
						tm [_rt] = arPoSqr [arr2 [j].GetComponent<SqrMatch3> ().X, g];
						_lenReG += 1;
						_rt += 1;
					} else {
						g = -100;
					}
				}
				// _rt > 1 means the crossing line is three or more long. The crossing tiles join
				// the match, and the shared tile becomes db with UseOk, so the special lands at
				// the corner. Example: a run of 3 plus 2 above its middle tile gives ns = 5 and a
				// Lev 3 special there.
				if (_rt > 1) {
					for (int i = 0; i < _ns; i++) {
						arr2 [i].GetComponent<SqrMatch3> ().UseOk = false;
					}
					for (int u = 0; u < _rt; u++) {
						tm [u].GetComponent<SqrMatch3> ().UseOk = false;
						arr2 [ns] = tm [u];
						ns++;
					}
					arr2 [j].GetComponent<SqrMatch3> ().UseOk = true;
					db = j;
					sel = true;
					j = 100;
				}

			}
		}
		else {
			// The second pass runs only when the first found nothing. It is the same scan along
			// the second index, arPoSqr[i, j]. It does not set _idEat, so no crossing check
			// follows for these lines.
			for (int i = 0; i < _w; i++)
			{
				// check theo cot
				GameObject[] tm = new GameObject[sizeH];
				bool sb = false;
				int tt = 0;
				for (int j = 0; j < _h ; j++)
				{
					if (sb) {
						if (tm[0].GetComponent<SqrMatch3> ().ID == arPoSqr [i , j].GetComponent<SqrMatch3> ().ID ) {
							tm [tt] = arPoSqr [i , j];
							tt++;
						} else {
							if (tt > 2) {
								j = _h - 1;
							} else {
								tt = 0;
								sb = false;
							}
						}
					}

					if ( !sb && j < _h - 2) {
						if (arPoSqr [i , j].GetComponent<SqrMatch3> ().ID > 0 && arPoSqr [i , j].GetComponent<SqrMatch3> ().ID < 7 && arPoSqr [i , j].GetComponent<SqrMatch3> ().ID == arPoSqr [i , j + 1].GetComponent<SqrMatch3> ().ID) {
							tm [ tt ] = arPoSqr [i , j];
							sb = true;
							tt = 1;
						}
					}
					if (j > _h - 2 && tt > 2) {
                            for (int x = 0; x < tt; x++) {
                            arr2[x] = tm[x];
                            if (arr2 [x].GetComponent<SqrMatch3> ().UseOk) {
                                db = x;
                                sel = true;
                            }
                        }
                        ns = tt;
						i = 100;
					}
				}
			}
		}
		// ns > 0 means a match. eRoi records it, so a later empty scan leads to refill instead of
		// a swap-back.
		if (ns > 0) {
			eRoi = true;
            // A match of four or more with no player-moved tile in it, as in a cascade, picks a
            // random tile to carry the special.
            if (ns > 3 && !sel) {
                
                db = Random.Range(0, ns);
                arr2[db].GetComponent<SqrMatch3> ().UseOk = true;
            }
			int _dm = 0;
            for (int i = 0; i < ns; i++)
            {
                // tao hop 4,5 6
                if (ns > 3 && arr2[db].GetComponent<SqrMatch3>().Lev <= 0)
                {
                    arUiGhep[i].SetActive(true);
                    arUiGhep[i].transform.position = arr2[i].transform.position;
                    arUiGhep[i].GetComponent<imMatch3>().getUiID(arr2[i].GetComponent<SqrMatch3>().ID, 0);
                    if (arUiGhep[i].transform.position != arr2[db].transform.position)
                    {
                        // _dm is raised for every ghost in this loop before any tween can finish
                        // on a later frame, so it reaches zero only when every ghost has landed.
                        _dm += 1;
                        arUiGhep[i].transform.DOMove(arr2[db].transform.position, .12f).OnComplete(() =>
                        {
                            _dm -= 1;
                            if (_dm <= 0)
                            {
                                getCfSqr(arr2[db], ns);
                            }
                        });
                    }
                }
                // Plain tiles are cleared, except the db tile of a match of four or more, which is
                // kept to become the special. Special tiles in the match are queued instead.
                if (arr2[i].GetComponent<SqrMatch3>().Lev <= 0)
                {
                    if (ns < 4)
                    {
                        arr2[i].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    else
                    {
                        if (!arr2[i].GetComponent<SqrMatch3>().UseOk)
                        {
                            arr2[i].GetComponent<SqrMatch3>().configSqr(0);
                        }
                    }
                }
                else
                {
                    arr2[i].GetComponent<SqrMatch3>().Check = true;
                    listSqrItem.Add(arr2[i]);
                }
            }
            // When a special is being made, getCfSqr continues the chain after the ghosts.
            // Otherwise queued specials go off first, or else the board is rescanned.
            if (ns < 4 || arr2[db].GetComponent<SqrMatch3>().Lev > 0)
            {
                if (listSqrItem.Count > 0)
                {
                    StartCoroutine(offUiSqr());
                }
                else
                {
                    StartCoroutine(checkEat(.2f, true));
                }
            }
        }
        else
        {
            // No match was found. If this move already cleared something, again true leads to
            // refill. again false comes from a rescan after a refill that had no gaps; it clears
            // UseOk and hands back control. If nothing was cleared, the swap is undone.
            if (eRoi)
            {
                ob1 = null;
                ob2 = null;
                if (again)
                {
                    moveNewBl();
                }
                else
                {
                    updArPosSqr(true);
                    PopupCtr2.instan.checkOnPlay();
                }
            }
            else
            {
                convertPosSqr(false);
            }
           
		}
    }
    /// <summary>
    /// Turns the ghost target into a special by match length. Four gives Lev 2 or 1 in turn, five
    /// gives Lev 3, six gives Lev 4 and configSqr(8), and seven or more gives Lev 5 and
    /// configSqr(7). It then hides the ghosts and continues the chain.
    /// </summary>
    void getCfSqr(GameObject target,int leng)
    {
        if (leng == 4)
        {
            if (dbom)
            {
                target.GetComponent<SqrMatch3>().Lev = 1;
                dbom = false;
            }
            else
            {
                target.GetComponent<SqrMatch3>().Lev = 2;
                dbom = true;
            }
            target.GetComponent<SqrMatch3>().configSqr(target.GetComponent<SqrMatch3>().ID);
        }
        if (leng == 5)
        {
            target.GetComponent<SqrMatch3>().Lev = 3;
            target.GetComponent<SqrMatch3>().configSqr(target.GetComponent<SqrMatch3>().ID);
        }
        if (leng == 6)
        {
            target.GetComponent<SqrMatch3>().Lev = 4;
            target.GetComponent<SqrMatch3>().configSqr(8);
        }
        if (leng >= 7)
        {
            target.GetComponent<SqrMatch3>().Lev = 5;
            target.GetComponent<SqrMatch3>().configSqr(7);
        }
        // leng must stay within the 18 ghost slots.
        for (int i = 0; i < leng; i++)
        {
            arUiGhep[i].SetActive(false);
        }
        // listSqrItem may already hold specials that checkEat queued from this same match.
        if (listSqrItem.Count > 0)
        {
            StartCoroutine(offUiSqr());
        }
        else
        {
            StartCoroutine(checkEat(.2f, true));
        }
    }
    /// <summary>
    /// Sets off listSqrItem[0] after 0.3 s according to its Lev. It clears what the blast covers,
    /// queues any special it reaches, then goes on to the next queued tile or rescans the board.
    /// </summary>
    IEnumerator offUiSqr()
    {
        yield return new WaitForSeconds(.3f);
        int _SL = listSqrItem[0].GetComponent<SqrMatch3>().Lev;

        // Lev is zeroed first, so the sweep below treats the source tile as plain and clears it
        // rather than queueing it again.
        listSqrItem[0].GetComponent<SqrMatch3>().Lev = 0;
        // Lev 0 to 2 clears one line.
        if (_SL < 3)
        {
            bool sbl = false;
            // For every direc, Lev 1 sweeps a screen column and Lev 2 sweeps a screen row. In
            // direc 0 and 1 the second index runs along screen y, while in 2 and 3 the first index
            // does, and sbl swaps which index is swept to match.
            if (direc < 2)
            {
                if (_SL == 1)
                {
                    sbl = true;
                }
            }
            else
            {
                if (_SL == 2)
                {
                    sbl = true;
                }
            }
            if (!sbl)
            {
                for (int i = 0; i < _w; i++)
                {
                    // Specials on the line other than Lev 5 are queued once, while plain tiles and
                    // Lev 5 tiles are cleared. UseOk is dropped on every swept cell.
                    if (arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y]);
                        }
                    }
                    else
                    {
                        arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().UseOk = false;
                }
            }
            else
            {
                for (int i = 0; i < _h; i++)
                {
                    if (arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i]);
                        }
                    }
                    else
                    {
                        arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().UseOk = false;
                }
            }
        }
        switch (_SL)
        {
            // Lev 3 sweeps both the row and the column through the tile, with the same rules.
            case 3:
                // 3 item bien mat
                eRoi = true;
                for (int i = 0; i < _w; i++)
                {
                    if (arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y]);
                        }
                    }
                    else
                    {
                        arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[i, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().UseOk = false;
                }
                for (int i = 0; i < _h; i++)
                {
                    if (arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i]);
                        }
                    }
                    else
                    {
                        arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, i].GetComponent<SqrMatch3>().UseOk = false;
                }
                break;
            // Lev 4 clears the 3x3 block around the tile, cut off at the edges, with exclusive
            // upper bounds. With _w = 9, X = 0 gives columns 0 to 1, X = 4 gives 3 to 5, and X = 8
            // gives 7 to 8.
            case 4:
                // 3x3
                int tuT = 0, tuL = _w, tuY = 0, tuR = _h;
                if (listSqrItem[0].GetComponent<SqrMatch3>().X - 1 > 0)
                {
                    tuT = listSqrItem[0].GetComponent<SqrMatch3>().X - 1;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().X + 2 < _w)
                {
                    tuL = listSqrItem[0].GetComponent<SqrMatch3>().X + 2;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().Y - 1 > 0)
                {
                    tuY = listSqrItem[0].GetComponent<SqrMatch3>().Y - 1;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().Y + 2 < _h)
                {
                    tuR = listSqrItem[0].GetComponent<SqrMatch3>().Y + 2;
                }
                for (int i = tuT; i < tuL; i++)
                {
                    for (int j = tuY; j < tuR; j++)
                    {
                        if (arPoSqr[i, j].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[i, j].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[i, j].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[i, j].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[i, j]);
                            }
                        }
                        else
                        {
                            arPoSqr[i, j].GetComponent<SqrMatch3>().configSqr(0);
                            arPoSqr[i, j].GetComponent<SqrMatch3>().UseOk = false;
                        }
                    }
                }
                eRoi = true;
                break;
            // Lev 5 removes every tile with the same ID as the source. Matching specials are
            // queued, Lev 5 ones included, since this case has no Lev 5 exclusion, and plain ones
            // are cleared. ob1, the tile dragged in this move, is cleared as well.
            case 5:
                int colorId = listSqrItem[0].GetComponent<SqrMatch3>().ID;
                eRoi = true;
                for (int i = 0; i < _w; i++)
                {
                    for (int j = 0; j < _h; j++)
                    {
                        if (arPoSqr[i, j].GetComponent<SqrMatch3>().ID == colorId)
                        {
                            if (arPoSqr[i, j].GetComponent<SqrMatch3>().Lev > 0)
                            {
                                if (!arPoSqr[i, j].GetComponent<SqrMatch3>().Check)
                                {
                                    arPoSqr[i, j].GetComponent<SqrMatch3>().Check = true;
                                    listSqrItem.Add(arPoSqr[i, j]);
                                }
                            }
                            else
                            {
                                arPoSqr[i, j].GetComponent<SqrMatch3>().configSqr(0);
                                arPoSqr[i, j].GetComponent<SqrMatch3>().UseOk = false;
                            }
                        }
                    }
                }
                ob1.GetComponent<SqrMatch3>().configSqr(0);
                break;
            // Lev 6 clears both diagonals through the tile, then its row and column as Lev 3 does.
            case 6:
                // hop  6 item bom to tron man hinh
                int tuX = listSqrItem[0].GetComponent<SqrMatch3>().X;
                int tuY2 = listSqrItem[0].GetComponent<SqrMatch3>().Y;
                eRoi = true;
                // thd starts as the larger vertical reach, max(Y + 1, _h - Y - 1), and is then
                // capped by the steps left to the right edge. Each ray also checks bounds at every
                // step, so the count is only an upper limit. Example 9x9 with X = 2, Y = 6: thd =
                // max(7, 2) = 7, capped to 6; the up-right ray stops after 2 steps at Y = 8, and
                // the down-right ray runs 6 steps to (8, 0).
                int thd = tuY2 + 1;
                if (_h - ( tuY2 + 1 ) > thd)
                {
                    thd = _h - ( tuY2 + 1 );
                }
                int thd2 = thd;
                if (_w - tuX - 1 < thd)
                {
                    thd = _w - tuX - 1;
                }
                int xUp,xDown;
                xUp = xDown = tuX;
                int yUp, yDown;
                yUp = yDown = tuY2;
                for (int k = 0; k < thd; k++)
                {
                    if (xUp < _w - 1 && yUp < _h - 1)
                    {
                        xUp += 1;
                        yUp += 1;
                        if (arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[xUp, yUp]);
                            }
                        }
                        else
                        {
                            arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().configSqr(0);
                        }
                    }
                    if (xDown < _w - 1 && yDown > 0)
                    {
                        xDown += 1;
                        yDown -= 1;
                        if (arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[xDown, yDown]);
                            }
                        }
                        else
                        {
                            arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().configSqr(0);
                        }
                    }
                }
                // The left rays get the same vertical reach capped at X + 1. With X = 2 that is 3,
                // and the edge check stops both rays after 2 steps.
                if (tuX + 1 < thd2)
                {
                    thd2 = tuX + 1;
                }
                xUp = xDown = tuX;
                yUp = yDown = tuY2;
                for (int k = 0; k < thd2 ; k++)
                {
                    if (xUp > 0 && yUp < _h - 1)
                    {
                        xUp -= 1;
                        yUp += 1;
                        if (arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[xUp, yUp]);
                            }
                        }
                        else
                        {
                            arPoSqr[xUp, yUp].GetComponent<SqrMatch3>().configSqr(0);
                        }
                    }
                    if (xDown > 0 && yDown > 0)
                    {
                        xDown -= 1;
                        yDown -= 1;
                        if (arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[xDown, yDown]);
                            }
                        }
                        else
                        {
                            arPoSqr[xDown, yDown].GetComponent<SqrMatch3>().configSqr(0);
                        }
                    }
                }

                for (int q = 0; q < _w; q++)
                {
                    if (arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y]);
                        }
                    }
                    else
                    {
                        arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[q, listSqrItem[0].GetComponent<SqrMatch3>().Y].GetComponent<SqrMatch3>().UseOk = false;
                }
                for (int q = 0; q < _h; q++)
                {
                    if (arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().Lev != 5)
                    {
                        if (!arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().Check)
                        {
                            arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().Check = true;
                            listSqrItem.Add(arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q]);
                        }
                    }
                    else
                    {
                        arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().configSqr(0);
                    }
                    arPoSqr[listSqrItem[0].GetComponent<SqrMatch3>().X, q].GetComponent<SqrMatch3>().UseOk = false;
                }
                break;
            // Clears 3x3, then fires 8 to 10 bullets at random plain tiles. Each one becomes a
            // random special, drawn from arItemNo, where Lev 4 also gets ID 8. The chain then goes
            // on through callChNo after the tweens, not by the offUiSqr call after the switch.
            // This needs at least nBullet plain tiles on the board, or arTarget[i] goes out of
            // range.
            case 7:
                // 5 item ma lap lai bom to tron man hinh
                eRoi = true;
                int aa = 0, ab = _w, ac = 0, ad = _h;
                if (listSqrItem[0].GetComponent<SqrMatch3>().X - 1 > 0)
                {
                    aa = listSqrItem[0].GetComponent<SqrMatch3>().X - 1;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().X + 2 < _w)
                {
                    ab = listSqrItem[0].GetComponent<SqrMatch3>().X + 2;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().Y - 1 > 0)
                {
                    ac = listSqrItem[0].GetComponent<SqrMatch3>().Y - 1;
                }
                if (listSqrItem[0].GetComponent<SqrMatch3>().Y + 2 < _h)
                {
                    ad = listSqrItem[0].GetComponent<SqrMatch3>().Y + 2;
                }
                for (int i = aa; i < ab; i++)
                {
                    for (int j = ac; j < ad; j++)
                    {
                        if (arPoSqr[i, j].GetComponent<SqrMatch3>().Lev > 0 && arPoSqr[i, j].GetComponent<SqrMatch3>().Lev != 5)
                        {
                            if (!arPoSqr[i, j].GetComponent<SqrMatch3>().Check)
                            {
                                arPoSqr[i, j].GetComponent<SqrMatch3>().Check = true;
                                listSqrItem.Add(arPoSqr[i, j]);
                            }
                        }
                        else
                        {
                            arPoSqr[i, j].GetComponent<SqrMatch3>().configSqr(0);
                            arPoSqr[i, j].GetComponent<SqrMatch3>().UseOk = false;
                        }
                    }
                }
                // Bullet targets are cells with an ID above 0, a Lev of 0 or below, and UseOk
                // false. They are passed through FScript.removeArrNull and then shuffled.
                GameObject[] arTarget = new GameObject[_w * _h];
                int nTarget = 0;
                for (int s = 0; s < _w; s++)
                {
                    for (int g = 0; g < _h; g++)
                    {
                        if (!arPoSqr[s, g].GetComponent<SqrMatch3>().UseOk && !(arPoSqr[s, g].GetComponent<SqrMatch3>().Lev > 0) && arPoSqr[s, g].GetComponent<SqrMatch3>().ID > 0)
                        {
                            arTarget[nTarget] = arPoSqr[s, g];
                            nTarget++;
                        }
                    }
                }
                arTarget = FScript.removeArrNull(arTarget);
                FScript.ShuffleArray(arTarget);
                // Random.Range with int arguments excludes the top value, so 8, 9 or 10 bullets
                // are fired.
                int nBullet = Random.Range(8, 11);
                int nFlying = 0;
                for (int i = 0; i < nBullet; i++)
                {
                    // nFlying counts the same way as _dm in checkEat: it reaches its full value in
                    // this loop before any one-second tween ends.
                    nFlying += 1;
                    arUiBul[i].SetActive(true);
                    arUiBul[i].transform.position = listSqrItem[0].transform.position;
                    arUiBul[i].transform.DOMove(arTarget[i].transform.position, 1f).OnComplete(
                        () =>
                        {
                            nFlying -= 1;
                            if (nFlying <= 0)
                            {
                                // All 10 pooled bullets are hidden, whether they were used or not.
                                foreach (GameObject item in arUiBul)
                                {
                                    item.SetActive(false);
                                }
                                for (int j = 0; j < nBullet; j++)
                                {
                                    arTarget[j].GetComponent<SqrMatch3>().Lev = arItemNo[Random.Range(0, arItemNo.Length)];
                                    if (arTarget[j].GetComponent<SqrMatch3>().Lev == 4)
                                    {
                                        arTarget[j].GetComponent<SqrMatch3>().ID = 8;
                                    }
                                    arTarget[j].GetComponent<SqrMatch3>().Check = true;
                                    arTarget[j].GetComponent<SqrMatch3>().configSqr(arTarget[j].GetComponent<SqrMatch3>().ID);
                                    listSqrItem.Add(arTarget[j]);
                                }
                                // The chain continues from here, 0.3 s after the last bullet
                                // lands; Invoke needs a method name, which is why callChNo exists.
                                Invoke("callChNo", .3f);
                            }
                        });
                }
                break;
        }
        // The processed tile leaves the queue only after the switch, so entries added during its
        // blast run after it.
        listSqrItem.RemoveAt(0);
        // Lev 7 waits for callChNo. Otherwise the next queued tile goes off, and an empty queue
        // means the board is rescanned.
        if (listSqrItem.Count > 0 || _SL == 7)
        {
            if (_SL != 7)
            {
                StartCoroutine(offUiSqr());
            }

        }
        else
        {
            StartCoroutine(checkEat(.2f, true));
        }
    }
    /// <summary>
    /// Starts offUiSqr, so that Invoke, which calls by method name, can restart the chain after a
    /// delay.
    /// </summary>
    void callChNo()
    {
        StartCoroutine(offUiSqr());
    }
    /// <summary>
    /// Collects the tile visuals whose _useUi is false into a board-sized array and passes it
    /// through FScript.removeArrNull. moveNewBl recycles these visuals as new tiles.
    /// </summary>
    GameObject[] arUiSqrNull()
    {
        GameObject[] ar = new GameObject[sizeW * sizeH];
        int sst = 0;
        for (int i = 0; i < sizeW * sizeH; i++)
        {
            if (!arSqrUi[i].GetComponent<imMatch3>()._useUi)
            {
                ar[sst] = arSqrUi[i];
                sst++;
            }
        }
        ar = FScript.removeArrNull(ar);
        return ar;
    }
    /// <summary>
    /// Refills the board. In each line i, the cells from the first gap upward are repacked toward j
    /// = 0, with fresh random tiles after them. Each cell takes the ID and Lev of the visual sent
    /// to it. When every drop tween has finished, updArPosSqr(false) relinks the cells and rescans;
    /// with no gaps at all, the board is rescanned with again false.
    /// </summary>
    void moveNewBl()
    {
        GameObject[] ar2 = arUiSqrNull();
        int dem = 0, tt = 0;
        bool anyGap = false;
        for (int i = 0; i < _w; i++)
        {
            bool gap = false;
            int _pos = 0;
            int nDrop = 0;
			int nGap = 0;
            GameObject[] _arr = new GameObject[_h];
            for (int j = 0; j < _h; j++)
            {
                // A cell with no obUiSqr is a gap. _pos is the first gap in the line, and nGap
                // counts all of them.
                if (!arPoSqr[i, j].GetComponent<SqrMatch3>().obUiSqr)
                {
					nGap += 1;
                    if (!gap)
                    {
                        _pos = j;
                        gap = true;
                        anyGap = true;
                    }
                }
                else if (gap)
                {
                    // Every visual above the first gap is taken off its cell in order, and the
                    // cell is emptied so it can be filled again below.
                    _arr[nDrop] = arPoSqr[i, j].GetComponent<SqrMatch3>().obUiSqr;
                    arPoSqr[i, j].GetComponent<SqrMatch3>().ID = 0;
                    arPoSqr[i, j].GetComponent<SqrMatch3>().Lev = 0;
                    arPoSqr[i, j].GetComponent<SqrMatch3>().LevBg = 0;
                    arPoSqr[i, j].GetComponent<SqrMatch3>().obUiSqr = null;
                    nDrop += 1;
                }
            }
            if (gap)
            {
                // Example: gaps at j = 2 and 5 in a 9-cell line. The visuals from j = 3, 4, 6, 7
                // and 8 go to j = 2 to 6, two new tiles fill j = 7 and 8, and cells below j = 2
                // are left alone.
                for (int j = 0; j < nGap; j++)
                {
					// Random.Range(1, 7) with ints gives IDs 1 to 6, so only plain tiles are
					// spawned.
					int newId = UnityEngine.Random.Range (1, 7);
                    if (direc == 0)
                    {
                        // New tiles start beyond the far edge, opposite j = 0, one spacing apart
                        // so they arrive in order: 8 units above or below the box for direc 0 and
                        // 1, and 5 units to the side for 2 and 3. tt runs across all lines, so ar2
                        // must hold at least as many spare visuals as there are gaps on the board.
                        ar2[tt].transform.position = new Vector2(arPoSqr[i, 0].transform.position.x, boxSqr.transform.position.y + 8f + j * space);
                    }
					if (direc == 1)
					{
						ar2[tt].transform.position = new Vector2(arPoSqr[i, 0].transform.position.x, boxSqr.transform.position.y - 8f - j * space);
					}
                    if (direc == 2)
                    {
                        ar2[tt].transform.position = new Vector2(boxSqr.transform.position.x + 5f + j * space, arPoSqr[i, 0].transform.position.y);
                    }
                    if (direc == 3)
                    {
                        ar2[tt].transform.position = new Vector2(boxSqr.transform.position.x - 5f - j * space, arPoSqr[i, 0].transform.position.y);
                    }
                    ar2[tt].GetComponent<imMatch3>().getUiID(newId, 0);
                    ar2[tt].transform.GetChild(1).gameObject.SetActive(false);
                    _arr[nDrop] = ar2[tt];
                    tt++;
                    nDrop++;
                }
                for (int j = 0; j < nDrop; j++)
                {
                    dem += 1;
                    // The cell's ID and Lev are set at once, before its visual arrives.
                    arPoSqr[i, _pos].GetComponent<SqrMatch3>().ID = _arr[j].GetComponent<imMatch3>()._ID;
                    arPoSqr[i, _pos].GetComponent<SqrMatch3>().Lev = _arr[j].GetComponent<imMatch3>()._LevUi;
                    // dem is shared by every line and, like _dm, is raised for all drops before
                    // any tween ends, so updArPosSqr(false) runs once, after the last drop lands.
                    _arr[j].transform.DOMove(arPoSqr[i, _pos].transform.position, .2f).OnComplete(
                         () =>
                         {
                             dem -= 1;
                             if (dem <= 0)
                             {
                                 updArPosSqr(false);
                             }
                         }
                        );
                    _pos++;
                }

            }
        }
        // With no gaps, again false makes an empty scan end the move instead of calling moveNewBl
        // again.
        if (!anyGap)
        {
            StartCoroutine(checkEat(0.2f, false));
        }
    }
    /// <summary>
    /// With sw false it runs after a refill: it relinks each cell with timVaXetSqrUi and rescans.
    /// With sw true it closes a move by clearing UseOk on every cell, so marks left from this move
    /// do not choose where a later special lands.
    /// </summary>
    void updArPosSqr(bool sw)
    {
        for (int i = 0; i < _w; i++)
        {
            for (int j = 0; j < _h; j++)
            {
                if (!sw)
                {
                    arPoSqr[i, j].GetComponent<SqrMatch3>().timVaXetSqrUi(true);
                }
                else
                {
                    arPoSqr[i, j].GetComponent<SqrMatch3>().UseOk = false;
                }
            }
        }
        if (!sw)
        {
            StartCoroutine(checkEat(0.2f, true));
        }
    }
}
