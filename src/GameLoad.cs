using System.IO;

using UnityEngine;

using UnityEngine.SceneManagement;

using LitJson;



/// <summary>
/// Scene 0. Holds the game-wide state the modes share (input flags, board spacings, PlayerPrefs
/// key names, level and trigon data), writes the first-run defaults and opens the menu.
/// </summary>
public class GameLoad : MonoBehaviour {

	// CanvasScaler match for every canvas: 0 fits the width, 1 the height.
	public static float CM = 1f;

	// Board spacings in world units: _Space the square boards, _Space1 the picker tiles and the
	// trigon rows, _Space2 half a trigon triangle and the puzzle tray slots. A trigon down cell
	// sits _Space above its row, so the rows are 2 x _Space apart and the cells do not overlap.
	public static float _Space = 0.6f;
	public static float _Space1 = 1.2f;
	public static float _Space2 = 0.4f;

	// lok: the board of the mode is built. Act: an action runs. stMove: a piece is dragged.
	// onPlay: input is open. useIt: a booster runs.
	public static bool lok, Act, stMove, onPlay, useIt;

	public static string _STATUSEASY = "_STATUSEASY";
	public static string _STATUSMEDIUM = "_STATUSMEDIUM";
	public static string _STATUSHARD = "_STATUSHARD";
	public static string _MENUCLASS = "_MENUCLASS";
	public static string _HINT_PUZZLE = "_HINT_PUZZLE";
	public static string _BEST_ENDLESS = "_BEST_ENDLESS";
	public static string _BEST_MERGE = "_BEST_MERGE";
	public static string _SCORE_MERGE = "_SCORE_MERGE";
	public static string _ARSQR_MERGE = "_ARSQR_MERGE";
	public static string _BLOCKMOVE_MERGE = "_BLOCKMOVE_MERGE";
	public static string _FIRST_MERGE = "_FIRST_MERGE";
	public static string _DEL_MERGE = "_DEL_MERGE";
	public static string _BEST_TRIGON = "_BEST_TRIGON";
	public static string _SCORE_TRIGON = "_SCORE_TRIGON";
	public static string _ARSQR_TRIGON = "_ARSQR_TRIGON";
	public static string _BLOCKMOVE_TRIGON = "_BLOCKMOVE_TRIGON";
	public static string _FIRST_TRIGON = "_FIRST_TRIGON";
	public static string _BOMB_TRIGON = "_BOMB_TRIGON";
	public static string _DEL_TRIGON = "_DEL_TRIGON";
	public static string _BEST_MIXLINE = "_BEST_MIXLINE";
	public static string _SCORE_MIXLINE = "_SCORE_MIXLINE";
	public static string _ARSQR_MIXLINE = "_ARSQR_MIXLINE";
	public static string _CONFIG_MIXLINE = "_CONFIG_MIXLINE";
	public static string _FIRST_MIXLINE = "_FIRST_MIXLINE";
	public static string _BOMB_MIXLINE = "_BOMB_MIXLINE";
	public static string _KILLMONSTER_MIXLINE = "_KILLMONSTER_MIXLINE";
	// Bit 1 sound effects, bit 0 music: 3 both, 1 music only.
	public static string _SOUND = "_SOUND";
	public static string _COIN = "_COIN";
	public static string _QUEST = "_QUEST";

	// The puzzle levels: easy, medium, hard.
	public static LEVELGAME[] arLevelGame;

	// Trigon: [0] the lines, [1] the placements of each piece id.
	public static dataCheck[] arChTrg;

	// Trigon board: 8 rows of 16 flags, "1" a cell. Cell (row, column) is an up triangle when the
	// column is even; odd rows sit one column to the right. The 96 cells make a hexagon of side 4.
	public static string _TableTrigon =
		"0,0,0,0,1,1,1,1,1,1,1,1,1,0,0,0," +
		"0,0,1,1,1,1,1,1,1,1,1,1,1,0,0,0," +
		"0,0,1,1,1,1,1,1,1,1,1,1,1,1,1,0," +
		"1,1,1,1,1,1,1,1,1,1,1,1,1,1,1,0," +
		"0,1,1,1,1,1,1,1,1,1,1,1,1,1,1,1," +
		"0,1,1,1,1,1,1,1,1,1,1,1,1,1,0,0," +
		"0,0,0,1,1,1,1,1,1,1,1,1,1,1,0,0," +
		"0,0,0,1,1,1,1,1,1,1,1,1,0,0,0,0";

	// Trigon bomb: the cell numbers of the three rings around the centre, innermost first.
	public static string _arBom = "39,40,41,54,55,56-24,25,26,27,28,37,38,42,43,52,53,57,58,67,68,69,70,71-11,12,13,14,15,16,17,22,23,29,30,35,36,44,45,50,51,59,60,65,66,72,73,78,79,80,81,82,83,84";

	void Start()
	{
		CM = (float)Screen.height / Screen.width > 16f / 9f ? 0f : 1f;

		string[] arSt = { _STATUSEASY, _STATUSMEDIUM, _STATUSHARD };
		for (int i = 0; i < arSt.Length; i++)
		{
			if (!PlayerPrefs.HasKey(arSt[i])) PlayerPrefs.SetString(arSt[i], "0");
		}

		if (!PlayerPrefs.HasKey(_SOUND)) PlayerPrefs.SetInt(_SOUND, 3);
		if (!PlayerPrefs.HasKey(_COIN)) PlayerPrefs.SetInt(_COIN, 0);

		string[] arBoost = { _HINT_PUZZLE, _DEL_MERGE, _BOMB_TRIGON, _DEL_TRIGON, _BOMB_MIXLINE, _KILLMONSTER_MIXLINE };
		for (int i = 0; i < arBoost.Length; i++)
		{
			if (!PlayerPrefs.HasKey(arBoost[i])) PlayerPrefs.SetInt(arBoost[i], 3);
		}

		arChTrg = JsonMapper.ToObject<dataCheck[]>(File.ReadAllText(Path.Combine(Application.dataPath, "trigon.json")));

		SceneManager.LoadScene("Menu");
	}
}
