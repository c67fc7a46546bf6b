/*
 * Runs a 10×10 merge-line board on a Unity UI canvas. It builds the grid of SqrLineCtr cells,
 * resumes or seeds the board from PlayerPrefs, and places pending pieces. When the player targets
 * a cell, a two-phase greedy search finds a path for the selected piece, and the piece is stepped
 * along it. After each move, a chain of coroutines and Invoke calls runs in order: moveSqr,
 * checkEat, tiepChEat, tiep1 and actiSqrNew, with checKId and finish3 in some branches. They clear
 * runs of five or more equal ids, upgrade the piece, handle ids 9, 10 and 11 (tracked by the Rock,
 * Bom and Monster counters), then activate pending pieces or spawn new ones. Shared fields (x1/y1,
 * _id, de, arObj3, arEat, CrNew, the counters) carry state between these steps, so each step
 * expects the previous one to have set them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Board controller reached through the static instance; every step after a move runs inside this
/// class, and the outcome is reported to PopupCtr2.instan.
/// </summary>
public class GameMixLine : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake only when still null, so a later second instance leaves the first one
    /// registered.
    /// </summary>
    public static GameMixLine instance;
    /// <summary>
    /// The code uses UiE1's children by index: child 1 is the board container (box1), child 2 holds
    /// the projectile and smoke pools, child 3 holds the bomb button (0) and the monster button
    /// (1).
    /// </summary>
    [SerializeField] GameObject UiE1, effBomStar, effBomG, BomMixLine, effCombo, effNhapLine, prSqrl, prUiDan, prSmoke;
    public GameObject obMter;
    public Sprite[] spBgSqr, imSqr;
    GameObject[] arMonster = new GameObject[2];
    /// <summary>
    /// Indexed [x, y]: x is the column (left to right) and y the row (top to bottom), matching the
    /// positions computed in creatArSqr and the X/Y that getName gives each cell.
    /// </summary>
    GameObject[,] arSqr = new GameObject[10, 10];
    /// <summary>
    /// Pools of 50 projectiles and 50 smokes, filled by the first 50 cells of the first board
    /// build; checKId and finish3 index them by the number of targets.
    /// </summary>
    GameObject[] arHU = new GameObject[50];
    GameObject[] arSmoke = new GameObject[50];
    GameObject[] arEat;
    /// <summary>
    /// Pending pieces: cells that already show an id but have Exist false until actiSqrNew
    /// activates them.
    /// </summary>
    [SerializeField] GameObject[] arNewSqr;
    GameObject box1, ob2;
    /// <summary>
    /// ob1 is the selected piece that checkSqr moves; obBom, when non-null, is the bomb cell that
    /// checkEat and tiepChEat detonate.
    /// </summary>
    public GameObject ob1, obBom;
    [SerializeField] Text bomTx, killMterTx;
    /// <summary>
    /// Random.Range(int, int) excludes its upper bound, so crYD yields ordinary ids from minId to
    /// maxId - 1; maxId grows as merges produce higher ids.
    /// </summary>
    [SerializeField] int minId = 1, maxId = 2;
    /// <summary>
    /// ldCreM counts down clears until a monster may spawn; Creat1 is the number of pending pieces;
    /// Rock, Bom and Monster count cells with ids 9, 10 and 11.
    /// </summary>
    [SerializeField] int ldCreM, Creat1, Bom, Rock, Monster;
    /// <summary>
    /// Number of pending pieces found already occupied in actiSqrNew; it is added to the next spawn
    /// count (Creat1 = 2 + actNewS).
    /// </summary>
    public int actNewS;
    /// <summary>
    /// x1/y1 is the current anchor cell (the next path step during search, the merge cell
    /// afterwards); Dx/Dy is the search goal; de is an index into arObj3 while moving and a clear
    /// radius while eating.
    /// </summary>
    int curNsqr, _id, _tiMe, x1, y1, minIdA, idA1, idA2, idx, de, Dx, Dy;
    /// <summary>
    /// onMove permits the monster's turn and is set true again only when a spawn leaves more than 5
    /// empty cells; fisYD limits crYD to one special id until a move lands; CrNew is true from a
    /// landing until the first clear, and while true, pending pieces are activated.
    /// </summary>
    bool onMove = true, fisYD, CrNew;
    float dtcAB;
    /// <summary>
    /// arTiLe has 2 non-zero entries out of 10, so crYD takes its special branch 20% of the time;
    /// arIdDB then picks id 9 in 6 of 8 draws and id 10 in 2 of 8.
    /// </summary>
    int[] arTiLe = { 0, 0, 0, 1, 0, 0, 0, 0, 1, 0 }, arIdDB = { 9, 9, 10, 9, 9, 10, 9, 9 };
    /// <summary>
    /// list1 holds side branches recorded during path search for backtracking; list2 holds the path
    /// of the second search phase in visiting order (and is reused in checKId for rock targets).
    /// </summary>
    List<GameObject> list1 = new List<GameObject>();
    List<GameObject> list2 = new List<GameObject>();
    [SerializeField] GameObject[] arObj3;
    /// <summary>
    /// _nCb counts consecutive clears for the combo effect; more holds points not yet added to
    /// Score by setScoTx.
    /// </summary>
    int _nCb = 1, more;
    public int Score, Best, ccll = 1;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Applies the screen-fit ratio from GameLoad to this canvas before any layout is used.
        UiE1.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
    }
    private void Start()
    {
        box1 = UiE1.transform.GetChild(1).gameObject;
        // Both buttons accept a press only when no action is running and play is on; they set Act
        // and clear onPlay before starting the effect, which blocks a second press meanwhile.
        UiE1.transform.GetChild(3).transform.GetChild(0).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!GameLoad.Act && GameLoad.onPlay)
            {
                GameLoad.Act = true;
                GameLoad.onPlay = false;
                bomGameBt();
            }
        });
        UiE1.transform.GetChild(3).transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
        {
            if (!GameLoad.Act && GameLoad.onPlay)
            {
                GameLoad.Act = true;
                GameLoad.onPlay = false;
                killMonsterBt();
            }
        });
        // Resets the config before the board exists; the board itself is built 0.3 s later by
        // taoGame.
        PopupCtr2.instan.setCM();
        resetConfigGMLine();
        Invoke("taoGame", 0.3f);
    }
    // Update is called once per frame
    void Update()
    {

    }
    void taoGame()
    {
        // setTx(3) loads Best and Score from PlayerPrefs first, so creatArSqr (resume path) and
        // the top UI show stored values.
        setTx(3);
        creatArSqr(0);
        PopupCtr2.instan.setBG(true);
    }
    /// <summary>
    /// Restores spawn limits and counters to a fresh game: only id 1 can spawn (maxId 2 is
    /// exclusive), the monster button is disabled, and ldCreM = 4 clears must happen before a
    /// monster can appear.
    /// </summary>
    public void resetConfigGMLine()
    {
        minId = 1;
        maxId = 2;
        Rock = 0;
        Bom = 0;
        Monster = 0;
        obBom = null;
        ob1 = null;
        obMter.SetActive(false);
        UiE1.transform.GetChild(3).transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
        UiE1.transform.GetChild(3).transform.GetChild(1).GetComponent<Button>().enabled = false;
        ldCreM = 4;
        actNewS = 0;
        Creat1 = 0;
    }
    /// <summary>
    /// nw &gt; 0 starts a new game (nw == 1 also zeroes Score, other positive values keep it); nw
    /// == 0 resumes when the saved flag is set. Cells are instantiated only while GameLoad.lok is
    /// false, and later calls reuse them.
    /// </summary>
    public void creatArSqr(int nw)
    {
        bool cr = false;
        if (nw > 0)
        {
            PlayerPrefs.SetInt(GameLoad._FIRST_MIXLINE, 0);
            if (nw == 1) Score = 0;
            resetConfigGMLine();
        }
        else
        {
            if (PlayerPrefs.GetInt(GameLoad._FIRST_MIXLINE) > 0)
            {
                cr = true;
            }
        }
        string[] sple = null;
        if (cr)
        {
            // Board string: 100 entries joined by '-', each "id,exist,tiMe", in i-then-j order
            // exactly as saveGM writes it; config is "minId,maxId,Creat1,actNewS".
            sple = PlayerPrefs.GetString(GameLoad._ARSQR_MIXLINE).Split(char.Parse("-"));
            string[] coN = PlayerPrefs.GetString(GameLoad._CONFIG_MIXLINE).Split(char.Parse(","));
            minId = int.Parse(coN[0]);
            maxId = int.Parse(coN[1]);
            Creat1 = int.Parse(coN[2]);
            actNewS = int.Parse(coN[3]);
            // Sized from the saved Creat1; the loop below fills it with saved cells that have id >
            // 0 and exist 0, in grid order.
            arNewSqr = new GameObject[Creat1];
            Score = PlayerPrefs.GetInt(GameLoad._SCORE_MIXLINE);
        }
        int ij = 0, dk = 0;
        for (int i = 0; i < 10; i++)
        {
            bool altBg = false;
            // Alternating backgrounds: even columns start with sprite 0 and odd with sprite 1,
            // toggling per cell, so (0,0) gets 0, (0,1) gets 1 and (1,0) gets 1.
            if (i % 2 != 0)
            {
                altBg = true;
            }
            for (int j = 0; j < 10; j++)
            {
                if (!GameLoad.lok)
                {
                    // Centres the grid on box1: column 0 sits 4.5 spacings left of centre and row
                    // 0 sits 4.5 spacings above it, with y falling as j grows.
                    arSqr[i, j] = Instantiate(prSqrl, new Vector2(box1.transform.position.x - (9 * GameLoad._Space / 2) + i * GameLoad._Space, box1.transform.position.y + (9 * GameLoad._Space / 2) - j * GameLoad._Space), Quaternion.identity);
                    arSqr[i, j].transform.SetParent(box1.transform);
                    arSqr[i, j].transform.localScale = Vector3.one;
                    arSqr[i, j].GetComponent<SqrLineCtr>().getName(i, j);
                    if (!altBg)
                    {
                        arSqr[i, j].GetComponent<Image>().sprite = spBgSqr[0];
                        altBg = true;
                    }
                    else
                    {
                        arSqr[i, j].GetComponent<Image>().sprite = spBgSqr[1];
                        altBg = false;
                    }
                    // Only the first 50 cells create pool objects, which exactly fills the two
                    // 50-slot arrays.
                    if (ij < 50)
                    {
                        arHU[ij] = Instantiate(prUiDan);
                        arHU[ij].transform.SetParent(UiE1.transform.GetChild(2).transform.GetChild(0).transform);
                        arHU[ij].transform.localScale = Vector3.one;
                        arHU[ij].SetActive(false);
                        arSmoke[ij] = Instantiate(prSmoke);
                        arSmoke[ij].transform.SetParent(UiE1.transform.GetChild(2).transform.GetChild(1).transform);
                        arSmoke[ij].transform.localScale = new Vector3(100, 100, 100);
                        arSmoke[ij].SetActive(false);
                    }

                }
                // Clears the id before getId so a reused cell starts from zero in both the
                // new-game and resume paths.
                arSqr[i, j].GetComponent<SqrLineCtr>().id = 0;
                if (cr)
                {
                    string[] sp = sple[ij].Split(char.Parse(","));
                    int id = int.Parse(sp[0]);
                    bool exi = int.Parse(sp[1]) > 0;
                    if (!exi && id > 0)
                    {
                        arNewSqr[dk] = arSqr[i, j];
                        dk++;
                    }
                    // Rebuilds the Rock, Bom and Monster counters from the saved board; a bomb
                    // cell also restores its timer from the third field.
                    if (id == 9)
                    {
                        Rock++;
                    }
                    if (id == 10)
                    {
                        Bom++;
                        arSqr[i, j].GetComponent<SqrLineCtr>().tiMe = int.Parse(sp[2]);
                    }
                    if (id == 11)
                    {
                        Monster++;
                        setActKillMter(true);
                    }
                    arSqr[i, j].GetComponent<SqrLineCtr>().Exist = exi;
                    arSqr[i, j].GetComponent<SqrLineCtr>().getId(id, true);
                }
                else
                {
                    // New game: every cell is blanked with id -1 before the three starting pieces
                    // are placed.
                    arSqr[i, j].GetComponent<SqrLineCtr>().getId(-1, false);
                }
                ij++;
            }
        }
        if (!cr)
        {
            // findSqr returns the empty cells shuffled, so taking the first three gives random
            // placements; these start as existing pieces, and then 2 pending ones are spawned.
            GameObject[] ar = findSqr();
            for (int i = 0; i < 3; i++)
            {
                int id = crYD();
                ar[i].GetComponent<SqrLineCtr>().Exist = true;
                ar[i].GetComponent<SqrLineCtr>().getId(id, true);
            }
            Creat1 = 2;
        }
        GameLoad.lok = true;
        // On resume (cr true), creNewSqr skips spawning, because the pending pieces were restored
        // above, and only checks for game over.
        creNewSqr(cr);
        PopupCtr2.instan.getIdxUiTop(true, Score);
    }

    /// <summary>
    /// Collects every cell with id &lt;= 0 into a shuffled array and returns null when none is
    /// empty; pending pieces carry an id, so they are not counted as empty.
    /// </summary>
    GameObject[] findSqr()
    {
        GameObject[] ar = new GameObject[100];
        GameObject[] arr = null;
        int ij = 0;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (arSqr[i, j].GetComponent<SqrLineCtr>().id <= 0)
                {
                    ar[ij] = arSqr[i, j];
                    ij++;
                }
            }
        }
        if (ij > 0)
        {
            arr = new GameObject[ij];
            for (int i = 0; i < ij; i++)
            {
                arr[i] = ar[i];
            }
            FScript.ShuffleArray(arr);
        }
        return arr;
    }
    /// <summary>
    /// Places Creat1 pending pieces on random empty cells, saves, and then decides between
    /// continuing and game over. cr true skips placement.
    /// </summary>
    void creNewSqr(bool cr)
    {
        bool go = false;
        GameObject[] ar = findSqr();
        if (ar != null)
        {
            if (!cr)
            {
                if (Creat1 > 0)
                {
                    arNewSqr = new GameObject[Creat1];
                }
                // Each pending piece is shown with Exist false. If empties run out at index i,
                // Creat1 becomes i (the number actually placed), go marks game over, and i = 100
                // ends the loop.
                for (int i = 0; i < Creat1; i++)
                {
                    int id = crYD();
                    if (ar.Length > i)
                    {
                        if (id == 10)
                        {
                            // Bomb timers are drawn from 5 to 10 inclusive.
                            ar[i].GetComponent<SqrLineCtr>().tiMe = Random.Range(5, 11);
                        }
                        // Once maxId exceeds 6, a rolled id 1 is spawned as id 8 instead.
                        if (id == 1 && maxId > 6)
                        {
                            id = 8;
                        }
                        ar[i].GetComponent<SqrLineCtr>().Exist = false;
                        ar[i].GetComponent<SqrLineCtr>().getId(id, true);
                        arNewSqr[i] = ar[i];
                    }
                    else
                    {
                        go = true;
                        Creat1 = i;
                        i = 100;
                    }
                }
                saveGM();
                // ar.Length is the empty count before this spawn, so 6 or more empties re-enable
                // the monster turn.
                if (ar.Length > 5)
                {
                    onMove = true;
                }
            }
        }
        else
        {
            go = true;
        }
        if (!go)
        {
            // checOver returning true means no movable piece has free space, so that also ends the
            // game.
            if (!checOver())
            {
                PopupCtr2.instan.checkOnPlay();
            }
            else
            {
                go = true;
            }
        }
        if (go)
        {
            onMove = false;
            PopupCtr2.instan.pnConfirmation(1);
            FScript._play(AudioCtr.instance.confirm);
        }
    }
    /// <summary>
    /// Returns true (stuck) unless some existing piece with id below 11 and not 9 has an orthogonal
    /// neighbour whose Exist is false. Pending cells count as free. Setting i and j to 100 leaves
    /// both loops at the first hit.
    /// </summary>
    bool checOver()
    {
        bool gm = true;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                int id = arSqr[i, j].GetComponent<SqrLineCtr>().id;
                if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist && id < 11 && id != 9)
                {
                    bool ck = false;
                    if (i + 1 < 10 && !arSqr[i + 1, j].GetComponent<SqrLineCtr>().Exist)
                    {
                        ck = true;
                        gm = false;
                        i = 100;
                        j = 100;
                    }
                    if (!ck && i - 1 >= 0 && !arSqr[i - 1, j].GetComponent<SqrLineCtr>().Exist)
                    {
                        ck = true;
                        gm = false;
                        i = 100;
                        j = 100;
                    }
                    if (!ck && j + 1 < 10 && !arSqr[i, j + 1].GetComponent<SqrLineCtr>().Exist)
                    {
                        ck = true;
                        gm = false;
                        i = 100;
                        j = 100;
                    }
                    if (!ck && j - 1 >= 0 && !arSqr[i, j - 1].GetComponent<SqrLineCtr>().Exist)
                    {

                        gm = false;
                        i = 100;
                        j = 100;
                    }
                }
            }
        }
        return gm;
    }
    /// <summary>
    /// Rolls an ordinary id, then may replace it with one special id. In the 20% branch it uses 9
    /// when maxId &gt; 5 and Rock &lt; 7, or 10 when maxId &gt; 6 and there is no bomb yet.
    /// Otherwise it uses 11 when maxId &gt; 6, ldCreM has reached 0 and no monster exists. fisYD
    /// blocks further specials until the next landing.
    /// </summary>
    int crYD()
    {
        int id = Random.Range(minId, maxId);
        if (arTiLe[Random.Range(0, 10)] > 0)
        {
            int idDB = arIdDB[Random.Range(0, 8)];
            if (maxId > 5 && idDB == 9 && Rock < 7 && !fisYD)
            {
                id = idDB;
                Rock++;
                fisYD = true;
            }
            if (maxId > 6 && idDB == 10 && Bom < 1 && Rock < 42 && !fisYD)
            {
                id = idDB;
                Bom++;
                fisYD = true;
            }
        }
        else
        {
            if (maxId > 6 && ldCreM <= 0 && Monster < 1 && !fisYD)
            {
                id = 11;
                Monster++;
                fisYD = true;
            }
        }
        return id;
    }
    /// <summary>
    /// Starts pathfinding from ob1 to target. Phase 1 walks from ob1 toward the target over cells
    /// whose idA is 0 or 1, marking branch cells 2 and path cells 3. Phase 2 then walks back from
    /// the target over those marked cells, marking 1 and 4 and filling list2 with ordered path
    /// cells.
    /// </summary>
    public void checkSqr(GameObject target)
    {
        list1.Clear();
        minIdA = 0;
        idA1 = 2;
        idA2 = 3;
        idx = 0;
        Dx = target.GetComponent<SqrLineCtr>().X;
        Dy = target.GetComponent<SqrLineCtr>().Y;
        ob2 = target;
        ob1.GetComponent<SqrLineCtr>().idA = idA2;
        PopupCtr2.instan.playCountdownGiftBox();
        sarchP2(false, ob1);
    }
    /// <summary>
    /// Resumes the search from the list1 branch at index uh; in phase 2 (agan), the branch also
    /// joins list2 with its order set to its index, so Optimal can find shortcuts.
    /// </summary>
    void sarchP1(bool agan, int uh)
    {
        if (agan)
        {
            list1[uh].GetComponent<SqrLineCtr>().idA = idA2;
            list2.Add(list1[uh]);
            list2[list2.Count - 1].GetComponent<SqrLineCtr>().order = list2.Count - 1;
        }
        else
        {
            list1[uh].GetComponent<SqrLineCtr>().idA = idA2;
        }
        sarchP2(agan, list1[uh]);
    }

    /// <summary>
    /// One greedy step. Starting from the current cell's distance to the goal, each passable
    /// neighbour (+x, +y, -x, -y order) that is strictly closer becomes the candidate, so the
    /// closest one wins. The winner continues the path and the others are stored in list1. With no
    /// closer neighbour, it backtracks to the newest stored branch; with nothing stored, phase 1
    /// reports no path.
    /// </summary>
    void sarchP2(bool agan, GameObject ob)
    {
        dtcAB = Vector2.Distance(arSqr[Dx, Dy].transform.position, ob.transform.position);
        int Dix = ob.GetComponent<SqrLineCtr>().X, Diy = ob.GetComponent<SqrLineCtr>().Y;
        int ij = 0;
        bool ampg = false;
        GameObject[] arObj = new GameObject[4];
        float[] arDc = new float[4];
        if (Dix + 1 < 10)
        {
            // A neighbour is passable when its idA equals minIdA or minIdA + 1: 0 or 1 in phase 1,
            // and 2 or 3 in phase 2 (cells phase 1 reached).
            if (arSqr[Dix + 1, Diy].GetComponent<SqrLineCtr>().idA == minIdA || arSqr[Dix + 1, Diy].GetComponent<SqrLineCtr>().idA == minIdA + 1)
            {
                arDc[ij] = Vector2.Distance(arSqr[Dx, Dy].transform.position, arSqr[Dix + 1, Diy].transform.position);
                arObj[ij] = arSqr[Dix + 1, Diy];
                if (arDc[ij] < dtcAB)
                {
                    dtcAB = arDc[ij];
                    x1 = arSqr[Dix + 1, Diy].GetComponent<SqrLineCtr>().X;
                    y1 = arSqr[Dix + 1, Diy].GetComponent<SqrLineCtr>().Y;
                    ampg = true;
                }
                ij++;
            }
        }
        if (Diy + 1 < 10)
        {
            if (arSqr[Dix, Diy + 1].GetComponent<SqrLineCtr>().idA == minIdA || arSqr[Dix, Diy + 1].GetComponent<SqrLineCtr>().idA == minIdA + 1)
            {
                arDc[ij] = Vector2.Distance(arSqr[Dx, Dy].transform.position, arSqr[Dix, Diy + 1].transform.position);
                arObj[ij] = arSqr[Dix, Diy + 1];
                if (arDc[ij] < dtcAB)
                {
                    dtcAB = arDc[ij];
                    x1 = arSqr[Dix, Diy + 1].GetComponent<SqrLineCtr>().X;
                    y1 = arSqr[Dix, Diy + 1].GetComponent<SqrLineCtr>().Y;
                    ampg = true;
                }
                ij++;
            }
        }
        if (Dix - 1 >= 0)
        {
            if (arSqr[Dix - 1, Diy].GetComponent<SqrLineCtr>().idA == minIdA || arSqr[Dix - 1, Diy].GetComponent<SqrLineCtr>().idA == minIdA + 1)
            {
                arDc[ij] = Vector2.Distance(arSqr[Dx, Dy].transform.position, arSqr[Dix - 1, Diy].transform.position);
                arObj[ij] = arSqr[Dix - 1, Diy];
                if (arDc[ij] < dtcAB)
                {
                    dtcAB = arDc[ij];
                    x1 = arSqr[Dix - 1, Diy].GetComponent<SqrLineCtr>().X;
                    y1 = arSqr[Dix - 1, Diy].GetComponent<SqrLineCtr>().Y;
                    ampg = true;
                }
                ij++;
            }
        }
        if (Diy - 1 >= 0)
        {
            if (arSqr[Dix, Diy - 1].GetComponent<SqrLineCtr>().idA == minIdA || arSqr[Dix, Diy - 1].GetComponent<SqrLineCtr>().idA == minIdA + 1)
            {
                arDc[ij] = Vector2.Distance(arSqr[Dx, Dy].transform.position, arSqr[Dix, Diy - 1].transform.position);
                arObj[ij] = arSqr[Dix, Diy - 1];
                if (arDc[ij] < dtcAB)
                {
                    dtcAB = arDc[ij];
                    x1 = arSqr[Dix, Diy - 1].GetComponent<SqrLineCtr>().X;
                    y1 = arSqr[Dix, Diy - 1].GetComponent<SqrLineCtr>().Y;
                    ampg = true;
                }
                ij++;
            }
        }
        if (ij > 0)
        {
            // Phase 2 only walks cells phase 1 already reached, so when no neighbour is closer but
            // two or more exist, it still takes the nearest one to keep moving instead of
            // backtracking.
            if (agan && !ampg && ij > 1)
            {
                int iMin = 0;
                float dcMin = arDc[0];
                for (int i = 1; i < ij; i++)
                {
                    if (arDc[i] < dcMin)
                    {
                        dcMin = arDc[i];
                        iMin = i;
                    }
                }
                x1 = arObj[iMin].GetComponent<SqrLineCtr>().X;
                y1 = arObj[iMin].GetComponent<SqrLineCtr>().Y;
                ampg = true;
            }
            if (ampg)
            {
                for (int i = 0; i < ij; i++)
                {
                    if (arObj[i].GetComponent<SqrLineCtr>().X != x1 || arObj[i].GetComponent<SqrLineCtr>().Y != y1)
                    {
                        // Non-chosen neighbours are marked idA1, which takes them out of the
                        // passable pair for this phase, so each cell is queued at most once per
                        // phase.
                        list1.Add(arObj[i]);
                        arObj[i].GetComponent<SqrLineCtr>().idA = idA1;
                    }
                    else
                    {
                        arObj[i].GetComponent<SqrLineCtr>().idA = idA2;
                        if (agan)
                        {
                            list2.Add(arSqr[x1, y1]);
                            list2[list2.Count - 1].GetComponent<SqrLineCtr>().order = list2.Count - 1;
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < ij; i++)
                {
                    list1.Add(arObj[i]);
                    arObj[i].GetComponent<SqrLineCtr>().idA = idA1;
                }
            }
            // idx points one past the newest branch; the backtrack below decrements it before use.
            idx = list1.Count;
        }
        if (ampg)
        {
            // Reaching the goal in phase 1 swaps ends: the goal becomes ob1, the search restarts
            // from the target (ob2) with minIdA = 2, and list2 begins with the target.
            if (x1 == Dx && y1 == Dy)
            {
                if (!agan)
                {
                    list1.Clear();
                    list2.Clear();
                    list2.Add(ob2);
                    Dx = ob1.GetComponent<SqrLineCtr>().X;
                    Dy = ob1.GetComponent<SqrLineCtr>().Y;
                    idA1 = 1;
                    idA2 = 4;
                    ob2.GetComponent<SqrLineCtr>().idA = idA2;
                    minIdA = 2;
                    sarchP2(true, ob2);
                }
                else
                {
                    Optimal();
                }
            }
            else
            {
                sarchP2(agan, arSqr[x1, y1]);
            }
        }
        else if (idx > 0)
        {
            idx--;
            if (!agan)
            {
                sarchP1(false, idx);
            }
            else
            {
                sarchP1(true, idx);
            }
        }
        else
        {
            if (!agan)
            {
                ob1.transform.GetChild(0).GetComponent<Image>().color = Color.white;
                // No route exists: the selected piece's tint is reset and finish(false) plays the
                // failure feedback.
                finish(false);
            }
            else
            {
                // A phase-2 dead end only prints a message; the move does not continue.
                print("loi roi");
            }
        }
    }
    /// <summary>
    /// Shortens the phase-2 path. For each cell, if an orthogonal neighbour has an order at least 2
    /// higher, i jumps so that the next iteration continues from that neighbour, skipping the
    /// detour. Example: orders 0..6 where cell 2 touches cell 6 gives 0, 1, 2, 6. Off-path cells
    /// have order 0 after finish, so they never qualify.
    /// </summary>
    void Optimal()
    {
        GameObject[] ar = new GameObject[list2.Count];
        int tot = list2.Count;
        int it = 0;
        for (int i = 0; i < tot; i++)
        {
            ar[it] = list2[i];
            it++;
            int odx = list2[i].GetComponent<SqrLineCtr>().order;
            int amaX = list2[i].GetComponent<SqrLineCtr>().X, amaY = list2[i].GetComponent<SqrLineCtr>().Y;
            if (amaX + 1 < 10 && arSqr[amaX + 1, amaY].GetComponent<SqrLineCtr>().order >= (odx + 2))
            {
                odx = arSqr[amaX + 1, amaY].GetComponent<SqrLineCtr>().order;
                i = (odx - 1);
            }
            if (amaY + 1 < 10 && arSqr[amaX, amaY + 1].GetComponent<SqrLineCtr>().order >= (odx + 2))
            {
                odx = arSqr[amaX, amaY + 1].GetComponent<SqrLineCtr>().order;
                i = (odx - 1);
            }
            if (amaX - 1 >= 0 && arSqr[amaX - 1, amaY].GetComponent<SqrLineCtr>().order >= (odx + 2))
            {
                odx = arSqr[amaX - 1, amaY].GetComponent<SqrLineCtr>().order;
                i = (odx - 1);
            }
            if (amaY - 1 >= 0 && arSqr[amaX, amaY - 1].GetComponent<SqrLineCtr>().order >= (odx + 2))
            {
                odx = arSqr[amaX, amaY - 1].GetComponent<SqrLineCtr>().order;
                i = (odx - 1);
            }

        }
        // arObj3[0] is the target and arObj3[de] is ob1's cell (the last cell phase 2 added);
        // every cell before ob1 is shown with id 12 as the route.
        arObj3 = FScript.removeArrNull(ar);
        de = arObj3.Length - 1;
        for (int i = 0; i < de; i++)
        {
            arObj3[i].GetComponent<SqrLineCtr>().getId(12, false);
        }
        // The moving id and, for a bomb, its timer are stored before the cells change, because
        // moveSqr rewrites them step by step.
        _id = ob1.GetComponent<SqrLineCtr>().id;
        if (_id == 10)
        {
            _tiMe = ob1.GetComponent<SqrLineCtr>().tiMe;
        }
        finish(true);
    }
    /// <summary>
    /// Clears the search marks: idA back to 0 on every non-existing cell and order to 0 on all
    /// cells. Then it either starts the move or plays the failure animation on ob1 and marks it idA
    /// 5.
    /// </summary>
    void finish(bool onCal)
    {
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                if (!arSqr[i, j].GetComponent<SqrLineCtr>().Exist)
                {
                    arSqr[i, j].GetComponent<SqrLineCtr>().idA = 0;
                }
                arSqr[i, j].GetComponent<SqrLineCtr>().order = 0;
            }
        }
        if (onCal)
        {
            ob1 = null;
            FScript._play(AudioCtr.instance.move);
            StartCoroutine(moveSqr(false));
        }
        else
        {
            FScript._play(AudioCtr.instance.noMoveLine);
            ob1.GetComponent<SqrLineCtr>().anim.SetInteger("kieu", 1);
            ob1.GetComponent<SqrLineCtr>().idA = 5;
            ob1 = null;
            PopupCtr2.instan.checkOnPlay();
        }
    }
    /// <summary>
    /// Runs every 0.03 s. With eat false, it moves the piece one cell from arObj3[de] toward
    /// arObj3[0] and lands it with Exist true at de 0. With eat true, it clears arEat from the ends
    /// inward and then scores and upgrades at anchor (x1, y1).
    /// </summary>
    IEnumerator moveSqr(bool eat)
    {
        yield return new WaitForSeconds(0.03f);
        if (de >= 1)
        {
            if (!eat)
            {
                // Each step blanks the current cell and draws the piece one index nearer the
                // target; a bomb carries its timer along.
                arObj3[de].GetComponent<SqrLineCtr>().getId(0, false);
                if (_id == 10)
                {
                    arObj3[de - 1].GetComponent<SqrLineCtr>().tiMe = _tiMe;
                }
                arObj3[de - 1].GetComponent<SqrLineCtr>().getId(_id, false);
            }
            else
            {
                for (int i = 0; i < arEat.Length; i++)
                {
                    bool go = false;
                    // Clears the cells whose column or row distance from the anchor equals de.
                    // Example: a row from x = 2 to x = 6 with the anchor at x = 4 gives de = 2,
                    // which clears x = 2 and 6, then de = 1 clears 3 and 5; the anchor itself
                    // stays.
                    if (Mathf.Abs(arEat[i].GetComponent<SqrLineCtr>().X - x1) == de)
                    {
                        go = true;
                    }
                    if (Mathf.Abs(arEat[i].GetComponent<SqrLineCtr>().Y - y1) == de)
                    {
                        go = true;
                    }
                    if (go)
                    {
                        arEat[i].GetComponent<SqrLineCtr>().id = 0;
                        arEat[i].GetComponent<SqrLineCtr>().getId(0, false);
                    }
                }
            }
            de--;
            StartCoroutine(moveSqr(eat));
        }
        else
        {
            if (!eat)
            {
                // Adjusts the counters when the landing cell's id is 9 or 10 at this point, then
                // marks the piece as existing and starts the clear check at the target.
                if (arObj3[de].GetComponent<SqrLineCtr>().id == 9)
                {
                    Rock--;
                }
                if (arObj3[de].GetComponent<SqrLineCtr>().id == 10)
                {
                    Bom--;
                }
                if (_id == 10)
                {
                    arObj3[de].GetComponent<SqrLineCtr>().tiMe = _tiMe;
                }
                arObj3[de].GetComponent<SqrLineCtr>().Exist = true;
                arObj3[de].GetComponent<SqrLineCtr>().getId(_id, true);
                fisYD = false;
                CrNew = true;
                StartCoroutine(checkEat(arObj3[0],0));
            }
            else
            {
                // The first clear after a landing advances the monster countdown and plays the
                // monster's reaction; later clears in the same chain (CrNew false) add to the
                // combo count.
                if (CrNew)
                {
                    if (ldCreM > 0)
                    {
                        ldCreM--;
                    }
                    if (Monster > 0 && obMter.GetComponent<monsterCtr>().ImMonster.GetComponent<SqrLineCtr>().Exist)
                    {
                        obMter.GetComponent<monsterCtr>()._runAnim("cau kinh", 9);
                    }
                }
                if (!CrNew)
                {
                    _nCb++;
                }
                CrNew = false;
                // Points = id × cells cleared, except id 7, which pays 100 per cell. Example: five
                // 3s give 15 points, five 7s give 500.
                int sco = _id * arEat.Length;
                if(_id == 7)
                {
                    sco = 100 * arEat.Length;
                }
                PopupCtr2.instan.onUiText(new Vector3(arSqr[x1, y1].transform.position.x, arSqr[x1, y1].transform.position.y + 0.5f,0), sco);
                addSco(sco);
                if (_id < 7 || _id == 8)
                {
                    if (_id < 7)
                    {
                        // Ids below 7 upgrade the anchor by one and, while maxId < 7, raise maxId
                        // so the new id can also spawn. Example: merging 3s makes a 4 and maxId
                        // becomes 5, allowing spawns up to 4.
                        _id++;
                        if (maxId < 7 && _id + 1 > maxId)
                        {
                            maxId = _id + 1;
                        }
                        effNhapLine.SetActive(true);
                        effNhapLine.transform.position = arSqr[x1, y1].transform.position;
                        effNhapLine.GetComponent<effNhapOCtr>()._runAnim(_id - 2);
                        arSqr[x1, y1].GetComponent<SqrLineCtr>().getId(_id, true);
                    }
                    else
                    {
                        // Id 8 removes the anchor and grants a coin effect of count - 4, set to 6
                        // above 9 cells: 5 cells give 1, 7 give 3, 10 give 6.
                        int onTs = arEat.Length - 4;
                        if(arEat.Length > 9)
                        {
                            onTs = 6;
                        }
                        PopupCtr2.instan.showEffCoin(onTs, 0, true);
                        arSqr[x1, y1].GetComponent<SqrLineCtr>().id = 0;
                        arSqr[x1, y1].GetComponent<SqrLineCtr>().getId(0, false);
                        _id = 0;
                    }
                    // Large clears (over 5 cells) shoot at rocks and bombs when any exist;
                    // otherwise the upgraded anchor is checked again for a chained clear after 0.5
                    // s.
                    if (arEat.Length > 5 && (Rock > 0 || Bom > 0))
                    {
                        StartCoroutine(checKId(false, 0.3f));
                    }
                    else
                    {
                        StartCoroutine(checkEat(arSqr[x1, y1],0.5f));
                    }
                }
                else
                {
                    // Id 7 is neither upgraded nor removed here; it plays the star effect and
                    // clears the 5×5 area around the anchor in checKId.
                    effBomStar.SetActive(true);
                    effBomStar.transform.position = arSqr[x1, y1].transform.position;
                    effBomStar.GetComponent<effStarCtr>()._runAnim(_nCb < 2);
                    StartCoroutine(checKId(true, 0.2f));
                }
            }
        }
    }
    /// <summary>
    /// After tii seconds, looks for runs of id _id (1 to 8) through cell ob: along row y1 by x and
    /// along column x1 by y. On a clear, it fills arEat, sets de and starts moveSqr(true).
    /// Otherwise it detonates any pending bomb and continues to tiepChEat.
    /// </summary>
    IEnumerator checkEat(GameObject ob,float tii)
    {
        yield return new WaitForSeconds(tii);
        bool dk = false;
        if (_id < 9 && _id > 0)
        {
            x1 = ob.GetComponent<SqrLineCtr>().X;
            y1 = ob.GetComponent<SqrLineCtr>().Y;
            GameObject[] ar1 = new GameObject[10];
            GameObject[] ar2 = new GameObject[10];
            bool go1 = true;
            bool go2 = true;
            int dt1 = 0;
            int dt2 = 0;
            for (int i = 0; i < 10; i++)
            {
                if (go1)
                {
                    if (arSqr[i, y1].GetComponent<SqrLineCtr>().Exist && arSqr[i, y1].GetComponent<SqrLineCtr>().id == _id)
                    {
                        ar1[dt1] = arSqr[i, y1];
                        dt1++;
                    }
                    else
                    {
                        // A mismatch keeps an already-finished run of 5 or more and stops that
                        // scan. Otherwise the run resets, and the scan stops once i >= 5, because
                        // at most 4 cells remain after index 5.
                        if (dt1 >= 5)
                        {
                            go1 = false;
                        }
                        else
                        {
                            if (i >= 5)
                            {
                                go1 = false;
                            }
                            dt1 = 0;
                        }
                    }
                }
                if (go2)
                {
                    if (arSqr[x1, i].GetComponent<SqrLineCtr>().Exist && arSqr[x1, i].GetComponent<SqrLineCtr>().id == _id)
                    {
                        ar2[dt2] = arSqr[x1, i];
                        dt2++;
                    }
                    else
                    {
                        if (dt2 >= 5)
                        {
                            go2 = false;
                        }
                        else
                        {
                            if (i >= 5)
                            {
                                go2 = false;
                            }
                            dt2 = 0;
                        }
                    }
                }
            }
            // The test uses the sum of the two current run lengths, and a run that reaches the
            // board edge is kept as is.
            if (dt1 + dt2 >= 5)
            {
                dk = true;
                arEat = new GameObject[dt1 + dt2];
                int ij = 0;
                for (int i = 0; i < (dt1 + dt2); i++)
                {
                    if (i < dt1)
                    {
                        arEat[i] = ar1[i];
                    }
                    else
                    {
                        arEat[i] = ar2[ij];
                        ij++;
                    }
                }
                // Duplicates are removed only when the combined count reaches 10.
                if ((dt1 + dt2) >= 10)
                {
                    arEat = FScript.removeArrDuplicated(arEat);
                }
                // de becomes the largest distance from the anchor to either end of a run of at
                // least 5; moveSqr clears outward rings down from that distance.
                if (dt1 >= 5)
                {
                    if (Mathf.Abs(ar1[0].GetComponent<SqrLineCtr>().X - x1) > de)
                    {
                        de = Mathf.Abs(ar1[0].GetComponent<SqrLineCtr>().X - x1);
                    }
                    if (Mathf.Abs(ar1[dt1 - 1].GetComponent<SqrLineCtr>().X - x1) > de)
                    {
                        de = Mathf.Abs(ar1[dt1 - 1].GetComponent<SqrLineCtr>().X - x1);
                    }
                }
                if (dt2 >= 5)
                {
                    if (Mathf.Abs(ar2[0].GetComponent<SqrLineCtr>().Y - y1) > de)
                    {
                        de = Mathf.Abs(ar2[0].GetComponent<SqrLineCtr>().Y - y1);
                    }
                    if (Mathf.Abs(ar2[dt2 - 1].GetComponent<SqrLineCtr>().Y - y1) > de)
                    {
                        de = Mathf.Abs(ar2[dt2 - 1].GetComponent<SqrLineCtr>().Y - y1);
                    }
                }
                StartCoroutine(moveSqr(true));
                FScript._play(AudioCtr.instance.eatRow);
            }
        }
        // No clear: a bomb with obBom set shows its blast and continues 0.3 s later; otherwise it
        // continues at once.
        if (!dk)
        {
            if(Bom > 0 && obBom != null)
            {
                BomMixLine.SetActive(true);
                BomMixLine.transform.position = obBom.transform.position;
                BomMixLine.GetComponent<bomMixLineCtr>()._runAnim();
                Invoke("tiepChEat", 0.3f);
                FScript._play(AudioCtr.instance.bombRockLine);
            }
            else
            {
                tiepChEat();
            }
            
        }
    }
    /// <summary>
    /// Resolves a set bomb, then gives the monster its turn, and always ends in tiep1. The monster
    /// acts only while onMove and CrNew are both true; onMove is then cleared until the next spawn
    /// leaves more than 5 empty cells.
    /// </summary>
    void tiepChEat()
    {
        if (Bom > 0 && obBom != null)
        {
            // Every existing ordinary piece (id below 9) within one cell of the bomb becomes a
            // rock (9), and a monster there is killed instead; the bomb cell is then emptied.
            GameObject[] ar = arObjDo(obBom, 1, 1);
            if (ar != null)
            {
                for (int i = 0; i < ar.Length; i++)
                {
                    int onid = ar[i].GetComponent<SqrLineCtr>().id;
                    if (onid != 11)
                    {
                        ar[i].GetComponent<SqrLineCtr>().getId(9, true);
                        Rock++;
                    }
                    else
                    {
                        obMter.GetComponent<monsterCtr>()._runAnim("chet", 9);
                        Monster = 0;
                        ar[i].GetComponent<SqrLineCtr>().id = 0;
                        ar[i].GetComponent<SqrLineCtr>().getId(0, false);
                        setActKillMter(false);
                    }
                }
            }
            Bom--;
            obBom.GetComponent<SqrLineCtr>().id = 0;
            obBom.GetComponent<SqrLineCtr>().getId(0, false);
            obBom = null;
        }
        if (onMove && CrNew)
        {
            if(Monster > 0 && obMter.GetComponent<monsterCtr>().ImMonster.GetComponent<SqrLineCtr>().Exist)
            {
                onMove = false;
                if (Monster > 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist && arSqr[i, j].GetComponent<SqrLineCtr>().id == 11)
                            {
                                // Marks the first existing monster cell with getId(11, false);
                                // tiep1 follows 0.2 s later.
                                arSqr[i, j].GetComponent<SqrLineCtr>().getId(11, false);
                                i = 100;
                                j = 100;
                            }
                        }
                    }
                }
                Invoke("tiep1", 0.2f);
            }
            else
            {
                tiep1();
            }
        }
        else
        {
            tiep1();
        }
    }
    /// <summary>
    /// While CrNew is still set (no clear since the landing), it activates the next pending piece.
    /// Otherwise the chain has finished: it shows a combo when more than one clear happened, saves
    /// through actiSqrNew(false), and hands control back.
    /// </summary>
    void tiep1()
    {
        if (CrNew)
        {
            actiSqrNew(true);
        }
        else
        {
            if (_nCb > 1)
            {
                CallEffCombo(_nCb, true);
            }
            actiSqrNew(false);
            PopupCtr2.instan.checkOnPlay();
        }
    }
    /// <summary>
    /// onl true plays the combo effect above the board with coins only when the last id was 7, and
    /// resets the combo count; onl false only lowers the effect's sorting order.
    /// </summary>
    public void CallEffCombo(int sw, bool onl)
    {
        if (onl)
        {
            FScript._play(AudioCtr.instance.combo);
            effCombo.SetActive(true);
            effCombo.GetComponent<MeshRenderer>().sortingOrder = 58;
            effCombo.transform.position = box1.transform.position;
            int numCoin = 0;
            if (_id == 7)
            {
                numCoin = Random.Range(2, 5);
            }
            effCombo.GetComponent<effComboCtr>()._runAnim(sw,numCoin);
            _nCb = 1;
        }
        else
        {
            effCombo.GetComponent<MeshRenderer>().sortingOrder = 47;
        }
    }
    /// <summary>
    /// Waits tii seconds. With del true, it empties the 5×5 square around the anchor and shoots
    /// projectiles at every remaining rock and bomb. With del false, it shoots one random rock and,
    /// after clears of more than 6, a bomb. Either way the anchor is checked again, after 0.8 s if
    /// anything was shot (which covers the longest 0.4 s flight) or 0.4 s otherwise.
    /// </summary>
    IEnumerator checKId(bool del, float tii)
    {
        yield return new WaitForSeconds(tii);
        bool move = false;
        if (del)
        {
            GameObject[] ar = arObjDo(arSqr[x1, y1], 2, 0);
            obBom = null;
            FScript._play(AudioCtr.instance.eatStarLine);
            for (int i = 0; i < ar.Length; i++)
            {
                if (ar[i].GetComponent<SqrLineCtr>().id == 9)
                {
                    Rock--;
                }
                if (ar[i].GetComponent<SqrLineCtr>().id == 10)
                {
                    Bom--;
                }
                if (ar[i].GetComponent<SqrLineCtr>().id == 11)
                {
                    obMter.GetComponent<monsterCtr>()._runAnim("chet", 9);
                    Monster = 0;
                    setActKillMter(false);
                }
                ar[i].GetComponent<SqrLineCtr>().id = 0;
                ar[i].GetComponent<SqrLineCtr>().getId(0, false);
            }
            if (Rock > 0 || Bom > 0)
            {
                GameObject[] arAb = new GameObject[50];
                int ct = 0;
                for (int i = 0; i < 10; i++)
                {
                    for (int j = 0; j < 10; j++)
                    {
                        int adid = arSqr[i, j].GetComponent<SqrLineCtr>().id;
                        // Each rock or bomb is taken while its counter is still positive, and the
                        // counter is decremented as it is targeted, so at most Rock + Bom cells
                        // are hit.
                        if (Rock > 0 && arSqr[i, j].GetComponent<SqrLineCtr>().Exist && adid == 9)
                        {
                            move = true;
                            arAb[ct] = arSqr[i, j];
                            Rock--;
                            ct++;
                        }
                        if (Bom > 0 && arSqr[i, j].GetComponent<SqrLineCtr>().Exist && adid == 10)
                        {
                            move = true;
                            arAb[ct] = arSqr[i, j];
                            Bom--;
                            ct++;
                        }
                    }
                }
                if (ct > 0)
                {
                    int dtc = 0;
                    for (int i = 0; i < ct; i++)
                    {
                        dtc++;
                        arHU[i].SetActive(true);
                        arHU[i].transform.position = arSqr[x1, y1].transform.position;
                        Tweener tw = arHU[i].transform.DOMove(arAb[i].transform.position, 0.4f);
                        tw.SetEase(Ease.Linear);
                        // dtc is shared by all completion callbacks; the last tween to finish
                        // calls finish3 once for all targets.
                        tw.OnComplete(() =>
                        {
                            dtc--;
                            if (dtc <= 0)
                            {
                                finish3(arAb, ct);
                            }
                        });
                    }
                }
            }
        }
        else
        {
            list2.Clear();
            bool foundBom = false;
            bool canBom = arEat.Length > 6 && Bom > 0;
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    int adid = arSqr[i, j].GetComponent<SqrLineCtr>().id;
                    if (Rock > 0 && arSqr[i, j].GetComponent<SqrLineCtr>().Exist && adid == 9)
                    {
                        list2.Add(arSqr[i, j]);
                    }
                    if (canBom && arSqr[i, j].GetComponent<SqrLineCtr>().Exist && adid == 10)
                    {
                        foundBom = true;
                        ob2 = arSqr[i, j];
                    }
                }
            }
            if (list2.Count > 0)
            {
                int rockIdx = 0;
                arHU[0].SetActive(true);
                arHU[0].transform.position = arSqr[x1, y1].transform.position;
                move = true;
                if (list2.Count > 1)
                {
                    rockIdx = Random.Range(0, list2.Count);
                }
                // Flight time depends on Manhattan distance: under 3 takes 0.15 s, 3 to 5 takes
                // 0.25 s, and 6 or more takes 0.4 s. Example: from (2,2) to (5,4) is 5 cells, so
                // 0.25 s.
                int dtx = Mathf.Abs(arSqr[x1, y1].GetComponent<SqrLineCtr>().X - list2[rockIdx].GetComponent<SqrLineCtr>().X) + Mathf.Abs(arSqr[x1, y1].GetComponent<SqrLineCtr>().Y - list2[rockIdx].GetComponent<SqrLineCtr>().Y);
                float ag = 0;
                if (dtx < 3)
                {
                    ag = 0.15f;
                }
                else
                {
                    if (dtx < 6)
                    {
                        ag = 0.25f;
                    }
                    else
                    {
                        ag = 0.4f;
                    }
                }
                Tweener tw = arHU[0].transform.DOMove(list2[rockIdx].transform.position, ag);
                tw.SetEase(Ease.Linear);
                tw.OnComplete(() =>
                {
                    FScript._play(AudioCtr.instance.hitLine);
                    arHU[0].SetActive(false);
                    Rock--;
                    arSmoke[0].SetActive(true);
                    arSmoke[0].transform.position = list2[rockIdx].transform.position;
                    arSmoke[0].GetComponent<smokeCtr>()._runAnim();
                    list2[rockIdx].GetComponent<SqrLineCtr>().id = 0;
                    list2[rockIdx].GetComponent<SqrLineCtr>().getId(0, false);
                    PopupCtr2.instan.onUiText(new Vector3(list2[rockIdx].transform.position.x, list2[rockIdx].transform.position.y + 0.3f, 0), 1);
                });
            }
            if (foundBom && canBom)
            {
                arHU[1].SetActive(true);
                arHU[1].transform.position = arSqr[x1, y1].transform.position;
                // Same timing rule for the bomb, which was stored in ob2 by the scan above.
                int dtx = Mathf.Abs(arSqr[x1, y1].GetComponent<SqrLineCtr>().X - ob2.GetComponent<SqrLineCtr>().X) + Mathf.Abs(arSqr[x1, y1].GetComponent<SqrLineCtr>().Y - ob2.GetComponent<SqrLineCtr>().Y);
                float ag = 0;
                if (dtx < 3)
                {
                    ag = 0.15f;
                }
                else
                {
                    if (dtx < 6)
                    {
                        ag = 0.25f;
                    }
                    else
                    {
                        ag = 0.4f;
                    }
                }
                move = true;
                Tweener tw = arHU[1].transform.DOMove(ob2.transform.position, ag);
                tw.SetEase(Ease.Linear);
                tw.OnComplete(() =>
                {
                    FScript._play(AudioCtr.instance.hitLine);
                    arHU[1].SetActive(false);
                    arSmoke[1].SetActive(true);
                    arSmoke[1].transform.position = ob2.transform.position;
                    arSmoke[1].GetComponent<smokeCtr>()._runAnim();
                    ob2.GetComponent<SqrLineCtr>().getId(0, false);
                    Bom--;
                    obBom = null;
                    PopupCtr2.instan.onUiText(new Vector3(ob2.transform.position.x, ob2.transform.position.y + 0.3f, 0), 1);
                });
            }
        }
        if (move)
        {
            StartCoroutine(checkEat(arSqr[x1, y1],0.8f));
        }
        else
        {
            StartCoroutine(checkEat(arSqr[x1, y1],0.4f));
        }
    }
    /// <summary>
    /// Returns the cells in a square of side 2 × radi + 1 around oob, limited to the board.
    /// Example: X = 1, radi = 2 gives columns 0 to 3. dk 0 takes every cell; dk 1 takes only
    /// existing cells with id below 9 or 11.
    /// </summary>
    GameObject[] arObjDo(GameObject oob, int radi, int dk)
    {
        GameObject[] ar = new GameObject[100];
        GameObject[] arr = null;
        int xL = 0, xH = 10, yL = 0, yH = 10;
        if (oob.GetComponent<SqrLineCtr>().X - radi > 0)
        {
            xL = oob.GetComponent<SqrLineCtr>().X - radi;
        }
        if (oob.GetComponent<SqrLineCtr>().X + (radi + 1) < 10)
        {
            xH = oob.GetComponent<SqrLineCtr>().X + (radi + 1);
        }
        if (oob.GetComponent<SqrLineCtr>().Y - radi > 0)
        {
            yL = oob.GetComponent<SqrLineCtr>().Y - radi;
        }
        if (oob.GetComponent<SqrLineCtr>().Y + (radi + 1) < 10)
        {
            yH = oob.GetComponent<SqrLineCtr>().Y + (radi + 1);
        }
        byte ij = 0;
        for (int i = xL; i < xH; i++)
        {
            for (int j = yL; j < yH; j++)
            {
                if (dk == 0)
                {
                    ar[ij] = arSqr[i, j];
                    ij++;
                }
                if (dk == 1)
                {
                    int adid = arSqr[i, j].GetComponent<SqrLineCtr>().id;
                    if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist)
                    {
                        if (adid < 9 || adid == 11)
                        {
                            ar[ij] = arSqr[i, j];
                            ij++;
                        }
                    }
                }
            }
        }
        arr = FScript.removeArrNull(ar);
        return arr;
    }
    /// <summary>
    /// Runs after every projectile has landed: hides each projectile, plays smoke and empties the
    /// target cell. The first ml slots of each pool line up with ar.
    /// </summary>
    void finish3(GameObject[] ar, int ml)
    {
        FScript._play(AudioCtr.instance.hitLine);
        for (int i = 0; i < ml; i++)
        {
            arHU[i].SetActive(false);
            arSmoke[i].SetActive(true);
            arSmoke[i].transform.position = ar[i].transform.position;
            arSmoke[i].GetComponent<smokeCtr>()._runAnim();
            ar[i].GetComponent<SqrLineCtr>().id = 0;
            ar[i].GetComponent<SqrLineCtr>().getId(0, false);
            PopupCtr2.instan.onUiText(new Vector3(ar[i].transform.position.x, ar[i].transform.position.y + 0.3f, 0), 1);
        }
    }
    /// <summary>
    /// First drops pending entries that now exist (counted in actNewS) or were emptied. If any
    /// remain, ch true activates the first one and checks it for a clear, which continues the chain
    /// back through tiep1; ch false only saves. If none remain after a landing, it ticks every bomb
    /// timer and spawns 2 + actNewS new pending pieces.
    /// </summary>
    void actiSqrNew(bool ch)
    {
        bool cr = false;
        if (Creat1 > 0)
        {
            for (int i = 0; i < arNewSqr.Length; i++)
            {
                if (arNewSqr[i] != null)
                {
                    if (arNewSqr[i].GetComponent<SqrLineCtr>().Exist)
                    {
                        actNewS++;
                        Creat1--;
                        arNewSqr[i] = null;
                    }
                    else
                    {
                        if(arNewSqr[i].GetComponent<SqrLineCtr>().id <= 0)
                        {
                            arNewSqr[i] = null;
                            Creat1--;
                        }
                    }
                }
            }
            if (Creat1 <= 0)
            {
                cr = true;
            }
        }
        else
        {
            cr = true;
        }
        if (!cr)
        {
            arNewSqr = FScript.removeArrNull(arNewSqr);
            if (ch)
            {
                arNewSqr[0].GetComponent<SqrLineCtr>().actOb();
                _id = arNewSqr[0].GetComponent<SqrLineCtr>().id;
                Creat1--;
                GameObject ob = arNewSqr[0];
                arNewSqr[0] = null;
                // An activated monster stops the monster turn for this cycle and enables the kill
                // button.
                if (_id == 11)
                {
                    onMove = false;
                    setActKillMter(true);
                }
                StartCoroutine(checkEat(ob,0));
            }
            else
            {
                saveGM();
            }
        }
        else
        {
            if (CrNew)
            {
                if (Bom > 0)
                {
                    for (int i = 0; i < 10; i++)
                    {
                        for (int j = 0; j < 10; j++)
                        {
                            if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist && arSqr[i, j].GetComponent<SqrLineCtr>().id == 10)
                            {
                                arSqr[i, j].GetComponent<SqrLineCtr>().tiMe--;
                                arSqr[i, j].GetComponent<SqrLineCtr>().getId(10, false);
                            }
                        }
                    }
                }
                CrNew = false;
                _nCb = 1;
                // Pieces that were found already occupied are replaced on top of the usual two.
                Creat1 = 2 + actNewS;
                actNewS = 0;
                creNewSqr(false);
            }
        }
    }
    /// <summary>
    /// Picks a neighbour of origin for the monster. It prefers an existing piece with id 7, then 8,
    /// then a random piece with id 1 to 8. With no such piece it takes a random non-existing cell
    /// with id below 1, and returns null when there is neither.
    /// </summary>
    public GameObject monterCheck(GameObject origin)
    {
        GameObject target = null;
        GameObject[] ar = new GameObject[4];
        GameObject[] arr = new GameObject[4];
        int daX = origin.GetComponent<SqrLineCtr>().X, daY = origin.GetComponent<SqrLineCtr>().Y;
        byte ct = 0, ct2 = 0;
        if (daX + 1 < 10)
        {

            if (arSqr[daX + 1, daY].GetComponent<SqrLineCtr>().Exist && arSqr[daX + 1, daY].GetComponent<SqrLineCtr>().id > 0 && arSqr[daX + 1, daY].GetComponent<SqrLineCtr>().id < 9)
            {
                ar[ct] = arSqr[daX + 1, daY];
                ct++;
            }
            else
            {
                if (!arSqr[daX + 1, daY].GetComponent<SqrLineCtr>().Exist && arSqr[daX + 1, daY].GetComponent<SqrLineCtr>().id < 1)
                {
                    arr[ct2] = arSqr[daX + 1, daY];
                    ct2++;
                }
            }
        }
        if (daX - 1 >= 0)
        {
            if (arSqr[daX - 1, daY].GetComponent<SqrLineCtr>().Exist && arSqr[daX - 1, daY].GetComponent<SqrLineCtr>().id > 0 && arSqr[daX - 1, daY].GetComponent<SqrLineCtr>().id < 9)
            {
                ar[ct] = arSqr[daX - 1, daY];
                ct++;
            }
            else
            {
                if (!arSqr[daX - 1, daY].GetComponent<SqrLineCtr>().Exist && arSqr[daX - 1, daY].GetComponent<SqrLineCtr>().id < 1)
                {
                    arr[ct2] = arSqr[daX - 1, daY];
                    ct2++;
                }
            }
        }
        if (daY + 1 < 10)
        {
            if (arSqr[daX, daY + 1].GetComponent<SqrLineCtr>().Exist && arSqr[daX, daY + 1].GetComponent<SqrLineCtr>().id > 0 && arSqr[daX, daY + 1].GetComponent<SqrLineCtr>().id < 9)
            {
                ar[ct] = arSqr[daX, daY + 1];
                ct++;
            }
            else
            {
                if (!arSqr[daX, daY + 1].GetComponent<SqrLineCtr>().Exist && arSqr[daX, daY + 1].GetComponent<SqrLineCtr>().id < 1)
                {
                    arr[ct2] = arSqr[daX, daY + 1];
                    ct2++;
                }
            }
        }
        if (daY - 1 >= 0)
        {
            if (arSqr[daX, daY - 1].GetComponent<SqrLineCtr>().Exist && arSqr[daX, daY - 1].GetComponent<SqrLineCtr>().id > 0 && arSqr[daX, daY - 1].GetComponent<SqrLineCtr>().id < 9)
            {
                ar[ct] = arSqr[daX, daY - 1];
                ct++;
            }
            else
            {
                if (!arSqr[daX, daY - 1].GetComponent<SqrLineCtr>().Exist && arSqr[daX, daY - 1].GetComponent<SqrLineCtr>().id < 1)
                {
                    arr[ct2] = arSqr[daX, daY - 1];
                    ct2++;
                }
            }
        }
        if (ct > 0)
        {
            target = tesEat(ar, 7);
            if (!target)
            {
                target = tesEat(ar, 8);
                if (!target)
                {
                    int i = 0;
                    if (ct > 1)
                    {
                        i = Random.Range(0, ct);
                    }
                    target = ar[i];
                }
            }
        }
        else
        {
            if (ct2 > 0)
            {
                int i = 0;
                if (ct2 > 1)
                {
                    i = Random.Range(0, ct2);
                }
                target = arr[i];
            }
        }
        return target;
    }
    /// <summary>
    /// Returns the first non-null cell in aro with id dii, or null; i = 100 ends the scan early.
    /// </summary>
    GameObject tesEat(GameObject[] aro,int dii)
    {
        GameObject target = null;
        for(int i = 0; i < aro.Length; i++)
        {
            if(aro[i] != null && aro[i].GetComponent<SqrLineCtr>().id == dii)
            {
                target = aro[i];
                i = 100;
            }
        }
        return target;
    }
    /// <summary>
    /// Queues points in more and starts the count-up only when none was pending, so only one
    /// setScoTx loop runs at a time.
    /// </summary>
    void addSco(int sc)
    {
        if (more <= 0)
        {
            StartCoroutine(setScoTx(0.02f));
        }
        more += sc;
    }
    /// <summary>
    /// Each tick adds to Score and refreshes Score and Best. A backlog of 10 or more adds more - 9
    /// at once and leaves 10 pending; then each tick adds 1. Example: more = 25 adds 16, keeps 10,
    /// decrements to 9, then 9 single ticks give 25 in total.
    /// </summary>
    IEnumerator setScoTx(float tii)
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
                Score += more - 9;
                more = more - (more - 10);
            }
            PopupCtr2.instan.getIdxUiTop(true, Score);
            if (Score > Best)
            {
                Best = Score;
                PopupCtr2.instan.getIdxUiTop(false, Best);
            }
            more--;
            StartCoroutine(setScoTx(tii));
        }
    }
    /// <summary>
    /// Shows each item's count text, or an alternate child when the item is out of stock. type 1
    /// refreshes the bomb count, type 2 the monster count, and type 3 or more both, plus Best and
    /// Score from storage.
    /// </summary>
    public void setTx(int type)
    {
        if (PlayerPrefs.GetInt(GameLoad._BOMB_MIXLINE) > 0)
        {
            bomTx.gameObject.SetActive(true);
            UiE1.transform.GetChild(3).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            bomTx.gameObject.SetActive(false);
            UiE1.transform.GetChild(3).transform.GetChild(0).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
        }
        if (PlayerPrefs.GetInt(GameLoad._KILLMONSTER_MIXLINE) > 0)
        {
            killMterTx.gameObject.SetActive(true);
            UiE1.transform.GetChild(3).transform.GetChild(1).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
        }
        else
        {
            killMterTx.gameObject.SetActive(false);
            UiE1.transform.GetChild(3).transform.GetChild(1).transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(true);
        }
        if(type > 2 || type == 1)
        {
            bomTx.text = "" + PlayerPrefs.GetInt(GameLoad._BOMB_MIXLINE);
        }
        if (type > 2 || type == 2)
        {
            killMterTx.text = "" + PlayerPrefs.GetInt(GameLoad._KILLMONSTER_MIXLINE);
        }
        if (type >= 3)
        {
            Best = PlayerPrefs.GetInt(GameLoad._BEST_MIXLINE);
            PopupCtr2.instan.getIdxUiTop(false, Best);
            Score = PlayerPrefs.GetInt(GameLoad._SCORE_MIXLINE);
        }
    }
    /// <summary>
    /// Writes the config string, the score (including points still counting up), a new best with a
    /// leaderboard submission, and the board. The board format must match what creatArSqr parses.
    /// Example entry: "3,1,0-" for an existing id 3; cell (9,9) has no trailing '-'. It also sets
    /// the resume flag.
    /// </summary>
    void saveGM()
    {
        string _cf = minId + "," + maxId + "," + Creat1 + "," + actNewS;
        int tScore = Score + more;
        if(tScore > PlayerPrefs.GetInt(GameLoad._BEST_MIXLINE))
        {
            PlayerPrefs.SetInt(GameLoad._BEST_MIXLINE, tScore);
            NetworkCtr.AddScoreToLeaderboard("YOUR_LEADERBOARD_ID", tScore);
        }
        PlayerPrefs.SetInt(GameLoad._SCORE_MIXLINE, tScore);
        PlayerPrefs.SetString(GameLoad._CONFIG_MIXLINE, _cf);
        string saveSqr = string.Empty;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                string ex = "0";
                if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist)
                {
                    ex = "1";
                }
                if (i < 9 || j < 9)
                {
                    saveSqr = saveSqr + arSqr[i, j].GetComponent<SqrLineCtr>().id + "," + ex + "," + arSqr[i, j].GetComponent<SqrLineCtr>().tiMe + "-";
                }
                else
                {
                    saveSqr = saveSqr + arSqr[i, j].GetComponent<SqrLineCtr>().id + "," + ex + "," + arSqr[i, j].GetComponent<SqrLineCtr>().tiMe;
                }
            }
        }
        PlayerPrefs.SetString(GameLoad._ARSQR_MIXLINE, saveSqr);
        if (PlayerPrefs.GetInt(GameLoad._FIRST_MIXLINE) == 0)
        {
            PlayerPrefs.SetInt(GameLoad._FIRST_MIXLINE, 1);
        }
    }
    /// <summary>
    /// With stock, it uses one bomb: the board clears in growing squares, an effect plays, the
    /// count drops and its sound follows after 0.5 s. With no stock, it opens the shop.
    /// </summary>
    void bomGameBt()
    {
        if (PlayerPrefs.GetInt(GameLoad._BOMB_MIXLINE) > 0)
        {
            StartCoroutine(effBom(4));
            effBomG.SetActive(true);
            effBomG.GetComponent<effBombCtr>()._runAnim("endless");
            PlayerPrefs.SetInt(GameLoad._BOMB_MIXLINE, PlayerPrefs.GetInt(GameLoad._BOMB_MIXLINE) - 1);
            setTx(1);
            Invoke("addSoundBom", 0.5f);
        }
        else
        {
            PopupCtr2.instan.shopBt();
        }
    }
    /// <summary>
    /// Every 0.2 s, it empties cells with id &gt; 0 inside [cut, 10 - cut) on both axes: cut 4
    /// gives the central 2×2, cut 3 gives 4×4 and cut 2 gives 6×6; cut 1 only finishes. Counters
    /// are adjusted for removed rocks, bombs and monsters.
    /// </summary>
    IEnumerator effBom(int cut)
    {
        yield return new WaitForSeconds(0.2f);
        if (cut > 1)
        {
            for (int i = cut; i < (10 - cut); i++)
            {
                for (int j = cut; j < (10 - cut); j++)
                {
                    if (arSqr[i, j].GetComponent<SqrLineCtr>().id > 0)
                    {
                        if (arSqr[i, j].GetComponent<SqrLineCtr>().id == 9)
                        {
                            Rock--;
                        }
                        if (arSqr[i, j].GetComponent<SqrLineCtr>().id == 10)
                        {
                            Bom--;
                            obBom = null;
                        }
                        if (arSqr[i, j].GetComponent<SqrLineCtr>().id == 11)
                        {
                            obMter.GetComponent<monsterCtr>()._runAnim("chet", 9);
                            Monster = 0;
                            setActKillMter(false);
                        }
                        arSqr[i, j].GetComponent<SqrLineCtr>().id = 0;
                        arSqr[i, j].GetComponent<SqrLineCtr>().getId(-1, false);
                    }
                }
            }
            StartCoroutine(effBom(cut - 1));
        }
        else
        {
            // Drops cleared pending entries and saves, then deselects the piece, because its path
            // may now be invalid.
            actiSqrNew(false);
            if (ob1 != null)
            {
                if (ob1.GetComponent<SqrLineCtr>().Exist)
                {
                    ob1.GetComponent<SqrLineCtr>().anim.SetInteger("kieu", 1);
                }
                ob1 = null;
            }
            
            // If no movable piece is left, play restarts: with no pending pieces, two random
            // pieces are placed and new ones spawned; otherwise the pending ones are activated.
            if (!checkSqrClick())
            {
                if (Creat1 < 1)
                {
                    GameObject[] ar = findSqr();
                    for (int i = 0; i < 2; i++)
                    {
                        int id = crYD();
                        ar[i].GetComponent<SqrLineCtr>().Exist = true;
                        ar[i].GetComponent<SqrLineCtr>().getId(id, true);
                    }
                    CrNew = true;
                    Creat1 = 2;
                    creNewSqr(false);
                }
                else
                {
                    CrNew = true;
                    actiSqrNew(true);
                }
            }
            else
            {
                PopupCtr2.instan.checkOnPlay();
            }
        }
    }
    void addSoundBom()
    {
        FScript._play(AudioCtr.instance.bomb);
    }
    /// <summary>
    /// Returns true as soon as any existing piece has an id below 11 other than 9, which are the
    /// ids checOver treats as movable.
    /// </summary>
    bool checkSqrClick()
    {
        bool ct = false;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                int id = arSqr[i, j].GetComponent<SqrLineCtr>().id;
                if (arSqr[i, j].GetComponent<SqrLineCtr>().Exist && id < 11 && id != 9)
                {
                    ct = true;
                    i = 100;
                    j = 100;
                }
            }
        }
        return ct;
    }
    /// <summary>
    /// on true enables the kill button. on false disables it and rewards the kill with 100 points.
    /// It also sets ldCreM to 5 to 8 clears before another monster may spawn.
    /// </summary>
    void setActKillMter(bool on)
    {
        if (on)
        {
            UiE1.transform.GetChild(3).transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(false);
            UiE1.transform.GetChild(3).transform.GetChild(1).GetComponent<Button>().enabled = true;
        }
        else
        {
            UiE1.transform.GetChild(3).transform.GetChild(1).transform.GetChild(1).gameObject.SetActive(true);
            UiE1.transform.GetChild(3).transform.GetChild(1).GetComponent<Button>().enabled = false;
            PopupCtr2.instan.onUiText(new Vector3(obMter.transform.position.x, obMter.transform.position.y + 0.3f, 0), 100);
            FScript._play(AudioCtr.instance.monsterDied);
            addSco(100);
            ldCreM = Random.Range(5, 9);
        }
    }
    /// <summary>
    /// With stock, it removes the first monster cell found, uses one item, rewards the kill, then
    /// saves and resumes play; with no stock, it opens the shop.
    /// </summary>
    void killMonsterBt()
    {
        if (PlayerPrefs.GetInt(GameLoad._KILLMONSTER_MIXLINE) > 0)
        {
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 10; j++)
                {
                    if (arSqr[i, j].GetComponent<SqrLineCtr>().id == 11)
                    {
                        arSqr[i, j].GetComponent<SqrLineCtr>().id = 0;
                        arSqr[i, j].GetComponent<SqrLineCtr>().getId(0, false);
                        i = 100;
                        j = 100;
                    }
                }
            }
            Monster = 0;
            obMter.GetComponent<monsterCtr>()._runAnim("chet", 9);
            PlayerPrefs.SetInt(GameLoad._KILLMONSTER_MIXLINE, PlayerPrefs.GetInt(GameLoad._KILLMONSTER_MIXLINE) - 1);
            setTx(2);
            setActKillMter(false);
            actiSqrNew(false);
            PopupCtr2.instan.checkOnPlay();
        }
        else
        {
            PopupCtr2.instan.shopBt();
        }
    }
}
