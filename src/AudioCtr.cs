using UnityEngine;



/// <summary>
/// The sounds of a scene. audioSo plays the music while music is on (bit 0 of _SOUND) and the
/// effects that FScript._play sends.
/// </summary>
public class AudioCtr : MonoBehaviour {

	public static AudioCtr instance;

	public AudioSource audioSo;

	public AudioClip bomb, bombRockLine, buttonClick, clickSelect, combo, confirm, delblock, eatRow, eatStarLine,
		getCoin, hitLine, monsterDied, move, noMoveLine, pDown, pUp, youOver;

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		if ((PlayerPrefs.GetInt(GameLoad._SOUND) & 1) != 0)
		{
			audioSo.Play();
		}
	}
}
