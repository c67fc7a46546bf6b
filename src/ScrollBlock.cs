/*
 * Builds a horizontal strip of level thumbnails from GamePuzzle.lvGame. Each level becomes a host
 * holding a 10 by 10 grid of colored blocks and a number label, shrunk and placed under rect.
 * createBlock reads GamePuzzle.lvGame and GamePuzzle.instance, so both must exist before it runs.
 */
using UnityEngine;

using UnityEngine.UI;



public class ScrollBlock : MonoBehaviour {

	public static ScrollBlock instance;


    [SerializeField]
	private GameObject rect;

	[SerializeField]
	private GameObject prImBlock;

	[SerializeField]
	private GameObject prLvUI;


	void Start () 
	{

		if(instance == null)
		{
			instance = this;
		}
	}

	
	// Update is called once per frame
	void Update () {
		
	}


	public void createBlock()
	{
		int len = GamePuzzle.lvGame.arLevel.Length;
		for(int m=0;m<len;m++)
		{
			// A level string is split on commas and read as 100 cells, column by column. A value
			// of 0 leaves the cell empty, and a value v above 0 uses arImColor[v-1].
			string[] ar = GamePuzzle.lvGame.arLevel[m].Split(char.Parse(","));
			byte d = 0;

			GameObject Host = new GameObject();
			Host.transform.SetParent(transform);
			Host.AddComponent<RectTransform>();

			Host.transform.localScale = Vector3.one;
		    Host.transform.position = transform.position;

			for(int c=0; c<10;c++)
        	{
				for(int r=0; r<10;r++)
				{
					if(int.Parse(ar[d])>0)
					{
	                	// The grid is centered on this object: c=0 sits 4.5 spacings left of
	                	// center and c=9 sits 4.5 spacings right, with rows stepping downward.
	                	GameObject sq = Instantiate(prImBlock,new Vector2(transform.position.x-(9*GameLoad._Space/2)+c*GameLoad._Space,transform.position.y+(9*GameLoad._Space/2)-r*GameLoad._Space),Quaternion.identity);
		           		sq.transform.SetParent(Host.transform);
		           		sq.transform.localScale = Vector3.one;

		           		sq.GetComponent<Image>().sprite = GamePuzzle.instance.arImColor[int.Parse(ar[d])-1];
					}

					d++;
				}
			}

			GameObject lv = Instantiate(prLvUI,Host.transform.position,Quaternion.identity);
           	lv.transform.SetParent(Host.transform);
           	lv.transform.localScale = Vector3.one;

           	lv.GetComponent<Text>().text = ""+(m+1); 
            Host.transform.SetParent(rect.transform);
            Host.transform.localScale = new Vector3(0.3f,0.3f,0.3f);
		}

        // Each thumbnail takes 74 units of width. For example, 10 levels give width 740 and an x
        // offset of 370.
        int dem = len*74;
        rect.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(dem,100);
        rect.transform.localPosition = new Vector3(dem/2,0,0);
	}

}
