/*
 * A level button that shows a level's stars and, when clicked, starts that level. configImg sets
 * the level id and star display; an id of 0 or less marks the button locked and makes clicks do
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class imLevelCtr : MonoBehaviour
{
    public int IDLV;
    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(()=> {
            if (IDLV>0)
            {
                GamePuzzle._level = IDLV;
                PopupCtr2.instan.playLevel();
            }
        });
    }
    /// <summary>
    /// For example, numStar 2 colours stars 0 and 1 yellow and leaves star 2 white at 0.2 alpha; a
    /// locked button hides children 0 and 1 and shows child 2.
    /// </summary>
    public void configImg(int numStar, int id)
    {
        IDLV = id;
        if (IDLV>0)
        {
            transform.GetChild(2).gameObject.SetActive(false);
            Color cl = Color.white;
            cl.a = 0.2f;
            for (int i = 0; i < 3; i++)
            {
                if (i<numStar)
                {
                    transform.GetChild(0).transform.GetChild(i).GetComponent<Image>().color = Color.yellow;
                }
                else
                {
                    transform.GetChild(0).transform.GetChild(i).GetComponent<Image>().color = cl;
                }
            }
        }
        else
        {
            transform.GetChild(0).gameObject.SetActive(false);
            transform.GetChild(1).gameObject.SetActive(false);
            transform.GetChild(2).gameObject.SetActive(true);
        }
    }
}
