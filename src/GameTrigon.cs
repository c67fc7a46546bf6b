/*
 * Runs a board of 96 triangle cells and three draggable blocks. Blocks are dropped onto empty
 * cells, full lines are cleared for points, and new blocks are dealt once all three slots are
 * used. Update handles input: a press on a block starts a drag, and a release either drops the
 * block through checkLay or, if it never moved, rotates it. A good drop leads to checkEat, which
 * scores and clears lines through offSqr; then chCreBlockH deals blocks, checkOver tests for game
 * over and the state is saved to PlayerPrefs. The GameLoad flags onPlay, useIt, stMove and Act are
 * raised here to hold off new input while a drag or power-up runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameTrigon : MonoBehaviour
{
    /// <summary>
    /// Points to the first instance that ran Awake; later instances leave it unchanged.
    /// </summary>
    public static GameTrigon instance;
    /// <summary>
    /// Uid1 is the UI root; Start looks up the board, the block boxes and the power-up buttons by
    /// child index under it, so the hierarchy order must not change.
    /// </summary>
    [SerializeField]
    private GameObject Uid1, effCombo, effBomb, effDelBlock, prSqr;
    private GameObject boxSqr, boxBlock, boxBlock2;
    [SerializeField]
    private GameObject[] arBlockHold = new GameObject[3];
    [SerializeField]
    private GameObject[] imRotaBlock = new GameObject[3];
    private Text bomTx, delTx;
    private GameObject ojecHold = null;
    public Sprite[] arImBlock = new Sprite[7];
    /// <summary>
    /// Ids dealt in the last round, one per slot, which the next deal avoids. The starting values
    /// lie above every block id (31 is the highest), so the first deal is not restricted.
    /// </summary>
    private int[] iSS = new int[] { 40, 50, 60 };
    /// <summary>
    /// Every board cell in creation order; this index is the one used by the line lists, the
    /// placement lists, the bomb rings and the saved colour string.
    /// </summary>
    private GameObject[] arSqr = new GameObject[96];
    /// <summary>
    /// sz is the row count, and each row has twice as many columns. more holds points not yet added
    /// to Score. nS1 is the piece count of the last drop. coun and leng are the number of full
    /// lines found by checkEat and the longest of them.
    /// </summary>
    private int sz = 8, more = 0, nS1 = 0, coun = 0, leng = 0;
    public int demColor, Score, Best;
    [SerializeField]
    private int[] arIe = new int[24];
    private string[] arCh;
    private bool move = false;
    /// <summary>
    /// arMin and arMax give, for each rotation group, the first and last block id; rotating steps
    /// through the ids of one group.
    /// </summary>
    public int[] arMin = new int[] { 0, 2, 5, 11, 13, 19, 21, 23, 25, 31 };
    public int[] arMax = new int[] { 1, 4, 10, 12, 18, 20, 22, 24, 30, 31 };
    /// <summary>
    /// Number of ids in each group, matching arMax - arMin + 1, so checkOver can try every
    /// orientation of a block exactly once.
    /// </summary>
    private int[] lengRota = new int[] { 2, 3, 6, 2, 6, 2, 2, 2, 6, 1 };
    private Vector2 mPos;
    private Vector3 posiA;
    private bool goiAtBt = false;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Copies the shared width/height match value to this scene's canvas scaler before any
        // layout is read.
        Uid1.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
    }

    private void Start()
    {
        // Replaces the serialized array so the board always starts with empty slots before
        // createArSqr fills them.
        boxSqr = Uid1.transform.GetChild(2).gameObject;
        arSqr = new GameObject[96];
        boxBlock = Uid1.transform.GetChild(5).gameObject;
        boxBlock2 = Uid1.transform.GetChild(6).gameObject;
        bomTx = Uid1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
        delTx = Uid1.transform.GetChild(4).transform.GetChild(1).transform.GetChild(0).transform.GetChild(0).GetComponent<Text>();
        // Bomb button. It only acts when no other action, drag or power-up is running, and it
        // locks input before running bomBt.
        Uid1.transform.GetChild(4).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(()=> {
            if (!GameLoad.Act && !GameLoad.stMove && !GameLoad.useIt)
            {
                GameLoad.Act = true;
                GameLoad.onPlay = false;
                GameLoad.useIt = true;
                bomBt();
            }
        });
        // Swap button; it uses the same guard and locking as the bomb button before renewalBt.
        Uid1.transform.GetChild(4).transform.GetChild(1).GetComponent<Button>().onClick.AddListener(()=> {
            if (!GameLoad.Act && !GameLoad.stMove && !GameLoad.useIt)
            {
                GameLoad.Act = true;
                GameLoad.onPlay = false;
                GameLoad.useIt = true;
                renewalBt();
            }
        });
        PopupCtr2.instan.setCM();
        // Full-line definitions: each entry is a comma-separated list of cell indices.
        arCh = GameLoad.arChTrg[0].arNameOb;
        // Builds the board after a short delay, which lets the other Start methods run first.
        Invoke("taoGame", 0.3f);
    }
    private void Update()
    {
        if (Input.GetMouseButtonDown(0) && GameLoad.onPlay)
        {
            // Only an object on the BlMove layer under the pointer can be picked; an empty slot
            // (Exist of 0) is ignored.
            ojecHold = FScript._checkLayer(Camera.main.ScreenToWorldPoint(Input.mousePosition), "BlMove");                
            if (ojecHold != null)
            {
                if (ojecHold.GetComponent<blockHoldTrigCtr>().Exist>0)
                {
                    // Input is locked for the whole drag. The grab offset is kept so the block
                    // does not jump to the pointer before it counts as moved.
                    GameLoad.onPlay = false;
                    GameLoad.useIt = true;
                    move = false;
                    posiA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    setActImRota(ojecHold.name, false);
                    mPos = posiA - ojecHold.transform.position;
                    // Moving the block under boxBlock2 takes it out of its slot box while
                    // dragging; myParent puts all three back.
                    ojecHold.transform.SetParent(boxBlock2.transform);
                    // The block's active pieces are cached; arO gets one slot per piece for the
                    // cells found under them.
                    arOj = ojecHold.GetComponent<blockHoldTrigCtr>().arActChild;
                    arO = new GameObject[arOj.Length];
                    GameLoad.stMove = true;
                }  
            }  
        }
        if (Input.GetMouseButtonUp(0) && ojecHold != null)
        {
            if (ojecHold.GetComponent<blockHoldTrigCtr>().Exist > 0)
            {
                GameLoad.stMove = false;
                // A release without movement is a tap: the block rotates in its slot and the slot
                // check runs again to redraw the fit state.
                if (move)
                {
                    checkLay();
                }
                else
                {
                    ojecHold.GetComponent<blockHoldTrigCtr>().rotaBlock();
                    FScript._play(AudioCtr.instance.move);
                    setActImRota(ojecHold.name, true);
                    ojecHold = null;
                    Invoke("chCreBlockH", 0.3f);
                }
            }   
        }
        if (GameLoad.stMove)
        {
            if (move)
            {
                // Once moving, the block is drawn 1.2 units above the pointer instead of at the
                // grab offset.
                ojecHold.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y + 1.2f, 0);
                // Cells under the pieces are highlighted only if every piece sits over a cell and
                // each of those cells is empty (COL of 0).
                bool ch = true;
                for (int i = 0; i < arOj.Length; i++)
                {
                    GameObject ob2 = FScript._checkLayer(arOj[i].transform.position, "SQR");
                    if (ob2 == null)
                    {
                        ch = false;
                    }
                    else
                    {
                        if (ob2.GetComponent<SqrTrigCtr>().COL > 0)
                        {
                            ch = false;
                        }
                        arO[i] = ob2;
                    }
                }
                if (ch)
                {
                    for (int i = 0; i < arOj.Length; i++)
                    {
                        arO[i].GetComponent<SqrTrigCtr>().chActBong();
                    }
                }
            }
            else
            {
                ojecHold.transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x - mPos.x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y - mPos.y, ojecHold.transform.position.z);
                // The drag counts as a move after the pointer travels over 0.3 world units from
                // the press point; the block is then shown at full scale.
                if (Vector2.Distance(posiA, Camera.main.ScreenToWorldPoint(Input.mousePosition))>0.3f)
                {
                    move = true;
                    ojecHold.transform.localScale = Vector3.one;
                }
            }
        }
    }
    /// <summary>
    /// setTx(4) refreshes both power-up counts and loads score and best before the board is built
    /// from saved or empty state.
    /// </summary>
    private void taoGame()
    {
        setTx(4);
        createArSqr(0);
        PopupCtr2.instan.setBG(true);
    }
    /// <summary>
    /// nw of 0 restores a saved game if one exists. A value above 0 starts fresh: it clears the
    /// saved flag and empties all slots, and nw of 1 also resets Score. Cells are created only on
    /// the first call (GameLoad.lok); later calls only reset their colours.
    /// </summary>
    public void createArSqr(int nw)
    {
        bool old = false;
        if (nw > 0)
        {
            PlayerPrefs.SetInt(GameLoad._FIRST_TRIGON, 0);
            if (nw == 1)
            {
                Score = 0;
            }
            for (int i = 0; i < 3; i++)
            {
                arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist = 0;
            }
        }
        else
        {
            if (PlayerPrefs.GetInt(GameLoad._FIRST_TRIGON) > 0)
            {
                old = true;
            }
        }
        int oddRow = 0, down = 0, ci = 0, dem = 0;
        // The layout table holds sz * 2sz = 128 flags, one per grid spot. A "1" makes a cell, and
        // dem counts the cells, which must reach no more than 96.
        string[] acon = GameLoad._TableTrigon.Split(char.Parse(","));
        string[] a1 = new string[] {
            "0","1"
        };
        string[] arB = new string[] {
            "0","1"
        };
        if (old)
        {
            // Saved colours are one value per cell index. The slot string is "0" followed by three
            // "-exist,block,colour" entries, which is why the loop starts at index 1.
            a1 = PlayerPrefs.GetString(GameLoad._ARSQR_TRIGON).Split(char.Parse(","));
            arB = PlayerPrefs.GetString(GameLoad._BLOCKMOVE_TRIGON).Split(char.Parse("-"));
            for (int i = 1; i < 4; i++)
            {
                string[] a2 = arB[i].Split(char.Parse(","));
                if (int.Parse(a2[0]) > 0)
                {
                    arBlockHold[i - 1].GetComponent<blockHoldTrigCtr>().createBlockH(int.Parse(a2[1]), int.Parse(a2[2]));
                    setActImRota(arBlockHold[i - 1].name, true);
                }
            }
        }
        for (int i = 0; i < sz; i++)
        {
            for (int ii = 0; ii < sz + sz; ii++)
            {
                if (acon[ci] == "1")
                {
                    if (!GameLoad.lok)
                    {
                        // Column 0 is placed leftmost and row 0 at the top, centred on boxSqr.
                        // With sz 8, ii = 0 gives wx = 7.5 spacings, so x = centre - 7.5 spacings.
                        float wx = ((sz + sz - 1) * GameLoad._Space2) / 2 - ii * GameLoad._Space2;
                        float hy = ((sz - 1) * GameLoad._Space1) / 2 - i * GameLoad._Space1;
                        // oddRow and down alternate 0,1 per row and per column. Odd rows move one
                        // spacing left, and cells in odd columns sit raised by _Space and turned
                        // 180 degrees.
                        if (oddRow > 0)
                        {
                            wx -= GameLoad._Space2;
                        }
                        if (down == 1)
                        {
                            hy += GameLoad._Space;
                        }
                        arSqr[dem] = Instantiate(prSqr, new Vector2(boxSqr.transform.position.x - wx, boxSqr.transform.position.y + hy), Quaternion.identity);
                        arSqr[dem].GetComponent<RectTransform>().SetParent(boxSqr.transform);
                        arSqr[dem].GetComponent<RectTransform>().localScale = Vector3.one;
                        arSqr[dem].transform.localPosition = new Vector3(arSqr[dem].transform.localPosition.x, arSqr[dem].transform.localPosition.y,0);
                        // Because every row has an even count of columns, down resets at each row
                        // and chanLe % 2 equals down, the value that decided the 180 degree turn.
                        arSqr[dem].GetComponent<SqrTrigCtr>().chanLe = ii;
                        if (down > 0)
                        {
                            arSqr[dem].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 180));
                            // Child 1 is turned back so it is not shown upside down in flipped
                            // cells.
                            arSqr[dem].transform.GetChild(1).transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -180));
                        }
                    }
                    if (old)
                    {
                        int col = int.Parse(a1[dem]);
                        if (col > 0)
                        {
                            arSqr[dem].GetComponent<SqrTrigCtr>().setConfigSqr(col);
                        }   
                    }
                    else
                    {
                        arSqr[dem].GetComponent<SqrTrigCtr>().setConfigSqr(0);
                    }                    
                    dem++;
                }
                down++;
                if (down > 1)
                {
                    down = 0;
                }
                ci++;
            }
            oddRow++;
            if (oddRow > 1)
            {
                oddRow = 0;
            }
        }
        PopupCtr2.instan.getIdxUiTop(true, Score);
        GameLoad.lok = true;
        chCreBlockH();
    }
    /// <summary>
    /// Shows or hides the rotate marker of the slot whose GameObject has this name, or of all
    /// three; any other name does nothing.
    /// </summary>
    private void setActImRota(string name, bool on)
    {
        switch (name)
        {
            case "block (0)":
                imRotaBlock[0].SetActive(on);
                break;
            case "block (1)":
                imRotaBlock[1].SetActive(on);
                break;
            case "block (2)":
                imRotaBlock[2].SetActive(on);
                break;
            case "all":
                imRotaBlock[0].SetActive(on);
                imRotaBlock[1].SetActive(on);
                imRotaBlock[2].SetActive(on);
                break;
        }
    }

    /// <summary>
    /// arOj is the active pieces of the dragged block and arO the cells matched to them; both are
    /// filled when a drag starts.
    /// </summary>
    GameObject[] arOj;
    GameObject[] arO;

    /// <summary>
    /// A drop succeeds only if every piece lands on an empty cell of the same parity. nS1 counts
    /// the pieces tried, and a miss ends the loop early (i = 100), so cou stays lower than nS1 and
    /// the drop is refused.
    /// </summary>
    private void checkLay()
    {
        int cou = 0;
        nS1 = 0;
        for (int i = 0; i < arOj.Length; i++)
        {
            nS1++;
            GameObject ob2 = FScript._checkLayer(arOj[i].transform.position, "SQR");                
            if (ob2 != null)
            {
                // The piece's label number and the cell's column must have equal parity, so an
                // upward piece cannot fill a downward cell and the reverse.
                int nk = int.Parse(arOj[i].transform.GetChild(0).GetComponent<Text>().text) % 2;
                int ny = ob2.GetComponent<SqrTrigCtr>().chanLe % 2;                    
                if (nk == ny && ob2.GetComponent<SqrTrigCtr>().COL<=0)
                {
                    arO[cou] = ob2;
                    cou++;
                }
                else
                {
                    i = 100;
                }
            }
            else
            {
                i = 100;
            }
        }
        if (cou>0 && cou==nS1)
        {
            for (int i = 0; i < cou; i++)
            {
                // The stored colour is the block's _ncl plus one, because a COL of 0 means empty.
                arO[i].GetComponent<SqrTrigCtr>().setConfigSqr(ojecHold.GetComponent<blockHoldTrigCtr>()._ncl+1);
            }
            PopupCtr2.instan.onUiText(new Vector3(ojecHold.transform.position.x, ojecHold.transform.position.y+ 0.5f,0), nS1);                
            // setReturnB(3) handles a placed block and setReturnB(4) a refused one; checkEat then
            // runs shortly after the cells are coloured.
            ojecHold.GetComponent<blockHoldTrigCtr>().setReturnB(3);
            PopupCtr2.instan.playCountdownGiftBox();//đếm ngược giftbox
            Invoke("checkEat", 0.1f);
        }
        else
        {
            FScript._play(AudioCtr.instance.pDown);
            setActImRota(ojecHold.name, true);
            ojecHold.GetComponent<blockHoldTrigCtr>().setReturnB(4);
        }
        ojecHold = null;
    }
    public void myParent()
    {
        for (int i = 0; i < 3; i++)
        {
            arBlockHold[i].transform.SetParent(boxBlock.transform);
        }
    }
    /// <summary>
    /// Deals when all three slots are empty: slots 0 and 1 get ids 0..12 and slot 2 gets 13..31
    /// (Random.Range excludes the top value). Each id differs from the three last dealt, and
    /// colours cycle 0..5.
    /// </summary>
    private void chCreBlockH()
    {
        bool oph = true;
        for (int i = 0; i < 3; i++)
        {
            if (arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist > 0)
            {
                oph = false;
            }
        }
        if (oph)
        {
            int kc = 13;
            int kcc = 0;
            for (int i = 0; i < 3; i++)
            {
                arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist = 1;
                if (i == 2)
                {
                    kcc = 13;
                    kc = 32;
                }
                int id = Random.Range(kcc, kc);
                while (id == iSS[0] || id == iSS[1] || id == iSS[2])
                {
                    id = Random.Range(kcc, kc);
                }
                arBlockHold[i].GetComponent<blockHoldTrigCtr>().createBlockH(id, demColor);
                demColor++;
                if (demColor>5)
                {
                    demColor = 0;
                }
                iSS[i] = id;
            }
            setActImRota("all", true);   
        }
        // After each settle step this checks for game over; otherwise play resumes.
        if (checkOver())
        {
            ojecHold = null;
            PopupCtr2.instan.pnConfirmation(1);
            FScript._play(AudioCtr.instance.confirm);
        }
        else
        {
            PopupCtr2.instan.checkOnPlay();
        }
        // goiAtBt lets only one pending atBt exist, so useIt is cleared 0.2 s after the latest
        // settle step.
        if (!goiAtBt)
        {
            goiAtBt = true;
            Invoke("atBt", 0.2f);
        }
    }
    private void atBt()
    {
        GameLoad.useIt = false;
        goiAtBt = false;
    }
    /// <summary>
    /// Finds every line whose cells are all filled and scores the sum of their lengths plus the
    /// pieces just placed. For example, a 4-piece drop that fills lines of 7 and 9 cells adds 7 + 9
    /// + 4 = 20.
    /// </summary>
    private void checkEat()
    {
        int[] cng = new int[15];
        coun = 0;
        leng = 0;
        for (int i = 0; i < arCh.Length; i++)
        {
            string[] arChHol = arCh[i].Split(char.Parse(","));
            bool isEat = true;
            for (int ii = 0; ii < arChHol.Length; ii++)
            {
                if (arSqr[int.Parse(arChHol[ii])].GetComponent<SqrTrigCtr>().COL <= 0)
                {
                    isEat = false;
                }
            }
            if (isEat)
            {
                arIe[coun] = i;
                cng[coun] = arChHol.Length;
                if (leng < arChHol.Length)
                {
                    leng = arChHol.Length;
                }
                coun++;
            }
        }
        int conSco = 0;
        if (coun > 0)
        {
            for (int i = 0; i < coun; i++)
            {
                string[] arChHol = arCh[arIe[i]].Split(char.Parse(","));
                int han = arChHol.Length / 2;
                // Each line's floating score is placed at its middle cell.
                PopupCtr2.instan.onUiText(arSqr[int.Parse(arChHol[han])].transform.position, arChHol.Length);
                conSco += cng[i];
            }
            // One coroutine clears every cleared line step by step, then deals and checks for game
            // over once.
            StartCoroutine(offSqr(0));
        }
        else
        {
            // With no full line, dealing and the game-over check run after 0.3 s.
            Invoke("chCreBlockH", 0.3f);
        }
        addSco(conSco + nS1);
        if (coun > 1)
        {
            FScript._play(AudioCtr.instance.combo);
            CallEffCombo(coun, true);
        }
        else if (coun == 1)
        {
            FScript._play(AudioCtr.instance.eatRow);
        }
        else
        {
            FScript._play(AudioCtr.instance.pUp);
        }
    }

    /// <summary>
    /// onl true shows the combo effect in front (sorting order 58) and starts its animation with
    /// the line count; false only moves it back to order 47.
    /// </summary>
    public void CallEffCombo(int sw, bool onl)
    {
        if (onl)
        {
            effCombo.SetActive(true);
            effCombo.GetComponent<MeshRenderer>().sortingOrder = 58;
            effCombo.transform.localPosition = new Vector3(21, -9, 0);
            effCombo.GetComponent<effComboCtr>()._runAnim(sw, 0);
        }
        else
        {
            effCombo.GetComponent<MeshRenderer>().sortingOrder = 47;
        }
    }

    /// <summary>
    /// Each frame clears position ct of every full line until the longest one is done. With lines
    /// of 7 and 9, steps 7 and 8 clear only the longer line. Dealing follows 0.26 s later.
    /// </summary>
    private IEnumerator offSqr(int ct)
    {
        yield return 0;
        if (ct < leng)
        {
            for (int i = 0; i < coun; i++)
            {
                string[] arChHol = arCh[arIe[i]].Split(char.Parse(","));
                if (arChHol.Length > ct)
                {
                    arSqr[int.Parse(arChHol[ct])].GetComponent<SqrTrigCtr>().setConfigSqr(0);
                }
            }
            StartCoroutine(offSqr(ct+1));
        }
        else
        {
            Invoke("chCreBlockH", 0.26f);
        }
    }
    /// <summary>
    /// Finds the rotation group of block id loai and moves to the next id in it, wrapping to the
    /// first. nh true returns the group instead. For example, 10 is in group 2 (5..10), so the next
    /// id is 11, which exceeds arMax[2] and wraps to 5.
    /// </summary>
    public int xetBlockRota(int loai, bool nh)
    {
        int se = 0, coM = 0;
        if (loai >= 0 && loai < 2)
        {
            coM = 0;
        }
        if (loai >= 2 && loai < 5)
        {
            coM = 1;
        }
        if (loai >= 5 && loai < 11)
        {
            coM = 2;
        }
        if (loai >= 11 && loai < 13)
        {
            coM = 3;
        }
        if (loai >= 13 && loai < 19)
        {
            coM = 4;
        }
        if (loai >= 19 && loai < 21)
        {
            coM = 5;
        }
        if (loai >= 21 && loai < 23)
        {
            coM = 6;
        }
        if (loai >= 23 && loai < 25)
        {
            coM = 7;
        }
        if (loai >= 25 && loai < 31)
        {
            coM = 8;
        }
        if (loai >= 31)
        {
            coM = 9;
        }
        loai = loai + 1;
        if (loai > arMax[coM])
        {
            loai = arMin[coM];
        }
        if (!nh)
        {
            se = loai;
        }
        else
        {
            se = coM;
        }
        return se;
    }
    /// <summary>
    /// Marks each slot by whether its block fits as shown (setReturnB 1 or 0). If none fits, every
    /// other orientation of each block is tried. Game over only when no block fits in any
    /// orientation. The game is saved on every call.
    /// </summary>
    private bool checkOver()
    {
        bool isOver = true;
        for (int i = 0; i < 3; i++)
        {
            if (arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist > 0)
            {
                if (chOv(arBlockHold[i].GetComponent<blockHoldTrigCtr>()._blockCur))
                {                    
                    arBlockHold[i].GetComponent<blockHoldTrigCtr>().setReturnB(1);
                    isOver = false;
                }
                else
                {
                    arBlockHold[i].GetComponent<blockHoldTrigCtr>().setReturnB(0);
                }
            }
        }
        if (isOver)
        {
            for (int i = 0; i < 3; i++)
            {
                if (arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist > 0)
                {
                    int cbl = arBlockHold[i].GetComponent<blockHoldTrigCtr>()._blockCur;
                    int coM = xetBlockRota(cbl, true);
                    for (int ii = 0; ii < lengRota[coM]; ii++)
                    {
                        cbl = xetBlockRota(cbl, false);
                        if (chOv(cbl))
                        {
                            isOver = false;
                            ii = 100;                            
                            i = 100;
                        }
                    }
                }
            }
        }

        saveGame();
        return isOver;
    }
    /// <summary>
    /// Each block id has "-" separated placements, each a list of cell indices; ids 0 and 1 use one
    /// index per placement. True if any placement has only empty cells, and the search stops at the
    /// first one.
    /// </summary>
    private bool chOv(int curBl)
    {
        bool fits = false;
        string[] arChHolB = GameLoad.arChTrg[1].arNameOb[curBl].Split(char.Parse("-"));
        for (int i = 0; i < arChHolB.Length; i++)
        {
            string[] arChHol2;
            if (curBl > 1)
                arChHol2 = arChHolB[i].Split(char.Parse(","));
            else
            {
                arChHol2 = new string[1];
                arChHol2[0] = arChHolB[i];
            }
            bool ched = true;
            for (int ii = 0; ii < arChHol2.Length; ii++)
            {
                if (arSqr[int.Parse(arChHol2[ii])].GetComponent<SqrTrigCtr>().COL > 0)
                {
                    ched = false;
                    ii = 1000;
                }
            }
            if (ched)
            {
                fits = true;
                i = 1000;
            }
        }
        return fits;
    }
    /// <summary>
    /// Points collect in more. A new counting coroutine starts only when none is running, so extra
    /// points just join the running count.
    /// </summary>
    private void addSco(int sc)
    {
        if (more <= 0)
        {
            StartCoroutine(setScoTx(0.01f));
        }
        more += sc;
    }
    /// <summary>
    /// Each tick adds 1 while fewer than 10 points are pending; at 10 or more it jumps so only 9
    /// remain. For example, 25 pending adds 16 at once, then 1 per tick nine times, 25 in all.
    /// </summary>
    private IEnumerator setScoTx(float tii)
    {
        yield return new WaitForSeconds(tii);
        if (more > 0)
        {
            if (more < 10)
            {
                Score += 1;
            }
            else
            {
                Score += (more - 9);
                more = more - (more - 10);
            }
            PopupCtr2.instan.getIdxUiTop(true, Score);
            if (Score>Best)
            {
                Best = Score;
                PopupCtr2.instan.getIdxUiTop(false, Best);
            }
            more -= 1;
            StartCoroutine(setScoTx(tii));
        }
    }
    /// <summary>
    /// Each count shows as a number if above 0, or else child 1 under the button is shown in its
    /// place. sw 1 refreshes the bomb text, 2 the swap text, above 3 both, and 3 or above reloads
    /// score and best.
    /// </summary>
    public void setTx(int sw)
    { 
        if (PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON) > 0)
        {
            bomTx.gameObject.SetActive(true);
            Uid1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            bomTx.gameObject.SetActive(false);
            Uid1.transform.GetChild(4).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt(GameLoad._DEL_TRIGON) > 0)
        {
            delTx.gameObject.SetActive(true);
            Uid1.transform.GetChild(4).transform.GetChild(1).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            delTx.gameObject.SetActive(false);
            Uid1.transform.GetChild(4).transform.GetChild(1).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
        }
        if (sw>3 || sw==1)
        {
            bomTx.text = PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON) + "";
        }
        if (sw > 3 || sw == 2)
        {
            delTx.text = PlayerPrefs.GetInt(GameLoad._DEL_TRIGON) + "";
        }
        if (sw>=3)
        {
            Score = PlayerPrefs.GetInt(GameLoad._SCORE_TRIGON);
            PopupCtr2.instan.getIdxUiTop(true, Score);
            Best = PlayerPrefs.GetInt(GameLoad._BEST_TRIGON);
            PopupCtr2.instan.getIdxUiTop(false, Best);
        }
    }

    /// <summary>
    /// Runs on both pause and resume. A held block is sent back and the drag and input flags are
    /// reset, so play cannot stay locked.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (ojecHold != null)
        {
            ojecHold.GetComponent<blockHoldTrigCtr>().setReturnB(4);
        }
        GameLoad.stMove = false;
        PopupCtr2.instan.checkOnPlay();
        GameLoad.useIt = false;
    }

    /// <summary>
    /// With stock, one bomb is used and three cell groups are cleared after the effect starts;
    /// without stock, the shop opens and input is unlocked.
    /// </summary>
    private void bomBt()
    {
        if (PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON) > 0)
        {
            effBomb.SetActive(true);
            effBomb.GetComponent<effBombCtr>()._runAnim("trigon");
            PlayerPrefs.SetInt(GameLoad._BOMB_TRIGON, PlayerPrefs.GetInt(GameLoad._BOMB_TRIGON) - 1);
            setTx(1);
            StartCoroutine(delSqr(0, 0.5f));
            Invoke("SoundBom", 0.4f);
        }
        else
        {
            PopupCtr2.instan.shopBt();
            GameLoad.useIt = false;
        }
    }
    
    /// <summary>
    /// _arBom holds three "-" separated groups of cell indices. Group 0 clears after 0.5 s and the
    /// next ones 0.06 s apart, then dealing runs 0.78 s later.
    /// </summary>
    private IEnumerator delSqr(int sw, float sti)
    {
        yield return new WaitForSeconds(sti);
        if (sw<3)
        {
            string[] rt = GameLoad._arBom.Split(char.Parse("-"));
            string[] sqs = rt[sw].Split(char.Parse(","));
            for (int i = 0; i < sqs.Length; i++)
            {
                arSqr[int.Parse(sqs[i])].GetComponent<SqrTrigCtr>().setConfigSqr(0);
            }
            StartCoroutine(delSqr(sw + 1, 0.06f));
        }
        else
        {
            Invoke("chCreBlockH", 0.78f);
        }
    }
    private void SoundBom()
    {
        FScript._play(AudioCtr.instance.bomb);
    }

    /// <summary>
    /// Uses one swap charge to send back the blocks in the slots and deal three new ones after 0.4
    /// s; without charges it opens the shop.
    /// </summary>
    private void renewalBt()
    {
        if (PlayerPrefs.GetInt(GameLoad._DEL_TRIGON) > 0)
        {
            effDelBlock.SetActive(true);
            effDelBlock.GetComponent<effDelBlockCtr>()._runAnim();
            for (int i = 0; i < 3; i++)
            {
                if (arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist > 0)
                {
                    arBlockHold[i].GetComponent<blockHoldTrigCtr>().setReturnB(2);
                }
            }            
            PlayerPrefs.SetInt(GameLoad._DEL_TRIGON, PlayerPrefs.GetInt(GameLoad._DEL_TRIGON) - 1);
            setTx(2);

            Invoke("creNewB", 0.4f);
            FScript._play(AudioCtr.instance.delblock);
        }
        else
        {
            PopupCtr2.instan.shopBt();
            GameLoad.useIt = false;
        }
    }
    /// <summary>
    /// New ids are drawn from 0..4 and differ from the three last dealt; as each slot updates iSS,
    /// at most three ids are excluded, so two always stay free.
    /// </summary>
    private void creNewB()
    {
        for (int i = 0; i < 3; i++)
        {
            int id = Random.Range(0, 5);
            while (id == iSS[0] || id == iSS[1] || id == iSS[2])
            {
                id = Random.Range(0, 5);
            }
            arBlockHold[i].GetComponent<blockHoldTrigCtr>().createBlockH(id, demColor);
            demColor++;
            if (demColor > 5)
            {
                demColor = 0;
            }
            iSS[i] = id;
        }
        setActImRota("all", true);
        Invoke("chCreBlockH", 0.2f);
    }

    /// <summary>
    /// Writes slots as "0-exist,block,colour" times three, the score including pending points, and
    /// all 96 cell colours comma-separated. The best score is raised and sent to the leaderboard
    /// when beaten, and the saved flag is set so the next start restores this state.
    /// </summary>
    public void saveGame()
    {
        string ss = "0";
        for (int i = 0; i < 3; i++)
        {
            string sa = "-0,0,0";
            if (arBlockHold[i].GetComponent<blockHoldTrigCtr>().Exist > 0)
            {
                sa = "-1," + arBlockHold[i].GetComponent<blockHoldTrigCtr>()._blockCur + "," + arBlockHold[i].GetComponent<blockHoldTrigCtr>()._ncl;
            }
            ss += sa;
        }

        int tScore = Score + more;
        if (tScore > PlayerPrefs.GetInt(GameLoad._BEST_TRIGON))
        {
            PlayerPrefs.SetInt(GameLoad._BEST_TRIGON, tScore);
            NetworkCtr.AddScoreToLeaderboard("LEADERBOARD_ID_PLACEHOLDER",tScore);
        }


        PlayerPrefs.SetInt(GameLoad._SCORE_TRIGON, tScore);    
        
        
        PlayerPrefs.SetString(GameLoad._BLOCKMOVE_TRIGON, ss);
        ss = string.Empty;
        for (int i = 0; i < 96; i++)
        {
            if (i < 95)
            {
                ss += arSqr[i].GetComponent<SqrTrigCtr>().COL + ",";
            }
            else
            {
                ss += string.Empty + arSqr[i].GetComponent<SqrTrigCtr>().COL;
            }
        }
        PlayerPrefs.SetString(GameLoad._ARSQR_TRIGON, ss);        
        if (PlayerPrefs.GetInt(GameLoad._FIRST_TRIGON) == 0)
        {
            PlayerPrefs.SetInt(GameLoad._FIRST_TRIGON, 1);
        }
    }

}
