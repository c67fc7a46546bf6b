using UnityEngine;

using UnityEngine.UI;

using UnityEngine.SceneManagement;

using DG.Tweening;



/// <summary>
/// The UI of every scene from the menu on: its panels (children of arPanel, opened and closed by
/// name), the coin count, the notice, the top bar of the modes and the scene changes.
/// </summary>
public class PopupCtr2 : MonoBehaviour {

	public static PopupCtr2 instan;

	// The active build index.
	public int scenn;

	// The mode a not yet reached quest offers to play.
	public int msce;

	// Puzzle: the stars the level earns now, and whether the win made a new 3-star mark.
	public int uiSta;

	public bool isConfirmYes;

	[SerializeField]
	private GameObject[] arPanel;

	[SerializeField]
	private Text coinTx, notifyTx, titleTx, scoreTx, bestTx, giftTx;

	[SerializeField]
	private Image barIm;

	[SerializeField]
	private GameObject bgOb, giftBox, prUiText, winStar, winNew;

	// Menu: the quest list whose click lock the XacNhan panel's No releases.
	[SerializeField]
	private questCtr quest;

	// Placed pieces left until the gift box shows.
	[SerializeField]
	private int giftMax = 10;

	private int giftCount;

	void Awake()
	{
		if (instan == null)
		{
			instan = this;
		}
		scenn = SceneManager.GetActiveScene().buildIndex;
		giftCount = giftMax;
	}

	void Start()
	{
		updTextCoin();
		checkOnPlay();
	}

	public void setCM()
	{
		GetComponent<CanvasScaler>().matchWidthOrHeight = GameLoad.CM;
	}

	/// <summary>
	/// Shows or hides the panel of that name. An open panel locks input; closing one unlocks it
	/// when no other is open.
	/// </summary>
	public void SetPanel(string namePanel, bool on)
	{
		GameObject p = panel(namePanel);
		if (p != null)
		{
			p.SetActive(on);
		}

		if (on)
		{
			GameLoad.onPlay = false;
			if (namePanel == "Win")
			{
				showWin();
			}
		}
		else
		{
			checkOnPlay();
		}
	}

	public void checkOnPlay()
	{
		for (int i = 0; i < arPanel.Length; i++)
		{
			if (arPanel[i].activeSelf)
			{
				return;
			}
		}
		GameLoad.onPlay = true;
		GameLoad.Act = false;
	}

	public void updTextCoin()
	{
		coinTx.text = "" + PlayerPrefs.GetInt(GameLoad._COIN);
	}

	public void callNotifyPn(string message)
	{
		notifyTx.text = message;
		notifyTx.gameObject.SetActive(true);
		CancelInvoke("offNotify");
		Invoke("offNotify", 1.5f);
	}

	void offNotify()
	{
		notifyTx.gameObject.SetActive(false);
	}

	/// <summary>
	/// Asks whether to play mode msce; the panel's Yes calls okLoadGame(msce).
	/// </summary>
	public void xetXacNhan()
	{
		SetPanel("XacNhan", true);
	}

	public void yesXacNhan()
	{
		okLoadGame(msce);
	}

	public void noXacNhan()
	{
		SetPanel("XacNhan", false);
		quest._onClk = false;
	}

	/// <summary>
	/// Opens mode sw: 0 endless, 1 puzzle, 2 merge, 3 trigon, 4 mix-line, 5 match-3.
	/// </summary>
	public void okLoadGame(int sw)
	{
		resetFlags();
		SceneManager.LoadScene(sw + 2);
	}

	public void backHomeBt()
	{
		resetFlags();
		SceneManager.LoadScene(1);
	}

	// Each mode builds its board only while lok is false.
	public static void resetFlags()
	{
		GameLoad.lok = false;
		GameLoad.onPlay = false;
		GameLoad.Act = false;
		GameLoad.stMove = false;
		GameLoad.useIt = false;
	}

	public void shopBt()
	{
		SetPanel("Shop", true);
	}

	public void setBG(bool on)
	{
		bgOb.SetActive(on);
	}

	public void getIdxUiTop(bool isScore, int value)
	{
		if (isScore)
		{
			scoreTx.text = "" + value;
		}
		else
		{
			bestTx.text = "" + value;
		}
	}

	/// <summary>
	/// A "+value" text at position that rises and hides.
	/// </summary>
	public void onUiText(Vector3 position, int value)
	{
		GameObject ob = Instantiate(prUiText, position, Quaternion.identity);
		ob.transform.SetParent(transform);
		ob.GetComponent<Text>().text = "+" + value;
		ob.transform.DOMove(new Vector3(position.x, position.y + 0.5f, position.z), 0.6f).OnComplete(() => Destroy(ob));
	}

	/// <summary>
	/// Adds coins to _COIN when add is true and refreshes the coin text.
	/// </summary>
	public void showEffCoin(int coins, int from, bool add)
	{
		if (add)
		{
			PlayerPrefs.SetInt(GameLoad._COIN, PlayerPrefs.GetInt(GameLoad._COIN) + coins);
		}
		updTextCoin();
	}

	/// <summary>
	/// Type 1: the game is over; the panel offers a new game or the menu.
	/// </summary>
	public void pnConfirmation(int type)
	{
		SetPanel("Confirm", true);
	}

	/// <summary>
	/// Play again on the Over and Confirm panels: a new game of the scene's mode.
	/// </summary>
	public void playAgainBt()
	{
		SetPanel("Over", false);
		SetPanel("Confirm", false);
		switch (scenn)
		{
			case 4:
				GameMerged.instance.creaArSQR(1);
				break;
			case 5:
				GameTrigon.instance.createArSqr(1);
				break;
			case 6:
				GameMixLine.instance.creatArSqr(1);
				break;
		}
	}

	/// <summary>
	/// Counts a placed piece; at 0 the gift box shows and the count starts again.
	/// </summary>
	public void playCountdownGiftBox()
	{
		giftCount--;
		if (giftCount <= 0)
		{
			giftBox.SetActive(true);
			giftCount = giftMax;
		}
		giftTx.text = "" + giftCount;
	}

	/// <summary>
	/// Puzzle top bar: a non-empty title replaces the title; value (1 full) sets the bar and the
	/// stars: 3 above 1/2, 2 above 1/4, else 1.
	/// </summary>
	public void getUiTopPuz(string title, float value)
	{
		if (title != string.Empty)
		{
			titleTx.text = title;
		}
		barIm.fillAmount = value;
		uiSta = value > 0.5f ? 3 : value > 0.25f ? 2 : 1;
	}

	/// <summary>
	/// Level picker tab: difficulty index 0 easy, 1 medium, 2 hard.
	/// </summary>
	public void createOlv(int index)
	{
		PlayerPrefs.SetInt(GameLoad._MENUCLASS, index);
		GamePuzzle.lvGame = GameLoad.arLevelGame[index];
		SelectLevelCtr sl = panel("SelectLv").GetComponent<SelectLevelCtr>();
		sl.lvBt = index;
		sl.createOlv();
		GamePuzzle.instance.step = sl.STEP;
	}

	public void playLevel()
	{
		SetPanel("SelectLv", false);
		GamePuzzle.instance.nextLevelBt(false, true);
	}

	void showWin()
	{
		for (int i = 0; i < winStar.transform.childCount; i++)
		{
			winStar.transform.GetChild(i).gameObject.SetActive(i < uiSta);
		}
		winNew.SetActive(isConfirmYes);
	}

	public void nextWinBt(bool next)
	{
		SetPanel("Win", false);
		GamePuzzle.instance.nextLevelBt(next, true);
	}

	GameObject panel(string namePanel)
	{
		for (int i = 0; i < arPanel.Length; i++)
		{
			if (arPanel[i].name == namePanel)
			{
				return arPanel[i];
			}
		}
		return null;
	}
}
