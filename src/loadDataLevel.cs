using System.IO;

using UnityEngine;

using LitJson;



/// <summary>
/// Reads the puzzle levels (easy, medium, hard) from the level file in Application.dataPath into
/// GameLoad.arLevelGame when the scene starts; writeJson saves them back for the level editor.
/// </summary>
public class loadDataLevel : MonoBehaviour {

	public static loadDataLevel instan;

	private string fileLv = "levelPuzzle.json";

	void Awake()
	{
		if (instan == null)
		{
			instan = this;
		}
		GameLoad.arLevelGame = JsonMapper.ToObject<LEVELGAME[]>(File.ReadAllText(Path.Combine(Application.dataPath, fileLv)));
	}

	public void writeJson()
	{
		JsonWriter w = new JsonWriter();
		w.PrettyPrint = true;
		JsonMapper.ToJson(GameLoad.arLevelGame, w);
		File.WriteAllText(Path.Combine(Application.dataPath, fileLv), w.ToString());
	}
}
