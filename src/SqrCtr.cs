/*
 * Controls one board cell in the endless and merged modes. setConfigSqr shows or hides the cell's
 * block image through the amin animator, taking the sprite from the active scene's controller.
 * chActBong briefly tints the cell while something on the "SPB" layer overlaps it, and the offBong
 * coroutine restores the color once the overlaps stop.
 */
using System.Collections;

using System.Collections.Generic;

using UnityEngine;

using UnityEngine.UI;

using UnityEngine.SceneManagement;


public class SqrCtr : MonoBehaviour {


	public int COL;

	public bool CO;

	public int _X;

	public int _Y;

	[SerializeField]
	private Animator amin;

    [SerializeField]
    private Animator aminChild;


	private string m_Scene;


	[SerializeField]
	private Color _clB;

	public bool hbg;

    private bool ac;

    private byte ndm;

	void Awake()
	{
		// The scene name is cached once, so setConfigSqr can pick the sprite source without
		// querying the scene each time.
		m_Scene = SceneManager.GetActiveScene().name;
	}

	public void setXY(int x, int y)
    {
        _X = x;
        _Y = y;
    }

    public void setConfigSqr(int colo)
	{

        COL = colo;
		if(COL > 0)
		{

            transform.GetChild(0).gameObject.SetActive(true);
            amin.SetBool("state", true);

            // In any other scene, the animator state is set but the sprite is left as it was.
            if (m_Scene == "GameEndless")
            {
                transform.GetChild(0).GetComponent<Image>().sprite = GameEndless.instance.imSqr[COL - 1];
            }
            else if (m_Scene == "GameMerged")
            {
                transform.GetChild(0).GetComponent<Image>().sprite = GameMerged.instance.arSpB[COL - 1];
            }
        }
		else
		{
			// An empty cell only animates out if its block image is currently visible.
			if(transform.GetChild(0).gameObject.activeInHierarchy)
			{
   				amin.SetBool("state", false);
			}
		}

        
	}



	public void setConfigSqrPuzChild(bool onAct)
	{
		if(onAct)
		{
		
			hbg = true;
            aminChild.SetBool("state", true);
		}
		else
		{
		
			hbg = false;
            aminChild.SetBool("state", false);

		}
	}

	public void chActBong()
	{

		GameObject a = FScript._checkLayer(transform.position, "SPB");

        if (a != null)
        {
            // A tint that is already running is not restarted. Setting ndm to 1 makes offBong wait
            // one extra frame instead.
            if(!ac)
            {
                ac = true; 

                if(PopupCtr2.instan.scenn != 3)
                    GetComponent<Image>().color = _clB;
                else
                    transform.GetChild(0).GetComponent<SpriteRenderer>().color = _clB;

                StartCoroutine(offBong());
            }
            else
            {
                ndm = 1;
            }
        }
	}


    /// <summary>
    /// Waits a frame, then either consumes one pending extension and checks again, or restores
    /// white. A single hit clears after one frame, and each further hit while tinted adds one more
    /// frame.
    /// </summary>
    IEnumerator offBong()
    {
        yield return 0;
        if(ndm>0)
        {
            ndm--;
            StartCoroutine(offBong());
        }
        else
        {

            if(PopupCtr2.instan.scenn != 3)
                GetComponent<Image>().color = Color.white;
            else
                transform.GetChild(0).GetComponent<SpriteRenderer>().color = Color.white;

            ac = false;
        }
    }
}
