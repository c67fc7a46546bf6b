/*
 * Runs a grid puzzle in which numbered pieces, read from comma-separated level strings, are
 * dragged from a tray onto a 10 by 10 board, and also provides a level editor that paints and
 * saves those strings. In play mode, buildGame builds or reuses the board cells, creates one
 * draggable group per piece id, shuffles the groups into the tray and unlocks input. Update drags
 * the held piece and lights up target cells, and on release setUpBlock checks the placement,
 * updates progress and ends the level through setWin and saveStatusLv. Input is gated by the
 * shared GameLoad flags onPlay, Act and stMove, and each path that clears them sets them back,
 * either directly or through callOnCl. chuyenCDbt sets ssww, which switches Update to painting
 * cells, and hienThiLv, getDataJson, loadLV and newLvJson then read, write and append levels.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Holds the list of levels for one difficulty; each entry is a comma-separated string with one
/// value per board cell.
/// </summary>
[System.Serializable]
public class LEVELGAME {
    public string[] arLevel;
}

public class GamePuzzle : MonoBehaviour {
  
   
    /// <summary>
    /// Set by the first Awake and never replaced, so later copies leave the first instance as the
    /// shared one.
    /// </summary>
    public static GamePuzzle instance;

    [SerializeField]
    private GameObject UIb1, effWinPuz, prImNen, prSqr1, prUI;
    private Text helpTx;
    private GameObject boxNen, boxSqr, oGroup;
    [SerializeField]
    private Sprite oNenSqr;
    public Sprite[] arImColor;
    private GameObject[,] arImNen, arSQR;
    public GameObject taget;

    /// <summary>
    /// In play mode this is 1-based, so buildGame reads arLevel[_level - 1]. hienThiLv sets it to a
    /// 0-based index, and getDataJson writes to that index.
    /// </summary>
    public static int _level;

    /// <summary>
    /// Piece id used as the brush in editor mode; a left click paints arImColor[mn - 1] and the
    /// label mn.
    /// </summary>
    private int mn;
    /// <summary>
    /// One entry per piece id minus one. The tray has 2 rows of 6 slots, so it matches this
    /// capacity of 12.
    /// </summary>
    private GameObject[] lisBlock = new GameObject[12];
   
   
    public static LEVELGAME lvGame = new LEVELGAME();
 
    // puzzle
    public int step = 3;
    /// <summary>
    /// sz is the board side, giving sz * sz = 100 cells per level string. CoutBlock is the highest
    /// piece id found by buildGame.
    /// </summary>
    private int sz = 10, CoutBlock=0;
    /// <summary>
    /// Id of the piece whose hint was shown last. 20 is reset by nextLevelBt so that the first hint
    /// of a level always costs a hint.
    /// </summary>
    private int nHelp=20;

    /// <summary>
    /// arOj are probe points on the dragged piece; arO gets the board cell found under each probe,
    /// index for index.
    /// </summary>
    public GameObject[] arOj, arO;
    [SerializeField]
    private GameObject prImMau;
    [SerializeField]
    private Text mnText;
    private bool cre;
    /// <summary>
    /// False means play mode and true means editor mode; Update branches on it.
    /// </summary>
    public static bool ssww = false;

    public static string ArLeve = "arLv";

    /// <summary>
    /// Progress value passed to the top bar; it starts at 1 and drops with each correct placement.
    /// </summary>
    private float idxSlider = 1f;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // The canvas scaler's width/height match comes from GameLoad.CM.
        UIb1.GetComponent<CanvasScaler>().matchWidthOrHeight=GameLoad.CM;
    }

    void Start ()
    {
        // The board and tray objects are found by fixed child indices of UIb1, so changing the UI
        // hierarchy order breaks these lookups.
        boxNen = UIb1.transform.GetChild(1).gameObject;
        boxSqr = UIb1.transform.GetChild(2).gameObject;
        helpTx = UIb1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
        oGroup = UIb1.transform.GetChild(4).transform.GetChild(1).gameObject;

        idxSlider = 1f;
  
        // The hint button does nothing while a piece is moving or input is locked. Setting Act and
        // clearing onPlay blocks further taps until helpP gives input back.
        UIb1.transform.GetChild(4).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!GameLoad.Act && !GameLoad.stMove && GameLoad.onPlay)
            {
                GameLoad.Act = true;
                GameLoad.onPlay = false;
                helpPath();
            }
        });

        PopupCtr2.instan.setCM();

        ssww = false;
        arImNen = new GameObject[sz, sz];
        arSQR = new GameObject[sz, sz];
      
       
        if (!ssww)
        {
            // The delay lets sinh run after other scene objects have started, since it calls
            // PopupCtr2 and reads GameLoad data.
            Invoke("sinh", 0.3f);
        }
       

        return;
    }
    
    void Update()
    {
        if (!ssww)
        { 

           if (Input.GetMouseButtonDown(0) && GameLoad.onPlay)
           {
                // The pick uses the "BlMove" layer at the mouse's world point. Clearing onPlay
                // stops a second pick until callOnCl runs again.
                GameObject ob = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "BlMove");

                if (ob != null)
                {
                    GameLoad.onPlay = false;
                    // A piece not yet laid on the board gets setRender(true). A piece already laid
                    // gets setPosChild.
                    if (!ob.GetComponentInParent<BlockLayout>().Lay)
                    {
                       ob.GetComponentInParent<BlockLayout>().setRender(true);
                       
                    }
                    else
                    {
                        ob.GetComponentInParent<BlockLayout>().setPosChild();
                    }
                }
            }

           // Release only matters while a piece is held. setUpBlock clears taget, so each drag is
           // handled once.
           if (Input.GetMouseButtonUp(0) && taget != null)
           {
                GameLoad.stMove = false;
                setUpBlock();
           }


            if (GameLoad.stMove)
            {
                // The piece is drawn 1.2 units above the pointer so a finger does not hide it.
                taget.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 1.2F, 0);
                // salert stays true only if every probe point lands on a board cell whose CO flag
                // is false. Only then are all the cells under the piece highlighted through
                // chActBong.
                bool salert = true;

                for (int i = 0; i < arOj.Length; i++)
                {
                    GameObject ob1 = FScript._checkLayer(arOj[i].transform.position, "SQR");
                    if (ob1 == null)
                    {
                        salert = false;
                    }
                    else
                    {
                        if (ob1.GetComponent<SqrCtr>().CO)
                        {
                            salert = false;
                        }
                        arO[i] = ob1;
                    }
                }

                if (salert)
                {
                    for (int i = 0; i < arOj.Length; i++)
                    {
                        arO[i].GetComponent<SqrCtr>().chActBong();
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0) && GameLoad.onPlay)
            {
                GameObject ob1 = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "SQR");
                if (ob1 != null)
                {

                    // Editor left click: paints the cell with the brush color and writes the brush
                    // id as its label. getDataJson later reads that label.
                    ob1.GetComponent<Image>().sprite = arImColor[mn-1];
                    ob1.transform.GetChild(0).GetComponent<Text>().text=""+mn;

                    print("d");
                }
               
            }

            if (Input.GetMouseButtonDown(1))
            {
                GameObject ob1 = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "SQR");
                if (ob1 != null)
                {

                    // Editor right click: resets the cell to the background sprite with an empty
                    // label, which getDataJson saves as 0.
                    ob1.GetComponent<Image>().sprite = oNenSqr;
                    ob1.transform.GetChild(0).GetComponent<Text>().text  = "";
                }
            }
        }
    }

    private void sinh()
    {
        // Type 3 refreshes both the visibility of the hint counter and its number.
        updHelpTx(3);
        // The saved difficulty index (0, 1 or 2) picks which LEVELGAME list is played.
        lvGame = GameLoad.arLevelGame[PlayerPrefs.GetInt(GameLoad._MENUCLASS)];
         PopupCtr2.instan.SetPanel("SelectLv", true);
    }

    public void buildGame(bool call)
    {
        // The title prefix follows the saved difficulty. Any value other than 1 or 2 keeps the
        // EASY text.
        string ndmode = "EASY - LEVEL - "; 
        if (PlayerPrefs.GetInt(GameLoad._MENUCLASS) == 1)
        {
            ndmode = "MEDIUM - LEVEL - ";
        }

        if (PlayerPrefs.GetInt(GameLoad._MENUCLASS) == 2)
        {
            ndmode = "HARD - LEVEL - ";
        }

        PopupCtr2.instan.getUiTopPuz(ndmode + _level, 1f);
       
        boxNen.transform.localPosition = new Vector3(0, 122, 0);
        boxSqr.transform.localPosition = new Vector3(0, 122, 0);
      
        // The level string is expected to hold sz * sz = 100 entries. They are read in
        // column-major order: the outer i is the column and the inner j is the row, so entry k is
        // column k / 10, row k % 10.
        string[] arContt = lvGame.arLevel[_level - 1].Split(char.Parse(","));

        CoutBlock = 0;
        // A byte is enough here because the counter only reaches 100.
        byte no = 0;

        // sw1, sh1, sw2 and sh2 track the smallest and largest occupied column and row, which give
        // the bounding box of the whole puzzle.
        int sw1 = sz, sh1 = sz, sw2=0, sh2=0;

        for (int i = 0; i < sz; i++)
        {
            for (int j = 0; j < sz; j++)
            {
                // GameLoad.lok is set true at the end of the first build, so the grid objects are
                // created once and later levels only reconfigure them.
                if (!GameLoad.lok)
                {
                    // Cell (i, j) is placed so the grid is centered on boxSqr. With sz = 10,
                    // column 0 sits 4.5 spaces left of center and column 9 sits 4.5 spaces right,
                    // and rows go downward as j grows.
                    arImNen[i, j] = Instantiate(prImNen, new Vector2(boxSqr.transform.position.x - ((sz - 1) * GameLoad._Space) / 2 + GameLoad._Space * i, boxSqr.transform.position.y + ((sz - 1) * GameLoad._Space) / 2 - GameLoad._Space * j), Quaternion.identity);
                    arImNen[i, j].transform.SetParent(boxNen.transform);
                    arImNen[i, j].transform.localScale = Vector3.one;

                    arSQR[i, j] = Instantiate(prSqr1, new Vector2(boxSqr.transform.position.x - ((sz - 1) * GameLoad._Space) / 2 + GameLoad._Space * i, boxSqr.transform.position.y + ((sz - 1) * GameLoad._Space) / 2 - GameLoad._Space * j), Quaternion.identity);
                    arSQR[i, j].transform.SetParent(boxSqr.transform);
                    arSQR[i, j].transform.localScale = Vector3.one;
                    arSQR[i, j].transform.position = new Vector3(arSQR[i, j].transform.position.x, arSQR[i, j].transform.position.y, 0);
                }

                arSQR[i, j].GetComponent<SqrCtr>().CO = false;
                arSQR[i, j].GetComponent<SqrCtr>().setConfigSqrPuzChild(false);
              
                int ct = int.Parse(arContt[no]); 
              
                // Cells with a positive value are part of the puzzle and get a collider. A value
                // of 0 makes the cell invisible and unclickable, with COL 0.
                if (ct > 0)
                {
                    arImNen[i, j].GetComponent<Image>().color = Color.white;
                    arSQR[i, j].GetComponent<Image>().color = Color.white;
                    arSQR[i, j].GetComponent<SqrCtr>().COL = int.Parse(arContt[no]);
                    arSQR[i, j].GetComponent<BoxCollider2D>().enabled = true;

                    arSQR[i, j].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;
                    arSQR[i, j].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = oNenSqr;

                    // A cell valued 13 shows its color at once, is marked CO, and is not counted
                    // as a piece id. The drag highlight in Update refuses cells marked CO.
                    if (ct == 13)
                    {
                        arSQR[i, j].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = arImColor[ct - 1];
                        arSQR[i, j].GetComponent<SqrCtr>().CO = true;
                    }
                    else if (ct > CoutBlock)
                    {
                        // CoutBlock ends as the highest piece id other than 13. The code assumes
                        // ids run 1..CoutBlock with no gaps.
                        CoutBlock = int.Parse(arContt[no]);
                    }

                     //get Big block
                    if (sw1 > i)
                    {
                        sw1 = i;
                    }

                    if (sh1 > j)
                    {
                        sh1 = j;
                    }

                    if (sw2 < i)
                    {
                        sw2 = i;
                    }

                    if (sh2 < j)
                    {
                        sh2 = j;
                    }
                }
                else
                {
                    arImNen[i, j].GetComponent<Image>().color = Color.clear;
                    arSQR[i, j].GetComponent<Image>().color = Color.clear;
                    arSQR[i, j].GetComponent<SqrCtr>().COL = 0;
                    arSQR[i, j].transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.clear;
                    arSQR[i, j].GetComponent<BoxCollider2D>().enabled = false;
                }
                no++;
            }
        }

        // This simplifies to 9 - sw1 - sw2, which is twice the gap in columns between the grid
        // center (4.5) and the box center. Example: columns 2..6 give rs = 1, so the board shifts
        // right by half a space.
        int rs = 5 - sw1 - (sw2 - 4);
        if (rs != 0)
        {
            // boxNen is set from boxSqr's position before boxSqr moves, so both end at the same
            // shifted spot.
            boxNen.transform.position = new Vector3(boxSqr.transform.position.x + rs * (GameLoad._Space / 2), boxSqr.transform.position.y, boxSqr.transform.position.z);
            boxSqr.transform.position = new Vector3(boxSqr.transform.position.x + rs * (GameLoad._Space / 2), boxSqr.transform.position.y, boxSqr.transform.position.z);
        }

        // Same rule for rows. y is subtracted because row indices grow downward.
        int rsh = 5 - sh1 - (sh2 - 4);
        if (rsh != 0)
        {
            boxNen.transform.position = new Vector3(boxSqr.transform.position.x, boxSqr.transform.position.y - rsh * (GameLoad._Space / 2), boxSqr.transform.position.z);
            boxSqr.transform.position = new Vector3(boxSqr.transform.position.x, boxSqr.transform.position.y - rsh * (GameLoad._Space / 2), boxSqr.transform.position.z);
        }

        for (int a = 0; a < CoutBlock; a++)
        { 
              // For piece a+1: the min/max column and row of its cells; mo counts them.
              int minCol = sz, minRow = sz, maxCol=0, maxRow=0;
              // mo sizes the piece's child arrays. A byte is enough for at most 100 cells.
              byte mo = 0;
              for (int i = 0; i < sz; i++)
              {
                   for ( int j = 0; j < sz; j++)
                   {
                       if (arSQR[i, j].activeInHierarchy && arSQR[i, j].GetComponent<SqrCtr>().COL == (a + 1))
                       {
                           if (i < minCol)
                           {
                               minCol = i;
                           }

                           if (i > maxCol)
                            {
                                maxCol = i;
                            }

                            if (j < minRow)
                            {
                                minRow = j;
                            }

                            if (j > maxRow)
                            {
                                maxRow = j;
                            }
                            mo++;
                       }
                   }
              }

            // spx and spy are half the piece's bounding box in world units. Adding them to the
            // top-left cell gives the box center, which becomes the group's pivot.
            float spx = 0, spy = 0;
            //canh giua bg block
            if (maxCol - minCol > 0)
            {
                spx = GameLoad._Space * (maxCol - minCol) / 2;
            }

            if (maxRow - minRow > 0)
            {
                spy = GameLoad._Space * (maxRow - minRow) / 2;
            }

            GameObject blObj = new GameObject();
            blObj.transform.SetParent(oGroup.transform);
            blObj.AddComponent<RectTransform>();
            blObj.transform.localScale = Vector3.one;
            blObj.AddComponent<BlockLayout>().id = a + 1;
            blObj.GetComponent<BlockLayout>().myPosChild = new Vector2[mo];
            blObj.GetComponent<BlockLayout>().myChild = new GameObject[mo];
            blObj.GetComponent<BlockLayout>().arBG = new GameObject[mo];

            // arSQR[minCol, minRow] is the top-left corner of the piece's bounding box, which may
            // itself be an empty cell of another piece.
            blObj.transform.position = new Vector3(arSQR[minCol, minRow].transform.position.x + spx, arSQR[minCol, minRow].transform.position.y - spy, 0);
            byte cc = 0;
            for (int i = 0; i < sz; i++)
            {
                   for (int j = 0; j < sz; j++)
                   {
                       if (arSQR[i, j].GetComponent<SqrCtr>().COL == (a+1))
                       {
                           // Each piece cell is created at its board cell's world position. Its
                           // local position in myPosChild is therefore its offset from the piece
                           // center.
                           GameObject ob = Instantiate(prUI, arSQR[i, j].transform.position, Quaternion.identity);
                           ob.transform.SetParent(blObj.transform);
                           ob.transform.localScale = Vector3.one;
                            
                            ob.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = arImColor[a];

                            blObj.GetComponent<BlockLayout>().myChild[cc] = ob;
                            blObj.GetComponent<BlockLayout>().myPosChild[cc] = ob.transform.localPosition;
                            cc++;
                       }
                   }
            }

            lisBlock[a] = blObj;
        }

        // Only the first CoutBlock entries of lisBlock belong to this level, so they are copied
        // out before shuffling to randomize the tray order.
        GameObject[] arBl = new GameObject[CoutBlock];

        for (int a = 0; a < CoutBlock; a++)
        {
            arBl[a] = lisBlock[a];
        }

        FScript.ShuffleArray<GameObject>(arBl);

        no = 0;
        // The tray is 2 rows by 6 columns. Column j sits at groupX - 2.5 * Space2 + j * Space2,
        // and row 0 is half a space above the group center while row 1 is half a space below it.
        // Pieces beyond 12 get no slot.
        for (int i = 0; i < 2; i++)
        {
            for (int j = 0; j < 6; j++)
            {
                if (no < CoutBlock)
                {
                    arBl[no].transform.position = new Vector3((oGroup.transform.position.x - (GameLoad._Space2 * 5) / 2 + (GameLoad._Space2 * j)), oGroup.transform.position.y + (GameLoad._Space2 / 2 - i * GameLoad._Space2), 0);
                    arBl[no].transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                    // myGame keeps the tray local position. OnApplicationPause uses it to send a
                    // held piece back.
                    arBl[no].GetComponent<BlockLayout>().myGame = arBl[no].transform.localPosition;
                   
                }
                no++;
            }
        }

        GameLoad.lok = true;
        // When call is false, input stays locked and is not unlocked here.
        if (call)
        {
            callOnCl();
        }

    }

   
    private void setUpBlock()
    {
        // If checkLay accepts the placement, the progress bar drops by 1 / (2 * CoutBlock + step).
        // Example: 5 pieces with step 3 makes each correct drop cost 1/13.
        if (taget.GetComponent<BlockLayout>().checkLay())
        {
            byte ns = 0;
            FScript._play(AudioCtr.instance.pUp);
            PopupCtr2.instan.playCountdownGiftBox();
            if (idxSlider > 0)
            {
                ns = 3;
                idxSlider -= 1f / (CoutBlock * 2 + step);

                PopupCtr2.instan.getUiTopPuz("", idxSlider);
            }

            // A win locks input through Act, saves the result, and opens the win panel after the
            // 1.6 s effect. Any other outcome gives input back after 0.3 s through callOnCl.
            if (setWin())
            {
                GameLoad.Act = true;
                FScript._play(AudioCtr.instance.youOver);
                PopupCtr2.instan.isConfirmYes = saveStatusLv();

                effWinPuz.SetActive(true);
                effWinPuz.GetComponent<effWinPuzzleCtr>()._runAnim();
                Invoke("callWinPn", 1.6f);
            }
            else
            {
                Invoke("callOnCl", 0.3f);
            }
        }
        else
        {
            FScript._play(AudioCtr.instance.pDown);
            Invoke("callOnCl", 0.3f);
        }

        // Clearing taget makes the mouse-up branch in Update run only once per drag.
        taget = null;
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A piece held when the app pauses goes back to its tray slot and scale, and dragging is
        // cancelled.
        if (taget != null)
        {
            taget.transform.localPosition = taget.GetComponent<BlockLayout>().myGame;
            taget.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
        }
        GameLoad.stMove = false;
        PopupCtr2.instan.checkOnPlay();
    }

    private void callWinPn()
    {
        PopupCtr2.instan.SetPanel("Win", true);
    }

    /// <summary>
    /// Stores the star score in the comma list kept for the current difficulty. It returns true
    /// only when a new best of 3 or more was saved.
    /// </summary>
    private bool saveStatusLv()
    {
        bool _status = false, _new = false;
        string[] arSt;
        string keySt;

        switch (PlayerPrefs.GetInt(GameLoad._MENUCLASS))
        {
            case 0:
                arSt = PlayerPrefs.GetString(GameLoad._STATUSEASY).Split(char.Parse(","));
                keySt = GameLoad._STATUSEASY;
                break;
            case 1:
                arSt = PlayerPrefs.GetString(GameLoad._STATUSMEDIUM).Split(char.Parse(","));
                keySt = GameLoad._STATUSMEDIUM;
                break;
            case 2:
                arSt = PlayerPrefs.GetString(GameLoad._STATUSHARD).Split(char.Parse(","));
                keySt = GameLoad._STATUSHARD;
                break;
            default:
                arSt = PlayerPrefs.GetString(GameLoad._STATUSEASY).Split(char.Parse(","));
                keySt = GameLoad._STATUSEASY;
                break;
        }


        // Only a better score is written. Example: stored "3,1", level 2, uiSta 2 gives arSt[1] =
        // "2" and _new = true.
        if (int.Parse(arSt[_level - 1]) < PopupCtr2.instan.uiSta)
        {
            arSt[_level - 1] = ""+PopupCtr2.instan.uiSta;
            _new = true;

            if (PopupCtr2.instan.uiSta >= 3)
            {
                _status = true;
            }
        }

        // When the finished level is the last entry in the list, ",0" is appended to add the next
        // level. Example: "3,1" at level 2 becomes "3,2,0".
        if ((_level) >= arSt.Length)
        {
            if (_new)
            {
                PlayerPrefs.SetString(keySt, FScript.arrJoin<string>(arSt, ",") + ",0");
            }
            else
            {
                PlayerPrefs.SetString(keySt, PlayerPrefs.GetString(keySt) + ",0");
            }
        }
        else
        {
            if (_new)
            {
                PlayerPrefs.SetString(keySt, FScript.arrJoin<string>(arSt, ","));
            }
        }

        return _status;

    }


    /// <summary>
    /// Win means every piece of this level reports Lay. Setting i past the bound ends the scan at
    /// the first piece that is not placed.
    /// </summary>
    private bool setWin()
    {
        bool win = true;
        for (int i = 0; i < CoutBlock; i++)
        {
            if (!lisBlock[i].GetComponent<BlockLayout>().Lay)
            {
                win = false;
                i = 100;
            }
        }
        return win;
    }

    private void callOnCl()
    {
        // Input is only unlocked once a board exists (lok). Delayed calls made before the first
        // build leave it locked.
        if (GameLoad.lok)
        {
            GameLoad.onPlay = true;
            GameLoad.Act = false;
        }
    }
  
    //help

    public void helpPath()
    {

        // Hints cost one from the saved count. With none left, the shop opens instead, and the
        // flags set by the button are not reset on this path.
        if (PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE) > 0)
        {
            StartCoroutine(helpP(1));
        }
        else
        {
            PopupCtr2.instan.shopBt();
        }
    }

    /// <summary>
    /// Looks for the first piece, starting at id nt, that is not correctly placed, and shows its
    /// outline. The frame yield lets physics queries see the latest positions.
    /// </summary>
    IEnumerator helpP(int nt)
    {
        yield return 0;
        bool kim = false;
        GameObject[] arB = new GameObject[9];

        int nx1 = 0;

        for (int i = 0; i < sz; i++)
        {
            for (int j = 0; j < sz; j++)
            {
                // hbg marks cells whose hint is already shown, so those cells are skipped.
                if (arSQR[i, j].activeInHierarchy && !arSQR[i, j].GetComponent<SqrCtr>().hbg && arSQR[i, j].GetComponent<SqrCtr>().COL == nt)
                {

                    arB[nx1] = arSQR[i, j];

                    // A cell counts as wrong if no "SPB" object is over it or the object's _col
                    // differs from the cell's piece id. One wrong cell is enough to show the hint
                    // for the whole piece.
                    GameObject ob = FScript._checkLayer(arSQR[i, j].transform.position, "SPB");
                    if (ob != null)
                    {

                        if (ob.GetComponent<imD>()._col != nt)
                        {
                            kim = true;
                        }
                    }
                    else
                    {
                        kim = true;
                    }

                    nx1++;
                }
            }
        }

        if (kim)
        {
            for (int f = 0; f < nx1; f++)
            {
                arB[f].GetComponent<SqrCtr>().setConfigSqrPuzChild(true);
                arB[f].transform.GetChild(1).GetComponent<SpriteRenderer>().sprite = arImColor[nt - 1];
            }

            // Asking again for the piece hinted last time does not cost another hint.
            if (nHelp != nt)
            {
                PlayerPrefs.SetInt(GameLoad._HINT_PUZZLE, (PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE) - 1));
                updHelpTx(1);
            }
            nHelp = nt;

            GameLoad.onPlay = true;
            GameLoad.Act = false;
        }
        else
        {
            // A piece that is already correct moves the search to the next id. After the last id,
            // input is unlocked with nothing shown and nothing spent.
            if (nt < CoutBlock)
            {
                StartCoroutine(helpP(nt + 1));
            }
            else
            {
                GameLoad.onPlay = true;
                GameLoad.Act = false;
            }
        }

    }

    /// <summary>
    /// Shows the hint count while hints remain, otherwise the sibling at index 1. Types 1 and 3
    /// (any value above 2) also rewrite the number, while type 2 leaves the text as it is.
    /// </summary>
    public void updHelpTx(int type)
    {

        if (PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE) > 0)
        {
            helpTx.gameObject.SetActive(true);
            UIb1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            UIb1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
            UIb1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
        }

        if (type > 2 || type == 1)
        {
            helpTx.text = ""+PlayerPrefs.GetInt(GameLoad._HINT_PUZZLE);
        }

    }

    public void nextLevelBt(bool on, bool call)
    {
        // The current pieces are destroyed before any rebuild, because buildGame creates new piece
        // groups each time.
        for (int i = 0; i < CoutBlock; i++)
        {
            Destroy(lisBlock[i]);
        }
       
        if (on)
        {
            _level++;
            // Past the last level, wrapping to 0 sends the player home through the _level > 0
            // check below.
            if (_level > lvGame.arLevel.Length)
            {
                _level = 0;
            }

        }

        // _level 0 means there is no level to play, so the player returns home instead of
        // rebuilding. Before a rebuild, the progress bar, the hint memory and the star display (4)
        // are reset.
        if (_level > 0)
        {
            idxSlider = 1f;
            nHelp = 20;

            PopupCtr2.instan.uiSta = 4;
            PopupCtr2.instan.getUiTopPuz("", 1f);

            buildGame(call);
        }
        else
        {
            PopupCtr2.instan.backHomeBt();
        }
    }

    /// <summary>
    /// Sets the editor brush and shows its id.
    /// </summary>
    public void setMN(int id)
    {
        mn = id;
        mnText.text = ""+mn;
    }
    
    public void chuyenCDbt()
    {

        // Entering editor mode is one-way here. It labels the difficulty, sets the brush to 1,
        // hides the hint button and another panel child, removes the play pieces, and loads level
        // 0 after a short delay.
        if (!ssww)
        {
            ssww = true;

            mn = PlayerPrefs.GetInt(GameLoad._MENUCLASS);
            if (mn == 0)
            {
                UIb1.transform.GetChild(5).transform.GetChild(14).GetComponent<Text>().text = "Easy";
            }

            if (mn == 1)
            {
                UIb1.transform.GetChild(5).transform.GetChild(14).GetComponent<Text>().text = "Medium";
            }

            if (mn == 2)
            {
                UIb1.transform.GetChild(5).transform.GetChild(14).GetComponent<Text>().text = "Hard";
            }

            mn = 1;
            mnText.text = ""+mn;

            UIb1.transform.GetChild(4).transform.GetChild(0).gameObject.SetActive(false);
            UIb1.transform.GetChild(5).transform.GetChild(13).transform.GetChild(4).gameObject.SetActive(false);

            for (int i = 0; i < CoutBlock; i++)
            {
                Destroy(lisBlock[i]);
            }
            GameLoad.onPlay = true;
            GameLoad.stMove = false;

           Invoke("gggo", 0.1f);
        }

      
    
    }

    /// <summary>
    /// Every labelled cell is given label "1" and the background sprite.
    /// </summary>
    public void xetText()
    {
        for (int i = 0; i < sz; i++)
        {
            for (int j = 0; j < sz; j++)
            {
                if (arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text != "")
                {
                   arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text = "1";
                   arSQR[i, j].GetComponent<Image>().sprite = oNenSqr;
                }
            }
        }
    }

    void gggo()
    {
        // This position is overwritten when hienThiLv sets it to 122 right after.
        boxSqr.transform.localPosition = new Vector3(0, 124, 0);


        ScrollBlock.instance.createBlock();
        hienThiLv(0);
    }

    /// <summary>
    /// Rebuilds the board with editor cells (prImMau) from 0-based level lv. Each existing cell is
    /// destroyed first, so the arrays hold only the new editor cells.
    /// </summary>
    public void hienThiLv(int lv)
    {
        _level = lv;
        boxSqr.transform.localPosition  = new Vector3(0, 122, 0);

        string[] arContt = lvGame.arLevel[lv].Split(char.Parse(","));
       
        int nr = 0;

        for (int i = 0; i < sz; i++)
        {
            for (int j = 0; j < sz; j++)
            {
                Destroy(arSQR[i, j]);
                Destroy(arImNen[i, j]);

                arSQR[i, j] = Instantiate(prImMau, new Vector2(boxSqr.transform.position.x - ((sz - 1) * GameLoad._Space) / 2 + GameLoad._Space * i, boxSqr.transform.position.y + ((sz - 1) * GameLoad._Space) / 2 - GameLoad._Space * j), Quaternion.identity);
                arSQR[i, j].transform.SetParent(boxSqr.transform);
                arSQR[i, j].transform.localScale = Vector3.one;

                // Positive values show their color, arImColor[value - 1], and their number. Zero
                // shows the background with no label.
                if (int.Parse(arContt[nr]) > 0)
                {
                    arSQR[i, j].GetComponent<Image>().sprite = arImColor[int.Parse(arContt[nr])-1];
                    arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text = arContt[nr];
                }
                else
                {
                    arSQR[i, j].GetComponent<Image>().sprite = oNenSqr;
                    arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text = "";
                }
                nr++;
            }
        }

        // The input field shows the level 1-based.
        UIb1.transform.GetChild(5).transform.GetChild(13).transform.GetChild(0).GetComponent<InputField>().text = "" + (lv+1);
    }

    /// <summary>
    /// Writes the board back in the same column-major order buildGame reads: 100 values with commas
    /// between them, where an empty label becomes 0.
    /// </summary>
    public void getDataJson()
    {
        string cont = "";
        for (int i = 0; i < sz; i++)
        {
            for (int j = 0; j < sz; j++)
            {
                if (arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text != "")
                {
                    // Only the last cell (9, 9) is written without a trailing comma.
                    if (i < sz - 1 || j < sz - 1)
                    {
                        cont += arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text + ",";
                    }
                    else
                    {
                        cont += arSQR[i, j].transform.GetChild(0).GetComponent<Text>().text;
                    }
                }
                else 
                {
                    if (i < sz - 1 || j < sz - 1)
                    {
                        cont += "0" + ",";
                    }
                    else
                    {
                        cont += "0" ;
                    }
                }
            }
        }

        // _level here is the 0-based index set by hienThiLv. The string is also kept in
        // PlayerPrefs so newLvJson can append it as a new level.
        lvGame.arLevel[_level] = cont;

        PlayerPrefs.SetString(ArLeve, cont);
        loadDataLevel.instan.writeJson();
        print("da save level "+(_level+1));
    }

    public void loadLV()
    {
        // Accepts 1..arLevel.Length and loads index - 1. Text that is not a number makes int.Parse
        // throw.
        if (int.Parse(UIb1.transform.GetChild(5).transform.GetChild(13).transform.GetChild(0).GetComponent<InputField>().text) <= lvGame.arLevel.Length && int.Parse(UIb1.transform.GetChild(5).transform.GetChild(13).transform.GetChild(0).GetComponent<InputField>().text) > 0)
        {

            int sl = int.Parse(UIb1.transform.GetChild(5).transform.GetChild(13).transform.GetChild(0).GetComponent<InputField>().text)-1;
            hienThiLv(sl);
            print("da load level " + (sl+1));
        }
    }

    public void newLvJson()
    {
        // Makes the array longer by one, copies the old levels over, and puts the last grid saved
        // by getDataJson at the end before writing the file.
        string[] arC = lvGame.arLevel;
        lvGame.arLevel = new string[arC.Length + 1];
        for (int j = 0; j < arC.Length; j++)
        {
            lvGame.arLevel[j] = arC[j];
            
        }
        lvGame.arLevel[arC.Length] = PlayerPrefs.GetString(ArLeve);

        loadDataLevel.instan.writeJson();
        print("da co leve " + (arC.Length + 1));
    }
}
