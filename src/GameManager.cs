/*
 * Keeps one shared GameManager, created on first GetInstance. The constructor reads the last age
 * question number from PlayerPrefs, and SavePreferences writes it back. The class also passes
 * cursor, touch and scene-loading calls through to the engine.
 */
using UnityEngine;

public enum eSceneState
{
	TransitionIn = 0
}

/// <summary>
/// Holds the game's state across scenes and keeps its preferences.
/// </summary>
public class GameManager
{
	private const string m_LastAgeQuestionKey = "LastAgeQuestionNum";
	private const string m_FirstScene = "Level1";

	private static GameManager m_Instance = null;

	private eSceneState	m_SceneState			= eSceneState.TransitionIn;
	private int			m_LastAgeQuestionNum	= 0;

	private GameManager()
	{
		// Falls back to 0 when no value is stored.
		m_LastAgeQuestionNum = PlayerPrefs.GetInt(m_LastAgeQuestionKey, 0);
	}

	public static GameManager GetInstance()
	{
		if (m_Instance == null)
		{
			m_Instance = new GameManager();
		}
		return m_Instance;
	}

	public void SetSceneState(eSceneState sceneState)
	{
		m_SceneState = sceneState;
	}

	public void HidePointer(bool hide)
	{
		Screen.showCursor = !hide;
	}

	public bool ForTouchInput()
	{
		return Input.touchSupported;
	}

	public void LoadScene(string sceneName)
	{
		Application.LoadLevel(sceneName);
	}

	public void StartNewGame()
	{
		LoadScene(m_FirstScene);
	}

	public int GetLastAgeQuestionNum()
	{
		return m_LastAgeQuestionNum;
	}

	/// <summary>
	/// With save false the number stays in memory and reaches the file only at the next
	/// SavePreferences.
	/// </summary>
	public void SetLastAgeQuestionNum(int questionNum, bool save)
	{
		m_LastAgeQuestionNum = questionNum;
		if (save)
		{
			SavePreferences();
		}
	}

	public void SavePreferences()
	{
		// Save writes every stored preference, not just this key.
		PlayerPrefs.SetInt(m_LastAgeQuestionKey, m_LastAgeQuestionNum);
		PlayerPrefs.Save();
	}
}
