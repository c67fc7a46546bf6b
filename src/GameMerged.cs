/*
 * Runs a 5×5 merge puzzle: the player drags a one- or two-tile block onto empty grid cells, or
 * taps it to turn it a quarter turn. On a valid drop, setUp writes the tile values into the cells
 * and checkSame flood-fills from the lower-valued placed tile (the first on a tie). A group of
 * three or more equal cells collapses into its start cell: handl and finishEat animate the tiles
 * one by one, score the group and raise that cell by one, then check the raised cell or the second
 * placed tile again, so merges can cascade, while a group of 7s calls effBom to empty the area
 * around it instead. When nothing is left to check, setNewBlock deals the next block from
 * arCountId and idRanD or ends the game when no cell is empty, and saveGM stores board, block and
 * score in PlayerPrefs for creaArSQR to read back. The static GameLoad flags onPlay, stMove and
 * Act gate input between these steps, and most steps end by calling PopupCtr2.checkOnPlay.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameMerged : MonoBehaviour {

	/// <summary>
	/// Set in Awake by the first instance only; a second component leaves it pointing at the first.
	/// </summary>
	public static GameMerged instance;
  [SerializeField]
  private GameObject UiC1, effStar, effNhapO, effNewBl, effCombo, prSqr, uiImg;
  private GameObject BLOCK, obChild;
  public Sprite[] arSpB;
  [SerializeField]
  private GameObject[] arUiMove;
  private GameObject boxSqr, _blok;
  /// <summary>
  /// Weighted table for idRanD: values 1 to 5 appear three times each, 6 twice and 7 once among the
  /// 18 entries, so with max 4 the draws 1, 2 and 3 are equally likely.
  /// </summary>
  private int[] arRatio = new int[] { 1,2,5,1,3,1,4,3,6,5,2,3,4,7,4,5,2,6 };
  /// <summary>
  /// Tile count of each dealt block, indexed by ndem as it cycles 0 to 9; deleteBlock sets every
  /// entry to 1 for one deal and setNewBlock writes this pattern back afterward.
  /// </summary>
  private int[] arCountId = new int[] { 2, 2, 1, 2,2,2, 1,2, 1,2 };
  /// <summary>
  /// Grid cells indexed [x, y]: x grows to the right and y grows downward, matching the _X and _Y
  /// each cell gets from setXY.
  /// </summary>
  private GameObject[,] arSQR;
  private Vector2 mPos;
  private Vector3 posiA;
  /// <summary>
  /// mch is the number of tiles in the current block; after a drop it counts the placed tiles still
  /// waiting for checkSame. ndem indexes arCountId. min and max are saved and restored with the
  /// block, and idRanD deals only values below max.
  /// </summary>
  private int ndem, sz = 5, min = 1, max = 4, mch;
  [SerializeField]
  private Vector3 originPos;
  /// <summary>
  /// arChild holds the block's two tile images; arO and arOb hold the grid cells under those tiles
  /// while dragging and at the drop, in tile order.
  /// </summary>
  private GameObject[] arChild, arO = new GameObject[2], arOb = new GameObject[2];
  private string[] arSBL, arSSQ;
  /// <summary>
  /// move turns true once the pointer travels more than 0.3 units after a press, which separates a
  /// drag from a tap; Fir is true when no later placed tile is lower than the first, so checking
  /// starts from the first tile.
  /// </summary>
  private bool move, Fir = true;
  /// <summary>
  /// dir is the block's quarter-turn count from 0 to 3; Yd is the value of the tile dealt last.
  /// </summary>
  private int dir, Yd;
  public int Score, Best;
  /// <summary>
  /// more holds points not yet moved into Score by setScoTx; nS1 is the sum of the last drop's tile
  /// values, scored on its own or inside the first merge's score; _nCb counts merges since the last
  /// deal; numCoin is passed to the combo effect.
  /// </summary>
  private int more, nS1, _nCb, numCoin;
  public int ccll = 1;
  private float tmi = 0.07f;
  /// <summary>
  /// Queue of the flood fill in checkSame: entry 0 is the start cell and later entries are
  /// same-valued cells in the order found.
  /// </summary>
  private GameObject[] arEatBl;
  /// <summary>
  /// sCh is the queue length and cEat the index of the entry being expanded.
  /// </summary>
  private int sCh, cEat;
  /// <summary>
  /// Index of the next arUiMove image handl animates, counting down to -1.
  /// </summary>
  private int idxMove;
  private Text destroyTx;

  private void Awake()
  {
    if (instance == null)
    {
      instance = this;
    }
    UiC1.GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
  }

  /// <summary>
  /// Finds the board, block holder and delete button by child index under UiC1, so these lookups
  /// depend on that hierarchy order.
  /// </summary>
  void Start()
  {
    boxSqr = UiC1.transform.GetChild( 1 ).gameObject;
    _blok = UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.GetChild( 0 ).gameObject;
    originPos = UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.position;
    // The delete button acts only when no other action runs, no drag is in progress and input is
    // open; it sets Act and closes onPlay before deleteBlock.
    UiC1.transform.GetChild( 3 ).transform.GetChild( 0 ).GetComponent<Button>().onClick.AddListener( delegate () {
      if (!GameLoad.Act && !GameLoad.stMove && GameLoad.onPlay)
      {
        GameLoad.Act = true;
        GameLoad.onPlay = false;
        deleteBlock( true );
      }
    } );
    destroyTx = UiC1.transform.GetChild( 3 ).transform.GetChild( 0 ).transform.GetChild( 0 ).transform.GetChild( 0 ).GetComponent<Text>();
    arSQR = new GameObject[sz,sz]; arChild = new GameObject[2]; arUiMove = new GameObject[sz * sz]; arEatBl = new GameObject[sz * sz];
    PopupCtr2.instan.setCM();
    // taoGM builds or restores the board 0.3 s after Start.
    Invoke( "taoGM", 0.3f );
  }

  /// <summary>
  /// Drives the drag: a press on a BoxHold collider starts it, the release hands it to setUp, and
  /// between them the block follows the pointer.
  /// </summary>
  void Update()
  {
    if (Input.GetMouseButtonDown( 0 ) && GameLoad.onPlay)
    {
      BLOCK = FScript._checkLayer( Camera.main.ScreenToWorldPoint( Input.mousePosition ), "BoxHold" );
      if (BLOCK != null)
      {
        GameLoad.onPlay = false;
        posiA = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        // mPos keeps the press offset so that, until move turns true, the block does not jump to
        // the pointer.
        mPos = posiA - BLOCK.transform.position;
        move = false;
        UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( false );
        GameLoad.stMove = true;
      }
    }
    if (Input.GetMouseButtonUp( 0 ) && BLOCK != null && GameLoad.stMove)
    {
      GameLoad.stMove = false;
      setUp();
    }
    if (GameLoad.stMove)
    {
      if (move)
      {
        // Once dragging, the block sits 1.5 units above the pointer, and the drop is judged by
        // what lies under each tile.
        BLOCK.transform.position = new Vector3( Camera.main.ScreenToWorldPoint( Input.mousePosition ).x, Camera.main.ScreenToWorldPoint( Input.mousePosition ).y + 1.5f, BLOCK.transform.position.z );
        bool ok = true;
        // Every tile must lie over a grid cell with value 0 before the target cells get chActBong;
        // one blocked tile suppresses it for all.
        for(int i = 0; i < mch; i++)
        {
          GameObject obja = FScript._checkLayer( arChild[i].transform.position, "SQR" );
          if (obja == null)
          {
            ok = false;
          }
          else
          {
            if(obja.GetComponent<SqrCtr>().COL > 0)
            {
              ok = false;
            }
            arO[i] = obja;
          }
          
        }
        if (ok)
        {
          for (int i = 0; i < mch; i++)
          {
            arO[i].GetComponent<SqrCtr>().chActBong();
          }
        }
      }
      else
      {
        BLOCK.transform.position = new Vector3( Camera.main.ScreenToWorldPoint( Input.mousePosition ).x - mPos.x, Camera.main.ScreenToWorldPoint( Input.mousePosition ).y - mPos.y, BLOCK.transform.position.z );
        // Under 0.3 units of travel the press still counts as a tap, which sUp2 turns into a
        // rotation.
        if (Vector2.Distance( posiA, Camera.main.ScreenToWorldPoint( Input.mousePosition ) ) > 0.3f)
        {
          move = true;
        }
      }
    }
  }

  /// <summary>
  /// Drops any drag in progress when the app pauses or resumes: the holder returns to rest and
  /// stMove clears, so a later release does not reach setUp.
  /// </summary>
  void OnApplicationPause( bool pauseStatus )
  {
    UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.localPosition = Vector3.zero;
    GameLoad.stMove = false;
    PopupCtr2.instan.checkOnPlay();

  }


  /// <summary>
  /// setTx(3) loads Best and the delete count, then creaArSQR(0) restores a saved game if one
  /// exists.
  /// </summary>
  void taoGM()
  {
    setTx( 3 );
    creaArSQR( 0 );
    PopupCtr2.instan.setBG( true );
  }

  /// <summary>
  /// Resolves a release: a drag that leaves every tile over an empty cell places the block;
  /// anything else goes to sUp2 to return or rotate it.
  /// </summary>
  void setUp()
  {
    int nFree = 0; bool donekt = false;
    if (move)
    {
      for(int i = 0; i < mch; i++)
      {
        GameObject obja = FScript._checkLayer( arChild[i].transform.position, "SQR" );
        if (obja != null)
        {
          if (obja.GetComponent<SqrCtr>().COL == 0)
          {
            arOb[nFree] = obja;
            nFree++;
          }
        }
      }
      // Placement needs every tile on a free cell; partial overlap places nothing.
      if(mch == nFree)//set sqr
      {
        donekt = true;
        Fir = true; nS1 = 0;
        // Fir stays true unless a later tile is lower than the first; e.g. tiles 3 and 2 give Fir
        // false, and checking starts from the second tile.
        int stx = int.Parse( arChild[0].transform.GetChild( 0 ).GetComponent<Text>().text );
        for (int i = 0; i < nFree; i++)
        {
          int stx2 = int.Parse( arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text );//gia tri child
          arOb[i].GetComponent<SqrCtr>().setConfigSqr( stx2 );//set gia tri child cho o dc chon
          nS1 += stx2;
          if(stx2 < stx)
          {
            Fir = false;
          }
          // Emptying the tile text marks the tile as gone; saveGM writes 0 for such tiles.
          arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text = string.Empty;
          arChild[i].GetComponent<Image>().color = Color.clear;
          arChild[i].transform.GetChild( 0 ).GetComponent<Text>().color = Color.clear;
        }
        PopupCtr2.instan.playCountdownGiftBox();
        if (Fir)
        {
          arEatBl[0] = arOb[0];
        } else
        {
          arEatBl[0] = arOb[1];
        }
        // mch drops by one because the start tile is checked now; checkSame takes the other tile
        // while mch > 0.
        cEat = 0; sCh = 1; mch--;//reset value
        // CO marks a cell as already in the current group.
        arEatBl[0].GetComponent<SqrCtr>().CO = true;
        StartCoroutine( checkSame( arEatBl[0], 0 ) );
      }
    }
    BLOCK = null;
    if (!donekt)
    {
      sUp2();
    }
    
  }

  /// <summary>
  /// Returns the block holder to rest; a tap on a two-tile block turns it a quarter turn.
  /// </summary>
  void sUp2()
  {
    UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.localPosition = Vector3.zero;
    if(!move && mch > 1)
    {
      dir++;
      FScript._play( AudioCtr.instance.move );
      if (dir > 3)
      {
        dir = 0;
      }
      // The holder turns by dir * -90° while each tile turns back by dir * 90°, so the tiles swap
      // positions but their faces stay upright; e.g. dir 1 gives -90 and +90.
      UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).DOLocalRotate( new Vector3( 0, 0, (dir * -90) ), 0.1f );
      arChild[0].transform.DOLocalRotate( new Vector3( 0, 0, (dir * 90) ), 0.1f );
      arChild[1].transform.DOLocalRotate( new Vector3( 0, 0, (dir * 90) ), 0.1f ).OnComplete(delegate () {
        // Input reopens only after the turn tween completes.
        Invoke( "calOnPlay", 0.05f );
      } );
    }
    else
    {
      Invoke( "calOnPlay", 0.12f );
    }
    if (move)
    {
      FScript._play( AudioCtr.instance.pDown );
    }
    if (mch > 1)
    {
      UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( true );
    }
  }

  void calOnPlay()
  {
    PopupCtr2.instan.checkOnPlay();
  }

  /// <summary>
  /// nw 0 restores a saved game when _FIRST_MERGE is set; any positive nw starts over, and only nw
  /// 1 also zeroes Score.
  /// </summary>
  public void creaArSQR( int nw)
  {
    UiC1.transform.GetChild( 3 ).transform.GetChild( 4 ).gameObject.SetActive( false );
    bool yokt = false;
    if (nw > 0)
    {
      PlayerPrefs.SetInt( GameLoad._FIRST_MERGE, 0 );
      if(nw == 1)
      {
        Score = 0;
      }
      min = 1; max = 4; dir = 0; move = false;
    } else
    {
      if((PlayerPrefs.GetInt( GameLoad._FIRST_MERGE )) > 0)
      {
        yokt = true;
      }
    }
    int idx = 0;
    if (yokt)
    {
      // The saved block string is min,max,Yd,tile0,tile1; the board string holds 25 values in the
      // same x-major order as idx below.
      arSBL = PlayerPrefs.GetString( GameLoad._BLOCKMOVE_MERGE ).Split( char.Parse( "," ) );
      arSSQ = PlayerPrefs.GetString( GameLoad._ARSQR_MERGE ).Split( char.Parse( "," ) );
      Score = PlayerPrefs.GetInt( GameLoad._SCORE_MERGE );
      min = int.Parse( arSBL[0] ); max = int.Parse( arSBL[1] ); Yd = int.Parse( arSBL[2] );
    }
    for (int i = 0; i < sz; i++)
    {
      for (int i2 = 0; i2 < sz; i2++)
      {
        // Grid cells, flying images and block tiles are created only on the first call;
        // GameLoad.lok then makes later calls just empty each cell.
        if(!GameLoad.lok)
        {
          // Cells are centered on boxSqr: with sz 5 the offset is 2 * _Space, so x runs from -2 to
          // +2 spacings as i grows and y from +2 to -2 as i2 grows.
          arSQR[i, i2] = Instantiate( prSqr, new Vector2( boxSqr.transform.position.x - ((sz - 1) * GameLoad._Space) / 2 + i * GameLoad._Space,
          boxSqr.transform.position.y + ((sz - 1) * GameLoad._Space) / 2 - i2 * GameLoad._Space ), Quaternion.identity );
          arSQR[i, i2].transform.SetParent( boxSqr.transform );
          arSQR[i, i2].transform.localScale = Vector3.one;
          arSQR[i, i2].transform.position = new Vector3( arSQR[i, i2].transform.position.x, arSQR[i, i2].transform.position.y, 0 );
          arSQR[i, i2].GetComponent<SqrCtr>().setXY( i, i2 );
          arUiMove[idx] = Instantiate( uiImg, transform.position, Quaternion.identity );
          arUiMove[idx].transform.SetParent( UiC1.transform.GetChild( 2 ).transform );
          arUiMove[idx].transform.localScale = Vector3.one;
          // The first two passes also create the block's two tiles, one half a spacing above the
          // holder center and one half a spacing below.
          if (idx < 2)
          {
            arChild[idx] = Instantiate( uiImg, new Vector2( _blok.transform.position.x, _blok.transform.position.y + GameLoad._Space / 2 - (idx * GameLoad._Space) ), Quaternion.identity );
            arChild[idx].transform.SetParent( _blok.transform );
            arChild[idx].transform.localScale = Vector3.one;
            arChild[idx].transform.localPosition = new Vector3( arChild[idx].transform.localPosition.x, arChild[idx].transform.localPosition.y, 0 );
            arChild[idx].GetComponent<Image>().color = Color.clear;
          }
        }
        else
        {
          arSQR[i, i2].GetComponent<SqrCtr>().setConfigSqr( 0 );
        }
        
        arUiMove[idx].SetActive( false );
        
        if (yokt)
        {
          // idx = i * sz + i2 lines up with the saved board order.
          int valueSQ = int.Parse( arSSQ[idx] );
          if (valueSQ > 0)
          {
            arSQR[i, i2].GetComponent<SqrCtr>().setConfigSqr( valueSQ );
          }
        }
        idx += 1;
        
      }
    }
    GameLoad.lok = true;
    if (yokt)
    {
      for (int i2 = 0; i2 < 2; i2++)
      {
        int valueSQ = int.Parse( arSBL[i2 + 3] );
        if (valueSQ > 0)
        {
          arChild[i2].GetComponent<Image>().color = Color.white;
          arChild[i2].GetComponent<Image>().sprite = arSpB[valueSQ - 1];
          arChild[i2].transform.GetChild( 0 ).GetComponent<Text>().text = string.Empty + valueSQ;
          // mch counts the restored nonzero tiles.
          mch++;
        }
        else
        {
          arChild[i2].GetComponent<Image>().color = Color.clear;
        }
      }
      if (mch == 1)
      {
        // A lone tile is shifted down 56 units in the holder and the object at child 3/1 is
        // hidden, as in setNewBlock.
        _blok.transform.localPosition = new Vector3( 0, -56.0f, 0 );
        UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( false );
      }
      Invoke( "calOnPlay", 0.1f );
    }
    else
    {
      Invoke( "setNewBlock", 0.1f );
    }
    PopupCtr2.instan.getIdxUiTop( true, Score );
  }


  /// <summary>
  /// Deals the next block after a drop, a deletion or a new game, using checkDK both to size it and
  /// to detect the end of the game.
  /// </summary>
  void setNewBlock()
  {
    int room = checkDK();
    // Two tiles are dealt only when two adjacent cells are empty; with a single free cell the
    // block is forced to one tile, and with none the game ends.
    if (room > 1)
    {
      mch = arCountId[ndem];
    }
    else
    {
      mch = 1;
      if (room < 1)
      {
        UiC1.transform.GetChild( 3 ).transform.GetChild( 4 ).gameObject.SetActive( true );
        UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( false );
        GameLoad.Act = true;
        int sound = PlayerPrefs.GetInt( GameLoad._SOUND );
        // Sound settings 1 and 3 stop the audioSo source at game over.
        if (sound == 3 || sound == 1)
        {
          AudioCtr.instance.audioSo.Stop();
        }
        
        Invoke( "callPanelOver", 1.2f );
      }
    }
    // Two or more merges from one drop show the combo effect; otherwise the count resets.
    if(_nCb > 1)
    {
      CallEffCombo( _nCb, true );
    }
    else
    {
      _nCb = 0;
    }
    dir = 0;
    UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.localPosition = Vector3.zero;
    UiC1.transform.GetChild( 3 ).transform.GetChild( 3 ).transform.localRotation = Quaternion.identity;
    _blok.transform.localPosition = Vector3.zero;
    for ( int i = 0; i < 2; i++)
    {
      if(i < mch)
      {
        // idRanD makes each tile differ from the one dealt just before it, across blocks too.
        idRanD();
        arChild[i].GetComponent<Image>().color = Color.white;
        arChild[i].transform.localRotation = Quaternion.identity;
        arChild[i].GetComponent<Image>().sprite = arSpB[Yd-1];
        arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text = string.Empty + Yd;
      }
      else
      {
        arChild[i].GetComponent<Image>().color = Color.clear;
        arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text = string.Empty;

      }
    }
    ndem++;
    if(ndem > 9)
    {
      ndem = 0;
    }
    if(mch < 2)
    {
      _blok.transform.localPosition = new Vector3( 0, -56.0f, 0 );
      UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( false );
    }
    else
    {
      UiC1.transform.GetChild( 3 ).transform.GetChild( 1 ).gameObject.SetActive( true );
    }
    // At game over, saving waits for callPanelOver.
    if (room > 0)
    {
      saveGM();
    }
    // Only deleteBlock sets arCountId[0] below 2: the new tile grows in from 0.02 scale, and input
    // reopens after that tween instead of on the 0.3 s timer.
    if (arCountId[0] < 2)
    {
      _blok.transform.localScale = Vector3.one;
      arChild[0].transform.localScale = new Vector3( 0.02f, 0.02f, 0.02f );
      arChild[0].transform.DOScale( 1, 0.5f ).OnComplete( delegate () {
        effNewBl.gameObject.SetActive( false );
        Invoke( "calOnPlay", 0.2f );
      } );
      arCountId[0] = arCountId[1] = arCountId[3] = arCountId[4] = arCountId[5] = arCountId[7] = arCountId[9] = 2;
      arCountId[2] = arCountId[6] = arCountId[8] = 1;
    } else if(room > 0)
    {
      Invoke( "calOnPlay", 0.3f );
    }
  }

  /// <summary>
  /// saveGM sets _FIRST_MERGE to 1, so it is cleared afterward along with the saved score; the next
  /// creaArSQR(0) then starts a fresh game.
  /// </summary>
  void callPanelOver()
  {
    saveGM();
    PlayerPrefs.SetInt( GameLoad._FIRST_MERGE, 0 );
    PlayerPrefs.SetInt( GameLoad._SCORE_MERGE, 0 );
    PopupCtr2.instan.SetPanel( "Over", true );
  }
  /// <summary>
  /// Redraws until the value differs from the previous Yd and is below max; e.g. with max 4 and a
  /// last value of 2, only draws of 1 or 3 end the loop.
  /// </summary>
  int idRanD()
  {
    int lastYd = Yd;
    Yd = arRatio[Random.Range( 0, 18 )];
    while (Yd == lastYd || Yd >= max)
    {
      Yd = arRatio[Random.Range( 0, 18 )];
    }
    return Yd;
  }

  /// <summary>
  /// Breadth-first flood fill spread over coroutine calls: each call expands arEatBl[cEat],
  /// appending unvisited orthogonal neighbors of the same value at index sCh, then starts a call
  /// for the next entry until cEat reaches the end.
  /// </summary>
  IEnumerator checkSame( GameObject obj, float t )
  {
    yield return new WaitForSeconds( t );
    int ID = obj.GetComponent<SqrCtr>().COL;
    int xx = obj.GetComponent<SqrCtr>()._X;
    int yy = obj.GetComponent<SqrCtr>()._Y;
    if(xx + 1 < sz)
    {
      if(!arSQR[xx + 1, yy].GetComponent<SqrCtr>().CO && arSQR[xx + 1, yy].GetComponent<SqrCtr>().COL == ID)
      {
        arSQR[xx + 1, yy].GetComponent<SqrCtr>().CO = true;
        arEatBl[(sCh)] = arSQR[xx + 1, yy]; sCh = sCh + 1;
      }
    }
    if (yy + 1 < sz)
    {
      if (!arSQR[xx, yy + 1].GetComponent<SqrCtr>().CO && arSQR[xx, yy + 1].GetComponent<SqrCtr>().COL == ID)
      {
        arSQR[xx, yy + 1].GetComponent<SqrCtr>().CO = true;
        arEatBl[(sCh)] = arSQR[xx, yy + 1]; sCh = sCh + 1;
      }
    }
    if (xx - 1 >= 0)
    {
      if (!arSQR[xx - 1, yy].GetComponent<SqrCtr>().CO && arSQR[xx - 1, yy].GetComponent<SqrCtr>().COL == ID)
      {
        arSQR[xx - 1, yy].GetComponent<SqrCtr>().CO = true;
        arEatBl[(sCh)] = arSQR[xx - 1, yy]; sCh = sCh + 1;
      }
    }
    if (yy - 1 >= 0)
    {
      if (!arSQR[xx, yy - 1].GetComponent<SqrCtr>().CO && arSQR[xx, yy - 1].GetComponent<SqrCtr>().COL == ID)
      {
        arSQR[xx, yy - 1].GetComponent<SqrCtr>().CO = true;
        arEatBl[(sCh)] = arSQR[xx, yy - 1]; sCh = sCh + 1;
      }
    }

    if(cEat < sCh - 1)
    {
      cEat++;
      StartCoroutine( checkSame( arEatBl[cEat], 0 ) );
    }
    else
    {
      // Three or more connected cells merge: every cell except the start is emptied at once and
      // replaced by a flying image with the same sprite.
      if(sCh > 2)//eat and up
      {
        for(int i = 0; i < sCh - 1; i++)
        {
          arUiMove[i].SetActive( true );
          arUiMove[i].transform.position = arEatBl[i + 1].transform.position;
          arUiMove[i].GetComponent<Image>().sprite = arSpB[ID - 1];
          arEatBl[i + 1].GetComponent<SqrCtr>().COL = 0;
          arEatBl[i + 1].GetComponent<SqrCtr>().CO = false;
          arEatBl[i + 1].transform.GetChild( 0 ).gameObject.SetActive( false );
        }
        _nCb++;
        // handl counts idxMove down to -1, animating one tile per call through finishEat, and then
        // scores and raises the start cell.
        idxMove = sCh - 2;
        handl();
      }
      else
      {
        // A group of one or two leaves the board unchanged; only those cells were marked, so only
        // they are unmarked.
        arEatBl[0].GetComponent<SqrCtr>().CO = false; //reset left
        if (sCh > 1)
        {
          arEatBl[1].GetComponent<SqrCtr>().CO = false;
        }
        // The other placed tile is checked next, the one opposite to Fir's first choice.
        if (mch > 0)
        {
          mch--; cEat = 0; sCh = 1;
          
          if (Fir)
          {
            arEatBl[0] = arOb[1];
            arEatBl[0].GetComponent<SqrCtr>().CO = true;
            StartCoroutine( checkSame( arEatBl[0], 0.1f ) );
          } 
          else
          {
            arEatBl[0] = arOb[0];
            arEatBl[0].GetComponent<SqrCtr>().CO = true;
            StartCoroutine( checkSame( arEatBl[0], 0.1f ) );
          }
        }
        else
        {
          // With no merge, the placed values score on their own; e.g. tiles 2 and 3 give 5.
          if(nS1 > 0)
          {
            FScript._play( AudioCtr.instance.pUp );
            PopupCtr2.instan.onUiText( new Vector3( arEatBl[0].transform.position.x, 
            arEatBl[0].transform.position.y + 0.4f, 0 ), nS1 );
            addSco( nS1 );
          }
          Invoke( "setNewBlock", 0.1f );
        }
      }
      
    }
  }

  /// <summary>
  /// With idxMove &gt;= 0 it moves one tile; its DOMove callback calls handl again. After the last
  /// tile it scores and raises the number or explodes it.
  /// </summary>
  void handl()
  {
    if (idxMove >= 0)
    {
      finishEat( idxMove, arEatBl[targ( idxMove )] );
      idxMove--;
    }
    else
    {
      // The start cell still holds the group value; every other cell was emptied.
      int IDll = arEatBl[0].GetComponent<SqrCtr>().COL;
      int perCell = IDll;
      // Value 7 counts 10 per cell. The score is cells times value plus the unscored drop sum;
      // e.g. three 3s after placing a single 3 give 3 * 3 + 3 = 12.
      if (IDll > 6)
      {
        perCell = 10;
      }
      int so = (sCh * perCell) + nS1;
      addSco( so );
      PopupCtr2.instan.onUiText( new Vector3( arEatBl[0].transform.position.x,
      arEatBl[0].transform.position.y + 0.4f, 0 ), (sCh * perCell) + nS1 );
      // nS1 is cleared so the drop sum is scored only once.
      nS1 = 0;
      if (IDll < 7)
      {
        
        // The start cell goes up one value; arSpB[IDll] is the sprite for IDll + 1, since sprites
        // are indexed by value minus one.
        arEatBl[0].GetComponent<SqrCtr>().COL = IDll + 1; arEatBl[0].GetComponent<SqrCtr>().CO = false;
        effNhapO.SetActive( true );
        effNhapO.transform.position = arEatBl[0].transform.position;
        effNhapO.GetComponent<effNhapOCtr>()._runAnim( IDll - 1 );
        arEatBl[0].transform.GetChild( 0 ).GetComponent<Image>().sprite = arSpB[IDll];
        obChild = arEatBl[0];
        // max stays one above the highest value made, so a merge into 4 lets idRanD deal up to 4.
        if ((IDll + 2) > max)
        {
          max = IDll + 2;
        }//so moi1
        bool recheck = true;//reset and move
        cEat = 0; sCh = 1;
        FScript._play( AudioCtr.instance.eatRow );
        // If the still-unchecked placed tile already equals the new value, it is checked next and
        // the chain continues through it; otherwise the raised cell is checked again for a further
        // merge.
        if (mch > 0)
        {
          if (Fir)//Fir
          {
            if(IDll + 1 == arOb[1].GetComponent<SqrCtr>().COL)
            {
              arEatBl[0] = arOb[1];
              arEatBl[0].GetComponent<SqrCtr>().CO = true;
              mch--;
              StartCoroutine( checkSame( arEatBl[0], 0.3f ) );
              recheck = false;
            }
            
          }
          else
          {
            if (IDll + 1 == arOb[0].GetComponent<SqrCtr>().COL)
            {
              arEatBl[0] = arOb[0];
              arEatBl[0].GetComponent<SqrCtr>().CO = true;
              mch--;
              StartCoroutine( checkSame( arEatBl[0], 0.3f ) );
              recheck = false;
            }
            
          }
        }
        if (recheck)
        {
          arEatBl[0].GetComponent<SqrCtr>().CO = true;
          StartCoroutine( checkSame( arEatBl[0], 0.3f ) );
        }
        
      }
      else
      {
        // A merged group of 7s does not go up; it clears the area around the start cell.
        FScript._play( AudioCtr.instance.bomb );
        effBom();
      }
    }
  }

  /// <summary>
  /// Picks where flying image mn goes: cell mn + 1 moves to the start cell if it touches it, else
  /// to the latest-found earlier cell it touches, else to 0. E.g. start (2,2), (3,2) at index 1,
  /// (4,2) at 2: image 1 goes to index 1, then image 0 to the start.
  /// </summary>
  int targ(int mn)
  {
    int xx = arEatBl[0].GetComponent<SqrCtr>()._X, yy = arEatBl[0].GetComponent<SqrCtr>()._Y;
    int x2 = arEatBl[mn + 1].GetComponent<SqrCtr>()._X, y2 = arEatBl[mn + 1].GetComponent<SqrCtr>()._Y;
    int trng = 0;
    bool found = false, nearMerge = false;
    // Setting i to -100 ends the loop at the first match; found keeps the later checks in the
    // same pass from overwriting trng.
    for (int i = mn; i >= 0; i--)
    {
      int xi = arEatBl[i].GetComponent<SqrCtr>()._X, yi = arEatBl[i].GetComponent<SqrCtr>()._Y;

      if (x2 + 1 == xx && y2 == yy)
      {
        nearMerge = true; found = true;trng = i; i = -100;
      }
      if (!found && y2 + 1 == yy && x2 == xx)
      {
        nearMerge = true; found = true; trng = i; i = -100;
      }
      if (!found && x2 - 1 == xx && y2 == yy)
      {
        nearMerge = true; found = true; trng = i; i = -100;
      }
      if (!found && y2 - 1 == yy && x2 == xx)
      {
        nearMerge = true; found = true; trng = i; i = -100;
      }

      if (!found && x2 + 1 == xi && y2 == yi)
      {
        found = true; trng = i; i = -100;
      }
      if (!found && y2 + 1 == yi && x2 == xi)
      {
        found = true; trng = i; i = -100;
      }
      if (!found && x2 - 1 == xi && y2 == yi)
      {
        found = true; trng = i; i = -100;
      }
      if (!found && y2 - 1 == yi && x2 == xi)
      {
        found = true; trng = i; i = -100;
      }
    }
    // nearMerge is set on the first pass, since its tests do not depend on i, and it replaces trng
    // with 0.
    if(found && nearMerge)
    {
      trng = 0;
    }
    return trng;
  }

  /// <summary>
  /// Moves one flying image over tmi seconds; its completion hides the image and calls handl, so
  /// the images travel one after another.
  /// </summary>
  void finishEat(int mn, GameObject taget)
  {
    arUiMove[mn].transform.DOMove( taget.transform.position, tmi ).OnComplete(delegate () {
      arUiMove[mn].SetActive( false );
      handl();
    } );
  }

  /// <summary>
  /// With onl true, plays the combo effect over the board center with the merge count and the coins
  /// from effBom, then clears both counts; with onl false, only lowers the effect's sorting order
  /// from 58 to 47.
  /// </summary>
  public void CallEffCombo( int sw, bool onl )
  {
    if (onl)
    {
      FScript._play( AudioCtr.instance.combo );
      effCombo.SetActive( true );
      effCombo.GetComponent<MeshRenderer>().sortingOrder = 58;
      effCombo.transform.position = boxSqr.transform.position;
      effCombo.GetComponent<effComboCtr>()._runAnim( sw, numCoin );
      _nCb = 0; numCoin = 0;
    } else
    {
      effCombo.GetComponent<MeshRenderer>().sortingOrder = 47;
    }
    
  }

  void effBom()
  {
    effStar.SetActive( true );
    effStar.transform.position = arEatBl[0].transform.position;
    bool first = _nCb < 2;
    if (!first)
    {
      // Two or more merges before the bomb award 2 to 4 coins, since the upper bound is exclusive;
      // the combo effect shows them later.
      numCoin = Random.Range( 2, 5 );//randomCoin
    }
    effStar.GetComponent<effStarCtr>()._runAnim( first );
    // Bounds cover the start cell and one cell each way, clipped to the board: x 4 gives columns 3
    // to 4 and x 2 gives 1 to 3; x 1 leaves pv1 at 0, which equals x - 1.
    int pv1 = 0, pv2 = sz, pv3 = 0, pv4 = sz;//bien
    if(arEatBl[0].GetComponent<SqrCtr>()._X - 1 > 0)
    {
      pv1 = arEatBl[0].GetComponent<SqrCtr>()._X - 1;
    }
    if (arEatBl[0].GetComponent<SqrCtr>()._X + 2 < sz)
    {
      pv2 = arEatBl[0].GetComponent<SqrCtr>()._X + 2;
    }
    if (arEatBl[0].GetComponent<SqrCtr>()._Y - 1 > 0)
    {
      pv3 = arEatBl[0].GetComponent<SqrCtr>()._Y - 1;
    }
    if (arEatBl[0].GetComponent<SqrCtr>()._Y + 2 < sz)
    {
      pv4 = arEatBl[0].GetComponent<SqrCtr>()._Y + 2;
    }
    for(int i = pv1;i < pv2; i++)
    {
      for(int i2 = pv3; i2 < pv4; i2++)
      {
        arSQR[i, i2].GetComponent<SqrCtr>().CO = false;
        arSQR[i, i2].GetComponent<SqrCtr>().COL = 0;
        arSQR[i, i2].transform.GetChild( 0 ).gameObject.SetActive( false );
      }
    }
    Invoke( "setNewBlock", 0.4f );
  }

  /// <summary>
  /// Returns 0 when no cell is empty, 1 when some cell is empty but no two empty cells touch
  /// orthogonally, and 2 when an adjacent empty pair exists; e.g. with only (0,0) and (0,1) empty,
  /// the y + 1 test at (0,0) returns 2.
  /// </summary>
  int checkDK()
  {
    int room = 0;
    bool pair = false;
    for (int i = 0; i < sz; i++)
    {
      for(int i2 = 0; i2 < sz; i2++)
      {
        if (room < 1 && arSQR[i,i2].GetComponent<SqrCtr>().COL == 0)
        {
          room = 1;
        }
        if (room < 2)
        {
          if (arSQR[i, i2].GetComponent<SqrCtr>()._X + 1 < sz)
          {
            if (arSQR[i, i2].GetComponent<SqrCtr>().COL == 0)
            {
              if (arSQR[i + 1, i2].GetComponent<SqrCtr>().COL == 0)
              {
                pair = true; room = 2;
              }
            }
          }
          if (!pair && arSQR[i, i2].GetComponent<SqrCtr>()._Y - 1 >= 0)
          {
            if (arSQR[i, i2].GetComponent<SqrCtr>().COL == 0)
            {
              if (arSQR[i, i2 - 1].GetComponent<SqrCtr>().COL == 0)
              {
                pair = true; room = 2;
              }
            }
          }
          if (!pair && arSQR[i, i2].GetComponent<SqrCtr>()._X - 1 >= 0)
          {
            if (arSQR[i, i2].GetComponent<SqrCtr>().COL == 0)
            {
              if (arSQR[i - 1, i2].GetComponent<SqrCtr>().COL == 0)
              {
                pair = true; room = 2;
              }
            }
          }
          if (!pair && arSQR[i, i2].GetComponent<SqrCtr>()._Y + 1 < sz)
          {
            if (arSQR[i, i2].GetComponent<SqrCtr>().COL == 0)
            {
              if (arSQR[i, i2 + 1].GetComponent<SqrCtr>().COL == 0)
              {
                pair = true; room = 2;
              }
            }
          }
        }
        if (pair)
        {
          // Moving both counters past sz ends both loops at the first pair.
          i2 = 100; i = 100;
        }
      }
    }
    return room;
  }
  /// <summary>
  /// Spends one stored deletion to replace the current block with a fresh single tile; with none
  /// left it opens the shop instead.
  /// </summary>
  void deleteBlock(bool kt)
  {
    if (PlayerPrefs.GetInt( GameLoad._DEL_MERGE ) > 0)
    {
      PlayerPrefs.SetInt( GameLoad._DEL_MERGE, PlayerPrefs.GetInt( GameLoad._DEL_MERGE ) - 1 );
      setTx( 1 );
      for(int i = 0; i < 10; i++)
      {
        arCountId[i] = 1;
      }
      // setNewBlock runs at 0.4 s, after the 0.2 s shrink ends, and resets the holder scale
      // itself.
      _blok.transform.DOScale( 0.02f, 0.2f ).OnComplete( delegate () {
        effNewBl.SetActive( true );
      } );
      Invoke( "setNewBlock", 0.4f );
      FScript._play( AudioCtr.instance.delblock );
    } else
    {
      PopupCtr2.instan.shopBt();
    }
  }
  /// <summary>
  /// A new setScoTx chain starts only when no points are pending; otherwise the points join the
  /// running count.
  /// </summary>
  void addSco(int sc)
  {
    if(more <= 0)
    {
      StartCoroutine( setScoTx( 0.01f ) );
    }
    more += sc;
  }
  /// <summary>
  /// Moves pending points into Score every tii seconds: with under 10 pending it adds 1 per tick,
  /// otherwise it adds all but 9 in one tick. E.g. 25 pending add 16 at once, then 9 single steps.
  /// </summary>
  IEnumerator setScoTx(float tii)
  {
    yield return new WaitForSeconds( tii );
    if( more > 0)
    {
      if(more < 10)
      {
        Score++;
      }
      else
      {
        Score += (more - 9);
        // more becomes 10 here, then 9 after the decrement below.
        more = more - (more-10);
      }
      PopupCtr2.instan.getIdxUiTop( true, Score );
      if (Score > Best)
      {
        Best = Score;
        PopupCtr2.instan.getIdxUiTop( false, Best );
      }
      more--;
      StartCoroutine( setScoTx( tii ) );
    }
  }

  /// <summary>
  /// Shows the deletion count when deletions remain, else the other child; type 1 refreshes the
  /// count, and any type above 2 also reloads Best from PlayerPrefs.
  /// </summary>
  public void setTx(int type)
  {
    if (PlayerPrefs.GetInt( GameLoad._DEL_MERGE ) > 0)
    {
      destroyTx.gameObject.SetActive( true );
      UiC1.transform.GetChild( 3 ).transform.GetChild( 0 ).transform.GetChild( 0 ).transform.GetChild( 1 ).gameObject.SetActive( false );
    } else
    {
      UiC1.transform.GetChild( 3 ).transform.GetChild( 0 ).transform.GetChild( 0 ).transform.GetChild( 0 ).gameObject.SetActive( false );
      UiC1.transform.GetChild( 3 ).transform.GetChild( 0 ).transform.GetChild( 0 ).transform.GetChild( 1 ).gameObject.SetActive( true );
    }

    if(type > 2 || type  ==  1)
    {
      destroyTx.text = string.Empty + PlayerPrefs.GetInt( GameLoad._DEL_MERGE );
    }
    if(type > 2)
    {
      Best = PlayerPrefs.GetInt( GameLoad._BEST_MERGE );
      PopupCtr2.instan.getIdxUiTop( false, Best );
    }
  }

  /// <summary>
  /// Writes the state creaArSQR reads back; empty block tiles are saved as 0.
  /// </summary>
  void saveGM()
  {
    string saveBlock = string.Empty + min + "," + max + "," + Yd;
    for (int i = 0; i < 2; i++)
    {
      if(arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text != string.Empty)
      {
        saveBlock = saveBlock + "," + arChild[i].transform.GetChild( 0 ).GetComponent<Text>().text;
      }
      else
      {
        saveBlock += ",0";
      }
    }
    // Points still ticking in more are included so that they are not lost.
    int new_score = Score + more;
    // Only a new record is stored as best and sent to the leaderboard.
    if (new_score > PlayerPrefs.GetInt(GameLoad._BEST_MERGE))
    {
      PlayerPrefs.SetInt(GameLoad._BEST_MERGE, new_score);
      NetworkCtr.AddScoreToLeaderboard("LEADERBOARD_ID_PLACEHOLDER", new_score);
    }
    PlayerPrefs.SetInt(GameLoad._SCORE_MERGE, new_score);
    PlayerPrefs.SetString( GameLoad._BLOCKMOVE_MERGE, saveBlock );
    string saveSqr = string.Empty;
    for (int i = 0; i < sz; i++)
    {
      for (int i2 = 0; i2 < sz; i2++)
      {
        // Every value except the last, at (4,4), is followed by a comma, so Split yields exactly
        // 25 entries.
        if(i < (sz - 1) || i2 < (sz - 1))
        {
          saveSqr = saveSqr + arSQR[i, i2].GetComponent<SqrCtr>().COL + ",";
        }
        else
        {
          saveSqr = saveSqr + string.Empty + arSQR[i, i2].GetComponent<SqrCtr>().COL;
        }
      }
    }
    PlayerPrefs.SetString( GameLoad._ARSQR_MERGE, saveSqr );
    // Marks that a saved game exists.
    if (PlayerPrefs.GetInt( GameLoad._FIRST_MERGE ) == 0)
    {
      PlayerPrefs.SetInt( GameLoad._FIRST_MERGE, 1 );
    }
  }
}
