/*
 * Builds the quest list from a JSON text asset whose arNameOb entries hold one string per game
 * mode. Each string contains "-"-separated quests written as "id,target,coin". creTabClick skips
 * quests whose id appears in the comma-separated claimed list in PlayerPrefs. It marks a quest
 * claimable when the mode's best value reaches its target, and lays claimable tabs out above the
 * rest. Each tab's button calls xetClick with the tab's name. That call either pays out the coins
 * and records the id as claimed, or hands the mode index to PopupCtr2.
 */
using UnityEngine;

using UnityEngine.UI;

using LitJson;



public class questCtr : MonoBehaviour {

	[SerializeField]
	private Sprite[] bgIcon = new Sprite[3];

    [SerializeField]
	private Sprite[] imBt = new Sprite[3];

	[SerializeField]
    private GameObject prTabBg;

	private GameObject boxTab; 

	[SerializeField]
	private GameObject[] arTabDo;

	[SerializeField]
	private TextAsset dataQuest;

	private JsonData jDt;

	dataCheck dtQuast = new dataCheck();

    public bool _onClk;

	void Start () 
	{
		boxTab = gameObject.transform.GetChild(0).transform.GetChild(0).gameObject;
		// Only arNameOb is read from the JSON. The index of an entry is the mode number that tex
		// and bes switch on.
		jDt = JsonMapper.ToObject(dataQuest.ToString());
		dtQuast.arNameOb = new string[jDt["arNameOb"].Count];
		for(int i=0;i<jDt["arNameOb"].Count;i++)
		{
			dtQuast.arNameOb[i] = jDt["arNameOb"][i].ToString();
		}
        _onClk = false;
		creTabClick();

	}

	void creTabClick()
	{
		string[] ar= null;
        bool chA = false;
		// With no claimed quests stored, ar stays null and chA is false, so the id check below is
		// skipped.
		if(PlayerPrefs.GetString(GameLoad._QUEST)!= string.Empty)
		{
			ar = PlayerPrefs.GetString(GameLoad._QUEST).Split(char.Parse(","));
            chA = true;
		}


        // rows is the longest quest list among the modes. The arrays are sized colum*rows, but
        // only unclaimed quests fill them, and nTab counts those.
        int colum = dtQuast.arNameOb.Length;
        int rows = 0;
        for(int i=0;i<colum;i++)
        {
            string[] arQuest = dtQuast.arNameOb[i].Split(char.Parse("-"));

            if(arQuest.Length > rows)
            {
                rows = arQuest.Length;
            }     
        }
        arTabDo = new GameObject[colum * rows]; 
        GameObject[] arReady = new GameObject[colum * rows]; 
        GameObject[] arWait = new GameObject[colum * rows]; 

        int nTab = 0;
        int nReady = 0;
        int nWait = 0;
        // Rows are walked outermost, so tabs interleave by mode. For example, with 3 modes, nTab
        // runs through row 0 of modes 0, 1 and 2 before moving on to row 1.
        for (int r=0;r<rows;r++)
        {
            for (int c=0;c<colum;c++)
            {
                string[] arQuest = dtQuast.arNameOb[c].Split(char.Parse("-"));

                bool unclaimed = true;
                // Modes with fewer quests than rows are skipped for the higher rows.
                if(r < arQuest.Length)
                {
                    string[] quest = arQuest[r].Split(char.Parse(","));
                    
                    if(chA)
                    {
                        for(int i=0;i<ar.Length;i++)
                        {
                            // A quest counts as claimed when its id, the first field, exactly
                            // matches any stored id.
                            if(quest[0] == ar[i])
                            {
                                unclaimed = false;
                                i = 100;
                            }
                        }
                    }
                
                    if(unclaimed)
                    {
                        GameObject ob = Instantiate(prTabBg);

                        // The lambda captures ob, so each button reports its own tab name. _onClk
                        // blocks a second click until xetClick clears it.
                        ob.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(delegate{

                            if(!_onClk)
                            {
                                _onClk = true;
                                xetClick(ob.name);
                            }
                            
                         });     

                        // For example, the quest "7,500,20" in mode 0 shows "Get 500 score" with
                        // the endless-mode line and "+20 COIN".
                        ob.transform.GetChild(1).GetComponent<Text>().text = "Get " + quest[1] + tex(c);
                        ob.transform.GetChild(2).GetComponent<Text>().text = "+" + quest[2]+ " COIN";


                        // bes returns 0 for a mode with no case, such as 5. Quests in that mode
                        // are claimable only when their target is 0 or less.
                        if(int.Parse(quest[1])<= bes(c))
                        {
                            ob.GetComponent<Image>().sprite = bgIcon[1];

                            ob.transform.GetChild(0).GetComponent<Image>().sprite = imBt[1];

                            arReady[nReady] = ob;
                            nReady++;
                            // The name encodes state-nTab-column-id-coin, and xetClick splits it on
                            // "-". Quest ids and coin values must therefore contain no "-".
                            ob.name = (1)+"-"+(nTab)+"-"+ (c)+"-"+quest[0]+"-"+quest[2];
                        }
                        else
                        {
                            ob.transform.GetComponent<Image>().sprite = bgIcon[0];

                            ob.transform.GetChild(0).GetComponent<Image>().sprite = imBt[0];

                            arWait[nWait] = ob;
                            nWait++;
                            // Tabs that are not ready get state 0 in their name, so xetClick takes
                            // its non-claim branch for them.
                            ob.name = (0)+"-"+(nTab)+"-"+ (c)+"-"+quest[0]+"-"+quest[2];
                        }

                        arTabDo[nTab] = ob;
                        nTab++;
                    }
                    
                }
                
            }
        }

        // Claimable rows (arReady) are parented first, then the rest (arWait), so ready quests sit
        // at the top. no restarts at 0 when the switch happens.
        int no = 0;
        bool onReady = true;

        // With no ready tabs, the loop goes straight to arWait, starting at index 0.
        if(nReady <=0) onReady = false;
        if((nReady + nWait)>0)
        {
            for(int i=0;i<nReady + nWait;i++)
            {
                if(onReady)
                {
                    if(nReady > 0)
                    {
                        arReady[no].transform.SetParent(boxTab.transform);
                        arReady[no].transform.localScale = Vector3.one;
                        no++;
                        if(no>=nReady)
                        {
                            onReady = false;
                            no = 0;
                        }
                    }
                }
                else
                {
                    arWait[no].transform.SetParent(boxTab.transform);
                    arWait[no].transform.localScale = Vector3.one;
                    no++;
                }
            }
            
            // Each row is 160 high, with a minimum of 5 rows. For example, nTab=8 gives height 1280
            // and y -640; nTab=2 gives 800 and -400.
            if(nTab < 5) nTab=5;
            boxTab.GetComponent<RectTransform>().sizeDelta = new Vector2(100,160*nTab);

            boxTab.transform.localPosition = new Vector3(0,-(160*nTab/2),0);        
        }
        else
        {
            // With no unclaimed quests at all, child 2 of this object is shown instead of any
            // tabs.
            gameObject.transform.GetChild(2).gameObject.SetActive(true);
        }
	}



    private string tex(int sw)
    {
        string st = string.Empty;
        switch(sw)
        {
            case 0:
                st = " score \n in game block endless";
                break;
            case 1:
                st = " star \n in game block puzzle";
                break;
            case 2:
                st = " score \n in game block merge";
                break;
            case 3:
                st = " score \n in game block trigon";
                break;
            case 4:
                st = " score \n in game block mixline";
                break;
            case 5:
                st = " score \n in game block macth3";
                break;
        }
        return st;
    }


    /// <summary>
    /// Reads the best value for a mode from PlayerPrefs. Mode 1 instead uses FScript.allStar().
    /// </summary>
    private int bes(int sw)
    {
        int best = 0;
        switch(sw)
        {
            case 0:
                best = PlayerPrefs.GetInt(GameLoad._BEST_ENDLESS);
                break;
            case 1:
                best = FScript.allStar();
                break;
            case 2:
                best = PlayerPrefs.GetInt(GameLoad._BEST_MERGE);
                break;
            case 3:
                best = PlayerPrefs.GetInt(GameLoad._BEST_TRIGON);
                break;
            case 4:
                best = PlayerPrefs.GetInt(GameLoad._BEST_MIXLINE);
                break;
        }

        return best;
    }
    
	void xetClick(string nameBt)
	{

		// The fields are state, tab index, mode, quest id and coin, in the order they were joined
		// in creTabClick.
		string[] arName = nameBt.Split(char.Parse("-"));

        if(int.Parse(arName[0]) ==  1)
        {
            // The tab is restyled with the claimed sprites and its button is disabled, so it
            // cannot be claimed again in this session.
            arTabDo[int.Parse(arName[1])].GetComponent<Image>().sprite = bgIcon[2];
            arTabDo[int.Parse(arName[1])].transform.GetChild(0).GetComponent<Image>().sprite = imBt[2];

            arTabDo[int.Parse(arName[1])].transform.GetChild(0).GetComponent<Button>().enabled = false;

            // The comma is added only when earlier ids exist, which keeps the stored list in the
            // form creTabClick splits.
            if(PlayerPrefs.GetString(GameLoad._QUEST)!= string.Empty)
            {
                PlayerPrefs.SetString(GameLoad._QUEST,PlayerPrefs.GetString(GameLoad._QUEST) + "," + arName[3]);
            }
            else  
            {   
                PlayerPrefs.SetString(GameLoad._QUEST,PlayerPrefs.GetString(GameLoad._QUEST) + arName[3]);
            }


            FScript._play(AudioCtr.instance.getCoin);
            // The coin reward is parsed from the name and added to the saved coin total.
            PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) + int.Parse(arName[4]));


           PopupCtr2.instan.callNotifyPn("You receive "+ arName[4]+" coin!");

            PopupCtr2.instan.updTextCoin();
            _onClk = false;

            
        }
        else
        {
            FScript._play(AudioCtr.instance.buttonClick);
            // For a tab that is not ready, the mode index is passed to PopupCtr2.instan.msce
            // before xetXacNhan is called.
            PopupCtr2.instan.msce = int.Parse(arName[2]);
            PopupCtr2.instan.xetXacNhan();
        }
	}
    
 
}
