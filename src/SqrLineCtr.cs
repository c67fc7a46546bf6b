/*
 * Handles one cell of the mix-line board: clicks that select and move pieces, and the visuals for
 * each cell id. A click with nothing selected stores this cell as GameMixLine.instance.ob1. A
 * second click either passes the target to GameMixLine.checkSqr, switches the selection, or
 * cancels it. getId draws a given id, either live (Exist) or not yet live, and actOb later makes a
 * not-yet-live piece live. Id 11 is drawn through GameMixLine.instance.obMter's monsterCtr in
 * modes 1, 2 and 3 instead of the cell image.
 */
using UnityEngine;

using UnityEngine.UI;

using DG.Tweening;




/// <summary>
/// One cell of the mix-line board: id 1..10 draw from imSqr, 10 shows a countdown, 11 is drawn by
/// monsterCtr, and 12 uses spBgSqr[2].
/// </summary>
public class SqrLineCtr : MonoBehaviour {

    public int id;

    public bool Exist;

    public int idA;

    public int tiMe;


    public int order;

    public int X, Y;

    public Animator anim;

	void Awake () 
    {
        anim = transform.GetChild(0).GetComponent<Animator>();
        // Clicks are ignored while GameLoad.onPlay is false, which setClickBt uses to block input
        // during a move.
        GetComponent<Button>().onClick.AddListener(delegate { if (GameLoad.onPlay) setClickBt();});
	}
	
    void Start()
    {
    }

	

    private void setClickBt()
    {
        if(GameMixLine.instance.ob1==null)
        {
            // Only live pieces with id below 11, other than 9, can be selected. "kieu" 4 marks the
            // selected look, and "kieu" 1 restores the normal look.
            if (Exist && id<11 && id!=9)
            {
                FScript._play(AudioCtr.instance.clickSelect);
                GameMixLine.instance.ob1 = gameObject;
                anim.SetInteger("kieu", 4);
            }
            else
            {
                if(id>0)
                {
                    FScript._play(AudioCtr.instance.noMoveLine);
                }
            }
        }
        else
        {
            
            // Input is blocked before the branch is chosen. The switch and cancel branches
            // re-enable it, while the move branch leaves it to checkSqr.
            GameLoad.onPlay = false;



            // A move target must not hold a live piece and must have an id below 9.
            if(!Exist && id <9)
            {
                GameMixLine.instance.checkSqr(gameObject);
            }
            else
            {

                if (Exist && id < 11 && id != 9)
                {
                    FScript._play(AudioCtr.instance.clickSelect);
                    GameMixLine.instance.ob1.GetComponent<SqrLineCtr>().anim.SetInteger("kieu", 1);

                    GameMixLine.instance.ob1 = gameObject;
                    anim.SetInteger("kieu", 4);
                    GameLoad.onPlay = true;
                }
                else
                {
                    FScript._play(AudioCtr.instance.noMoveLine);
                    GameMixLine.instance.ob1.GetComponent<SqrLineCtr>().anim.SetInteger("kieu", 1);

                    GameMixLine.instance.ob1 = null;
                    GameLoad.onPlay = true;
                }
            }
        }
    }


    public void getName(int nx, int ny)
    {
        X = nx;
        Y = ny;
    }

	public void getId(int nId, bool on)
	{
        
		if(nId > 0)
		{
            if (nId != 11)
            {
                transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                transform.GetChild(0).gameObject.SetActive(false);
            }

            
			// With on true, the id is stored and drawn either as live (kieu 1, monster mode 2, idA
			// 5) or as not yet live (kieu 2, monster mode 1). With on false, only the sprite is
			// refreshed and id is not stored.
			if(on)
			{

                id = nId;
                if (Exist)
                {
                    if (nId != 11)
                    {
                        anim.SetInteger("kieu", 1);
                    }
                    else
                    {
                        GameMixLine.instance.obMter.GetComponent<monsterCtr>().cfMontster(gameObject, 2);
                    }

                    idA = 5;
                }
                else
                {
                    if (nId != 11)
                    {
                        anim.SetInteger("kieu", 2);
                    }
                    else
                    {
                        GameMixLine.instance.obMter.GetComponent<monsterCtr>().cfMontster(gameObject, 1);
                    }
                }

                order = 0;
			}
            else
            {
                if(nId == 11)
                {
                    GameMixLine.instance.obMter.GetComponent<monsterCtr>().cfMontster(gameObject, 3);
                }
            }


            if (nId < 11)
            {
                transform.GetChild(0).GetComponent<Image>().sprite = GameMixLine.instance.imSqr[nId - 1];

                // Id 10 shows its tiMe countdown. Once tiMe reaches 0, the countdown is hidden and
                // the cell becomes GameMixLine.instance.obBom.
                if (nId < 10)
                {
                    transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
                    if (tiMe > 0)
                    {
                        transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "" + tiMe;
                    }
                    else
                    {
                        GameMixLine.instance.obBom = gameObject;
                        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

                    }
                }
            }


			if(nId == 12)
			{
                anim.SetInteger("kieu", 1);
                transform.GetChild(0).GetComponent<Image>().sprite = GameMixLine.instance.spBgSqr[2];
			}

		}
		else
		{

			// A cell holding an id that is not yet live is redrawn from that id instead of being
			// cleared by a zero or negative id.
			if(!Exist && id>0) getId(id, true);
			else
			{
				// An id of 0 hides the image at once. A negative id plays the "kieu" 5 animation
				// if the image is showing. Either way, every state field is reset.
				if(nId== 0)
				{
					transform.GetChild(0).gameObject.SetActive(false);
				}
				else
				{
					if(transform.GetChild(0).gameObject.activeInHierarchy)
					{
						transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
						anim.SetInteger("kieu", 5);
					}
				}
				
				Exist = false;
				id = 0;
                idA = 0;
                tiMe = 0;
			}
		}

	}


    public void moveMon()
    {
        GameMixLine.instance.obMter.GetComponent<monsterCtr>().cfMontster(gameObject, 3);
    }

    /// <summary>
    /// Turns a stored piece live: it plays "kieu" 3, or monster mode 2 for id 11, sets idA to 5,
    /// and shows the tiMe counter for ids 10 and up.
    /// </summary>
    public void actOb()
    {
        
    
        if (id != 11)
        {
            anim.SetInteger("kieu", 3);
        }
        else
        {
            GameMixLine.instance.obMter.GetComponent<monsterCtr>().cfMontster(gameObject, 2);
        }

        Exist = true;
        idA = 5;

        if (id < 10)
        {
            transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            transform.GetChild(0).transform.GetChild(0).gameObject.SetActive(true);
            transform.GetChild(0).GetChild(0).GetComponent<Text>().text = "" + tiMe;
        }
        
    }
}
