/*
 * Sets a UI image's sprite from one of GameMatch3's sprite sets, chosen by id, using lev as the
 * index into that set. Ids outside the listed cases keep the first set, and _LevUi must be a valid
 * index in the chosen set.
 */
using UnityEngine;
using UnityEngine.UI;

public class imMatch3 : MonoBehaviour
{
    public int _ID;
    public int _LevUi;
    public bool _useUi;
    public void getUiID(int id, int lev)
    {
        _ID = id;
        _LevUi = lev;
        Sprite[] sps = GameMatch3.instance.mau1;
        switch (id)
        {
            case 1:
                sps = GameMatch3.instance.mau1;
                break;
            case 2:
                sps = GameMatch3.instance.mau2;
                break;
            case 3:
                sps = GameMatch3.instance.mau3;
                break;
            case 4:
                sps = GameMatch3.instance.mau4;
                break;
            case 5:
                sps = GameMatch3.instance.mau5;
                break;
            case 6:
                sps = GameMatch3.instance.mau6;
                break;
            case 7:
                sps = GameMatch3.instance.mau7;
                break;
            case 8:
                sps = GameMatch3.instance.mau7;
                break;
        }
        transform.GetComponent<Image>().sprite = sps[_LevUi];
        
    }



}
