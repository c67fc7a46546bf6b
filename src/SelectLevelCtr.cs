/*
 * Drives the level-select page for one puzzle difficulty. Start loads each difficulty's
 * comma-separated status list and the saved difficulty, then calls createOlv. createOlv picks the
 * status list, moves the tab highlight, sets STEP, works out the page holding the newest open
 * level and builds one page dot per page. CreateP2 fills a reused 4 by 4 grid of level tiles
 * starting at _nd, and nextPageBt moves between pages by adjusting page and _nd before refilling.
 */
using UnityEngine;

using UnityEngine.UI;



public class SelectLevelCtr : MonoBehaviour
{

	[SerializeField]
	private Sprite[] arOmau = new Sprite[3];

	[SerializeField]
	private Sprite[] arImCham = new Sprite[2];

	[SerializeField]
	private GameObject prImCham;

	[SerializeField]
	private GameObject prImLeve;

	private GameObject[] arChamOLeve = new GameObject[7];

	private GameObject[] arOlv = new GameObject[16];

	private GameObject boxOLeve;

	private GameObject bNen;

	private GameObject boxCh;

	private string[] arEsy;

	private string[] arMdi;

	private string[] arHar;

	private string[] arStatusLv;

	private Text PageTx;

	public int lvBt;

	private bool one;

	private int page;

	private int nMax;


	private int lastPage; //soDienaLevelgame

	private int nOpen; //soDienaLevelName

	private int _nd;

	public int STEP = 3;

	private int mc = 4;


	void Start()
	{

		bNen = transform.GetChild(1).transform.GetChild(0).gameObject;

		boxOLeve = transform.GetChild(2).gameObject;

		boxCh = transform.GetChild(8).gameObject;

		// An empty stored string still splits into one element, so each status array, and with it
		// nOpen, has length at least 1.
		arEsy = PlayerPrefs.GetString(GameLoad._STATUSEASY).Split(char.Parse(","));
		arMdi = PlayerPrefs.GetString(GameLoad._STATUSMEDIUM).Split(char.Parse(","));
		arHar = PlayerPrefs.GetString(GameLoad._STATUSHARD).Split(char.Parse(","));
		lvBt = PlayerPrefs.GetInt(GameLoad._MENUCLASS);

		createOlv();
	}

	#region create o level

	public void createOlv()
	{
		switch (lvBt)
		{

			case 0:
			arStatusLv = arEsy;

			// The bNen highlight keeps its y and z and takes the x of the tab button for the
			// chosen difficulty, which is child 3, 4 or 5.
			bNen.transform.localPosition = new Vector3(transform.GetChild(3).transform.localPosition.x, bNen.transform.localPosition.y, bNen.transform.localPosition.z);

			STEP = 3;
			break;
			case 1:

			arStatusLv = arMdi;

			bNen.transform.localPosition = new Vector3(transform.GetChild(4).transform.localPosition.x, bNen.transform.localPosition.y, bNen.transform.localPosition.z);

			STEP = 5;
			break;

			case 2:
			arStatusLv = arHar;

			bNen.transform.localPosition = new Vector3(transform.GetChild(5).transform.localPosition.x, bNen.transform.localPosition.y, bNen.transform.localPosition.z);

			STEP = 7;
			break;
		}


		nMax = GameLoad.arLevelGame[lvBt].arLevel.Length;//mang lv bàn game

		// For example, nMax=40 gives pages 0..2, with one page dot each.
		lastPage = (nMax - 1) / 16;//tính số trang

		nOpen = arStatusLv.Length;//số lv hộp

		int dem = nOpen / 16;//14/16=1

		// Multiples of 16 step back one page so the newest level stays on the page it belongs to.
		// For example, nOpen=32 gives page 1.
		if(nOpen==16 || nOpen==32 || nOpen==48 || nOpen==64 || nOpen==80 || nOpen==96 ||nOpen==112)
		{
			dem--;
		}

		page = dem;//trang

		_nd = dem * 16;//lv đầu của trang


        // When every level is already open (nOpen > nMax), the current level is capped at nMax.
        // For example, nMax=40 and nOpen=41 give _level 40.
        int add=0;
        if(nOpen>nMax) add = 1;


		GamePuzzle._level = nOpen-add;

		if (!GameLoad.lok)
		{
			GamePuzzle.instance.step = STEP;
			GamePuzzle.instance.buildGame(false);
		}


		// Old page dots are destroyed before new ones are made, because each call to createOlv
		// rebuilds them for the new level count.
		if(arChamOLeve[0]!= null)
		{
	        for (int i = 0; i < arChamOLeve.Length; i++)
	        {
	          Destroy(arChamOLeve[i]);
	        }
	    }

		arChamOLeve = new GameObject[lastPage+1];
		for(int i=0;i<lastPage+1;i++)
		{
		   arChamOLeve[i] = Instantiate(prImCham);
           arChamOLeve[i].transform.SetParent(boxCh.transform);
           arChamOLeve[i].transform.localScale = Vector3.one;
           if(i==page)
           {
           	 arChamOLeve[i].GetComponent<Image>().sprite = arImCham[1];
           }
        }

        CreateP2();
	}

	void CreateP2()
	{

		int nn =0;
		for(int r=0;r<mc;r++)
		{
			for(int c=0;c<mc;c++)
			{
				// Tiles are instantiated only on the first call, while one is false. Later calls
				// reuse arOlv and only restyle the 16 tiles.
				if(!one)
				{
		           // The 4 by 4 grid is centered on boxOLeve. With mc=4, the offsets are -1.5,
		           // -0.5, 0.5 and 1.5 times _Space1.
		           arOlv[nn] = Instantiate(prImLeve,new Vector2(boxOLeve.transform.position.x-(mc-1)*GameLoad._Space1/2+c*GameLoad._Space1,boxOLeve.transform.position.y+(mc-1)*GameLoad._Space1/2-r*GameLoad._Space1),Quaternion.identity);
		           arOlv[nn].transform.SetParent(boxOLeve.transform);
		           arOlv[nn].transform.localScale = Vector3.one;

		        }
		        
			   // Slots past the last level are hidden, so the final page can show fewer than 16
			   // tiles.
			   if(_nd <= nMax-1)
				{
					arOlv[nn].SetActive(true);
					string so =""+(_nd+1);
					// Single-digit numbers get a leading zero. For example, level 7 shows "07".
					if((_nd+1) < 10) so = "0"+(_nd+1);
					
					// Levels before nOpen-1 are cleared and show their stored status. nOpen-1 is the
					// current level, and later ones are locked.
					if(_nd < nOpen-1)
					{
						arOlv[nn].GetComponent<Image>().sprite = arOmau[2];
						arOlv[nn].GetComponent<imLevelCtr>().configImg(int.Parse(arStatusLv[_nd]),_nd+1);
						arOlv[nn].transform.GetChild(0).gameObject.SetActive(true);
						arOlv[nn].transform.GetChild(0).GetComponent<Text>().text = so;
						arOlv[nn].transform.GetChild(1).gameObject.SetActive(false);
					}

					if(_nd == nOpen-1)
					{
						arOlv[nn].GetComponent<Image>().sprite = arOmau[1];
						arOlv[nn].GetComponent<imLevelCtr>().configImg(0,_nd+1);
						arOlv[nn].transform.GetChild(1).gameObject.SetActive(true);
						arOlv[nn].transform.GetChild(1).GetComponent<Text>().text = so;
						arOlv[nn].transform.GetChild(0).gameObject.SetActive(false);
					}
					
					if(_nd >= nOpen)
					{
	                    arOlv[nn].GetComponent<Image>().sprite = arOmau[0];
	                    arOlv[nn].GetComponent<imLevelCtr>().configImg(0, 0);
					}
				}
				else
				{
					arOlv[nn].SetActive(false);
				}

				nn++;
				// _nd advances once per slot, so after a page is drawn it points at the first
				// level of the next page.
				_nd++;
			}
		}


		if(!one)
		{
	       one = true;
	    }

	}

	#endregion

	public void nextPageBt(bool nex)
	{
		// nex true goes back one page. Because _nd already points past the shown page, subtracting
		// 32 rewinds it to the start of the previous one. For example, after page 2 _nd is 48, and
		// 48-32=16 is the start of page 1. Going forward needs no change to _nd.
		if(nex)
		{
			if(page>0)
			{
				page--;	
				_nd -=32;
				CreateP2();
			}
		}
		else
		{
			if(page<lastPage)
			{	
				page++;
				CreateP2();
			}
		}

   		// The page dots are restyled after every call, so exactly the dot for the current page
   		// shows the selected sprite.
   		for(int i=0;i<arChamOLeve.Length;i++)
        {
           if(i==page)
           {
           	 arChamOLeve[i].GetComponent<Image>().sprite = arImCham[1];
           }
           else
           {
           	 arChamOLeve[i].GetComponent<Image>().sprite = arImCham[0];
           }
        }
	}
}
