/*
 * Runs an age check as a state machine driven from Update. It shows a warning panel, then an
 * age-group choice, then a short multiple-choice quiz, and the result either loads the main menu
 * or starts a new game. Confirm inputs (touch release, mouse button, Escape) go through
 * AdvanceText, which uses the current eAgeVerState and the visible panels to pick the next step,
 * while button callbacks go through SetAgeVerState or Answered. The stamp feedback hides the text
 * panel, and Update shows it again when the stamp timer runs out, so text is usually set before
 * the stamp appears.
 */
using UnityEngine;

public class AgeVerification : MonoBehaviour
{
	/// <summary>
	/// Seconds the stamps panel stays up before Update dismisses it and brings back any pending
	/// text.
	/// </summary>
	private const float m_StampTime = 2.0f;
	
	private enum eAgeVerState
	{
		SGWarning = 0,
		AgeQuery,
		StartQuestions,
		ShowQuestion,
		Questioning,
		Failed,
		Succeeded,
		TriggeredCheat,
		Cheating,
		LoadNewGame,
		Done
	}

	/// <summary>
	/// Questions are numbered 1 to m_TotalQuestions, and each run asks m_QuestionsAsked of them,
	/// with the numbers kept in m_QuestionNumbers.
	/// </summary>
	private const int m_TotalQuestions = 50;
	private const int m_QuestionsAsked = 5;
	
	public GameObject	m_SGWarning				= null;
	public GameObject	m_AgeQueryPanel			= null;
	
	public UIStateToggleBtn	m_AgeGroup1			= null;
	public UIStateToggleBtn	m_AgeGroup2			= null;
	public UIStateToggleBtn	m_AgeGroup3			= null;
	public UIStateToggleBtn	m_AgeGroup4			= null;
	public UIStateToggleBtn	m_AgeGroup5			= null;
	public UIStateToggleBtn	m_AgeGroup6			= null;
	
	public GameObject	m_TextDisplay			= null;
	public SpriteText	m_TextDisplayText		= null;
	public SpriteText	m_TextDisplayTitle		= null;
	public AudioSource	m_SFXPaper				= null;
	
	public UIBistateInteractivePanel	m_StampsPanel	= null;
	public GameObject	m_StampRight			= null;
	public GameObject	m_StampWrong			= null;
	public AudioSource	m_SFXStampWrong			= null;
	public AudioSource	m_SFXStampRight			= null;
	private float		m_StampTimer			= 0.0f;
	
	public GameObject	m_QuestionPanel			= null;
	public SpriteText	m_Question				= null;
	public UIStateToggleBtn	m_OptionA			= null;
	public UIStateToggleBtn	m_OptionB			= null;
	public UIStateToggleBtn	m_OptionC			= null;
	public UIStateToggleBtn	m_OptionD			= null;

	private eAgeVerState	m_AgeVerState		= eAgeVerState.SGWarning;
	private int[]			m_QuestionNumbers	= new int[m_QuestionsAsked];
	private string			m_Answer			= null;
	private int				m_WrongCount		= 0;
	/// <summary>
	/// Index into m_QuestionNumbers of the question on screen. It stays at -1 until ShowQuestion
	/// first increments it, and that -1 is also the cue to activate the question panel.
	/// </summary>
	private int				m_QuestionCount		= -1;
	/// <summary>
	/// Set by the first answer or age-group press and cleared by ShowQuestion, so any later press
	/// only resets its own toggle.
	/// </summary>
	private bool			m_Answered			= false;
	
	private void Start()
	{
		GameManager gameManager = GameManager.GetInstance();
		gameManager.SetSceneState(eSceneState.TransitionIn);
		gameManager.HidePointer(false);
	}
	
	private void OnDestroy()
	{
		GameManager.GetInstance().SavePreferences();
	}
	
	private void Update()
	{
		// Done is set right after a scene load or new game is requested, and from then on Update
		// does nothing.
		if (m_AgeVerState == eAgeVerState.Done)
		{
			return;
		}
		
		if (m_StampsPanel.IsShowing)
		{
			// All input is ignored while a stamp is showing.
			if (m_StampTimer < m_StampTime)
			{
				m_StampTimer += Time.deltaTime;
			}
			else
			{
				m_StampsPanel.Dismiss();
				
				// only play paper sound if there is text to show
				// in case we are done, play no more paper sounds
				if (m_TextDisplayText.text != string.Empty)
				{
					m_TextDisplay.SetActive(true);
					m_SFXPaper.Play();
				}
			}
			return;
		}
		else if (GameManager.GetInstance().ForTouchInput())
		{
#region iOS
			// TriggeredCheat waits until every finger is lifted before becoming Cheating, so the
			// touches that made the gesture don't also advance the text.
			if (m_AgeVerState == eAgeVerState.TriggeredCheat)
			{
				if (Input.touchCount == 0)
				{
					m_AgeVerState = eAgeVerState.Cheating;
				}
			}
			else if (m_AgeVerState == eAgeVerState.Questioning && Input.touchCount == 3)
			{
				// Both corner boxes are squares of half the screen height. On a 1920x1080 screen
				// the top-right box is x>1380, y>540 and the bottom-left box is x<540, y<540. One
				// touch in the first box and two in the second are needed.
				float smallBoxDimension = Screen.height * 0.5f;
				Vector2 topRightLowerBound = new Vector2(Screen.width - smallBoxDimension, Screen.height - smallBoxDimension);
				Vector2 bottomLeftUpperBound = new Vector2(smallBoxDimension, smallBoxDimension);
				int topRightCounter = 0;
				int bottomLeftCounter = 0;
	
				for (int i = 0; i < 3; ++i)
				{
					Touch touch = Input.GetTouch(i);
					if (touch.position.x > topRightLowerBound.x && touch.position.y > topRightLowerBound.y)
					{
						topRightCounter++;
					}
					else if (touch.position.x < bottomLeftUpperBound.x && touch.position.y < bottomLeftUpperBound.y)
					{
						bottomLeftCounter++;
					}
				}
	
				if (topRightCounter == 1 && bottomLeftCounter == 2)
				{
					SetTextDisplay("<stringid:45,341>");
					m_AgeVerState = eAgeVerState.TriggeredCheat;
				}
			}
#endregion
			else if (Input.touchCount > 0)
			{
				// AdvanceText runs once for each touch that ended or was cancelled in this frame.
				foreach (Touch touch in Input.touches)
				{
					if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						AdvanceText();
					}
				}
			}
		}
#region pc
		else if (m_AgeVerState == eAgeVerState.Questioning && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.X))
		{
			// On PC the key chord goes straight to Cheating, with no wait for the keys to be
			// released.
			SetTextDisplay("<stringid:45,341>");
			m_AgeVerState = eAgeVerState.Cheating;
		}
		else if (Input.GetKeyUp(KeyCode.Escape) || Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
		{
			AdvanceText();
		}
#endregion

		// Once the text panel is closed, including after a stamp that had no text, the next
		// question appears on its own. The count check stops after the last index.
		if (m_AgeVerState == eAgeVerState.ShowQuestion && m_QuestionCount < (m_QuestionNumbers.Length - 1) && !m_TextDisplay.activeSelf)
		{
			ShowQuestion();
		}
		else if (m_AgeVerState == eAgeVerState.Succeeded && !m_TextDisplay.activeSelf)
		{
			// Reached after the last question has been answered right, or answered wrong once and
			// its explanation closed. The next input then starts a new game.
			m_QuestionPanel.SetActive(false);
			SetTextDisplay("<stringid:45,340>", "<stringid:45,339>");
			m_AgeVerState = eAgeVerState.LoadNewGame;
		}
	}

	/// <summary>
	/// Handles one confirm input. It turns the warning into the age query, or, when text is
	/// showing, acts on the state: Failed loads the main menu, LoadNewGame starts the game, and any
	/// other state closes the text and then starts the questions, shows the next question or shows
	/// the Cheating message. With neither panel showing it does nothing.
	/// </summary>
	private void AdvanceText()
	{
		if (m_SGWarning.activeSelf)
		{
			m_SGWarning.SetActive(false);
			m_AgeQueryPanel.SetActive(true);
			m_AgeVerState = eAgeVerState.AgeQuery;
			m_SFXPaper.Play();
		}
		else if (m_TextDisplay.activeSelf)
		{
			if (m_AgeVerState == eAgeVerState.Failed)
			{
				GameManager.GetInstance().LoadScene("MainMenu");
				m_AgeVerState = eAgeVerState.Done;
			}
			else if (m_AgeVerState == eAgeVerState.LoadNewGame)
			{
				m_QuestionPanel.SetActive(false);
				GameManager.GetInstance().StartNewGame();
				m_AgeVerState = eAgeVerState.Done;
			}
			else
			{
				DismissTextDisplay();
				
				if (m_AgeVerState == eAgeVerState.StartQuestions)
				{
					StartQuestions();
				}
				else if (m_AgeVerState == eAgeVerState.ShowQuestion && m_QuestionCount < (m_QuestionNumbers.Length - 1))
				{
					ShowQuestion();
				}
				else if (m_AgeVerState == eAgeVerState.Cheating)
				{
					SetTextDisplay("<stringid:45,342>", "<stringid:45,346>");
					m_AgeVerState = eAgeVerState.LoadNewGame;
				}
			}
		}
	}

	private void DismissTextDisplay()
	{
		m_TextDisplay.SetActive(false);
		m_TextDisplayText.Text = string.Empty;
		m_TextDisplayTitle.Text = string.Empty;
	}
	
	/// <summary>
	/// With delayShow the strings are stored but the panel stays hidden, so Update reveals it once
	/// the stamp finishes.
	/// </summary>
	private void SetTextDisplay(string text, string title = "", bool delayShow = false)
	{
		m_TextDisplayText.Text = text;
		m_TextDisplayTitle.Text = title;
		
		if (!delayShow)
		{
			m_TextDisplay.SetActive(true);
			m_SFXPaper.Play();
		}
	}
	
	/// <summary>
	/// Age groups 1 and 6 fail at once, and groups 2 to 5 get the right stamp and go on to the
	/// quiz.
	/// </summary>
	private void AgeGroup1()
	{
		SetAgeVerState(eAgeVerState.Failed, m_AgeGroup1, "<stringid:45,325>", "<stringid:45,345>");
	}

	private void AgeGroup2()
	{
		SetAgeVerState(eAgeVerState.StartQuestions, m_AgeGroup2, "<stringid:45,326>", "<stringid:45,344>");
	}

	private void AgeGroup3()
	{
		SetAgeVerState(eAgeVerState.StartQuestions, m_AgeGroup3, "<stringid:45,327>", "<stringid:45,344>");
	}

	private void AgeGroup4()
	{
		SetAgeVerState(eAgeVerState.StartQuestions, m_AgeGroup4, "<stringid:45,328>", "<stringid:45,344>");
	}

	private void AgeGroup5()
	{
		SetAgeVerState(eAgeVerState.StartQuestions, m_AgeGroup5, "<stringid:45,329>", "<stringid:45,344>");
	}
	
	private void AgeGroup6()
	{
		SetAgeVerState(eAgeVerState.Failed, m_AgeGroup6, "<stringid:45,330>", "<stringid:45,345>");
	}
	
	/// <summary>
	/// Continues in order from the last question number GameManager stored. If that runs past
	/// m_TotalQuestions, the remaining slots are filled at random without repeats. Example: a
	/// stored 47 gives 48, 49 and 50, then two random numbers from 1 to 50 not already in the
	/// array.
	/// </summary>
	private void StartQuestions()
	{
		m_AgeQueryPanel.SetActive(false);

		int i = 0;
		int questionNumber = GameManager.GetInstance().GetLastAgeQuestionNum();
		for (; questionNumber < m_TotalQuestions && i < m_QuestionsAsked; ++i)
		{
			questionNumber++;
			m_QuestionNumbers[i] = questionNumber;
		}

		if (i < m_QuestionsAsked)
		{
			for (int j = i; j < m_QuestionsAsked; ++j)
			{
				// Integer Random.Range excludes its upper bound, so the +1 gives 1 to
				// m_TotalQuestions.
				int questionNo = Random.Range(0, m_TotalQuestions) + 1;
				
				if (j == 0)
				{
					m_QuestionNumbers[j] = questionNo;
				}
				else
				{
					bool questionNoIsDuplicate = false;
					for (int k = j-1; k >= 0; --k)
					{
						if (m_QuestionNumbers[k] == questionNo)
						{
							questionNoIsDuplicate = true;
							break;
						}
					}
					
					if (!questionNoIsDuplicate)
					{
						m_QuestionNumbers[j] = questionNo;
					}
					else
					{
						// On a duplicate the slot is retried, because the loop increment brings j
						// back to the same index.
						--j;
					}
				}
			}
		}
		
		SetTextDisplay("<stringid:45,331>", "<stringid:45,344>");
		m_AgeVerState = eAgeVerState.ShowQuestion;
	}

	private void PickOptionA()
	{
		// Only an exact lowercase match between the chosen letter and m_Answer counts as correct.
		Answered(m_Answer == "a", m_OptionA);
	}
	
	private void PickOptionB()
	{
		Answered(m_Answer == "b", m_OptionB);
	}
	
	private void PickOptionC()
	{
		Answered(m_Answer == "c", m_OptionC);
	}
	
	private void PickOptionD()
	{
		Answered(m_Answer == "d", m_OptionD);
	}
	
	/// <summary>
	/// A right answer stamps and moves on. The first wrong answer shows an explanation that waits
	/// until its stamp ends, and it still leads to Succeeded if it was on the last question. A
	/// second wrong answer fails the check.
	/// </summary>
	private void Answered(bool correct, UIStateToggleBtn option)
	{
		if (m_Answered)
		{
			option.SetToggleState(0);
			return;
		}
		else
		{
			m_Answered = true;
		}

		if (correct)
		{
			ShowStampRight();
			if (m_QuestionCount == m_QuestionNumbers.Length - 1)
			{
				m_AgeVerState = eAgeVerState.Succeeded;
			}
			else
			{
				m_AgeVerState = eAgeVerState.ShowQuestion;
			}
		}
		else
		{
			m_WrongCount++;
			if (m_WrongCount == 1)
			{
				string answer;
				if (m_QuestionCount == m_QuestionNumbers.Length - 1)
				{
					answer = LocalizationManager.GetString(45, 337) + "\n\n" + LocalizationManager.GetString(45, 338);

					m_AgeVerState = eAgeVerState.Succeeded;
				}
				else
				{
					answer = LocalizationManager.GetString(45, 333) + "\n\n" + LocalizationManager.GetString(45, 334);

					m_AgeVerState = eAgeVerState.ShowQuestion;
				}

				// Set with delayShow so the explanation appears only after the wrong stamp times
				// out.
				SetTextDisplay(answer, "<stringid:45,347>", true);
				
				ShowStampWrong();
			}
			else if (m_WrongCount == 2)
			{
				// A null button skips the m_Answered guard, which this method has already set.
				SetAgeVerState(eAgeVerState.Failed, null, "<stringid:45,336>", "<stringid:45,335>");
			}
		}
	}
	
	/// <summary>
	/// Clears the option toggles and advances m_QuestionCount. It then fills the question and four
	/// options from string ids derived from the question number, and the last id gives the answer
	/// letter that PickOption compares.
	/// </summary>
	private void ShowQuestion()
	{
		m_Answered = false;
		m_OptionA.SetToggleState(0);
		m_OptionB.SetToggleState(0);
		m_OptionC.SetToggleState(0);
		m_OptionD.SetToggleState(0);
		
		if (m_QuestionCount == -1)
		{
			m_QuestionPanel.SetActive(true);
		}

		m_SFXPaper.Play();

		m_QuestionCount++;
		if (m_QuestionCount < 0 && m_QuestionCount >= m_QuestionNumbers.Length)
		{
			return;
		}

		int questionNo = m_QuestionNumbers[m_QuestionCount];
		if (questionNo < 1 || questionNo > m_TotalQuestions)
		{
			return;
		}

		// Each question uses six consecutive ids starting at 3: the question, four options and the
		// answer. Question 2 gives 9 for the text, 10 to 13 for options A to D and 14 for the
		// answer.
		int lastNo = 3 + (questionNo - 1) * 6;

		// set question
		m_Question.Text = "<stringid:45," + lastNo + ">";

		// set answers
		string buttonText = LocalizationManager.LocalizeString("<stringid:45," + (++lastNo) + ">");
		m_OptionA.Text = buttonText.Remove(0, 3); // remove letter prefix
		buttonText = LocalizationManager.LocalizeString("<stringid:45," + (++lastNo) + ">");
		m_OptionB.Text = buttonText.Remove(0, 3);
		buttonText = LocalizationManager.LocalizeString("<stringid:45," + (++lastNo) + ">");
		m_OptionC.Text = buttonText.Remove(0, 3);
		buttonText = LocalizationManager.LocalizeString("<stringid:45," + (++lastNo) + ">");
		m_OptionD.Text = buttonText.Remove(0, 3);
		
		// set right answer
		m_Answer = LocalizationManager.GetString(45, ++lastNo);
		
		m_AgeVerState = eAgeVerState.Questioning;

		// Progress is stored only while the stored number is below m_TotalQuestions. After 50 has
		// been stored, the random picks no longer overwrite it.
		if (GameManager.GetInstance().GetLastAgeQuestionNum() < m_TotalQuestions)
		{
			GameManager.GetInstance().SetLastAgeQuestionNum(questionNo, true);
		}
	}
	
	private void ShowStampRight()
	{
		m_TextDisplay.SetActive(false);
		m_StampRight.SetActive(true);
		m_StampWrong.SetActive(false);
		m_StampsPanel.Reveal();
		// The sound starts half a second after the reveal. Resetting the timer gives each stamp
		// its full m_StampTime.
		m_SFXStampRight.PlayDelayed(0.5f);
		m_StampTimer = 0.0f;
	}
	
	private void ShowStampWrong()
	{
		m_TextDisplay.SetActive(false);
		m_StampWrong.SetActive(true);
		m_StampRight.SetActive(false);
		m_StampsPanel.Reveal();
		m_SFXStampWrong.PlayDelayed(0.5f);
		m_StampTimer = 0.0f;
	}

	/// <summary>
	/// With a button given, a second press is rejected the same way as in Answered. The text is
	/// stored without showing the panel, so it appears when Update ends the stamp. Failed shows the
	/// wrong stamp, StartQuestions shows the right stamp, and any other state shows no stamp.
	/// </summary>
	private void SetAgeVerState(eAgeVerState avs, UIStateToggleBtn button = null, string textDisplayText = "", string textDisplayTitle = "")
	{
		if (button != null)
		{
			if (m_Answered)
			{
				button.SetToggleState(0);
				return;
			}
			else
			{
				m_Answered = true;
			}
		}
		
		m_AgeVerState = avs;
		m_TextDisplayText.Text = textDisplayText;
		m_TextDisplayTitle.Text = textDisplayTitle;

		switch (m_AgeVerState)
		{
			case eAgeVerState.Failed:
			{
				ShowStampWrong();
			}
			break;
			
			case eAgeVerState.StartQuestions:
			{
				ShowStampRight();
			}
			break;
		}
	}
}
