/*
 * Tests the age check and the hidden objects through the example's Scene. Each test feeds commands
 * to Step and asserts on the console text that Capture collects. Expected texts are looked up in
 * string group 45 rather than written out. The GameManager and HiddenObjects instances and the
 * PlayerPrefs file persist from test to test, so each test first sets the values it reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in holds static state: the tests run one at a time, and each sets what it relies on.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test for each thing the scripts do, then the rules they rest on, through the example's own scene.
/// </summary>
public class JobTests
{
	/// <summary>
	/// This is the same file that PlayerPrefs writes beside the program.
	/// </summary>
	private static readonly string m_Prefs = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
	private Scene m_Scene;

	// Builds the example's scene with that last age question stored, and returns what it printed.
	private string Build(int stored = 0, bool touch = false)
	{
		// Stores the number in memory only, because the GameManager singleton read the file once
		// and will not read it again.
		GameManager.GetInstance().SetLastAgeQuestionNum(stored, false);
		return Capture(() => m_Scene = new Scene(touch));
	}

	private string Run(params string[] commands)
	{
		return Capture(() => Array.ForEach(commands, m_Scene.Step));
	}

	/// <summary>
	/// Console output is left pointing at the new writer, so each call returns only what its own
	/// action printed.
	/// </summary>
	private static string Capture(Action action)
	{
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		action();
		return output.ToString();
	}

	private static string Text(int id)
	{
		return LocalizationManager.GetString(45, id);
	}

	// Builds the scene and answers the SG warning, age group 3 and the question intro.
	private string ToQuestions(int stored, bool touch = false)
	{
		Build(stored, touch);
		string advance = touch ? "tap" : "click";
		return Run(advance, "press AgeGroup3", "wait 2.5", advance, advance);
	}

	private int Question()
	{
		string id = m_Scene.m_AgeVerification.m_Question.text;
		// The question text holds "<stringid:45,N>", and dropping its 13-character prefix leaves
		// N. For example, N = 9 gives (9 − 3) / 6 + 1 = 2.
		return (int.Parse(id.Substring(13).TrimEnd('>')) - 3) / 6 + 1;
	}

	private string Letter(bool right)
	{
		// The right option's letter is read from string Q·6+2, so question 1 uses string 8. A
		// wrong pick is "B" when the answer is "A" and "A" otherwise.
		string answer = Text(Question() * 6 + 2).ToUpper();
		return right ? answer : (answer == "A" ? "B" : "A");
	}

	private string Pick(bool right)
	{
		return "press PickOption" + Letter(right);
	}

	[Theory]
	[InlineData(false, "click")]
	[InlineData(true, "tap")]
	public void Start_ShowsSGWarning_AdvanceOpensAgeQueryWithPaperSound(bool touch, string advance)
	{
		// Switching the cursor off first means the next assert shows that building the scene
		// turned it on.
		Screen.showCursor = false;
		Assert.Contains("SG warning", Build(0, touch));
		Assert.True(Screen.showCursor);
		Assert.Contains("(sound m_SFXPaper)\nHow old are you?", Run(advance));
		Assert.False(m_Scene.m_AgeVerification.m_SGWarning.activeSelf);
	}

	[Fact]
	public void AgeGroup_OneIsRefusedToMainMenu_FiveIsAcceptedToQuestionIntro()
	{
		Build();
		Assert.Contains("Stamp: wrong", Run("click", "press AgeGroup1"));
		Assert.Contains("[" + Text(345) + "] " + Text(325), Run("wait 2.5"));
		Assert.Contains("Scene loaded: MainMenu", Run("click"));

		Build();
		Assert.Contains("Stamp: right", Run("click", "press AgeGroup5"));
		Assert.Contains("[" + Text(344) + "] " + Text(329), Run("wait 2.5"));
		Assert.Contains("[" + Text(344) + "] " + Text(331), Run("click"));
	}

	[Fact]
	public void QuestionSet_ContinuesAfterStoredNumber_SavingEachAtOnce()
	{
		ToQuestions(10);
		// With 10 stored, the questions asked are 11 to 15, and each one is already in the file
		// while it is showing.
		for (int expected = 11; expected <= 15; ++expected)
		{
			Assert.Equal(expected, Question());
			Assert.Contains("LastAgeQuestionNum=" + expected, File.ReadAllText(m_Prefs));
			Run(Pick(true), "wait 2.5");
		}
	}

	[Fact]
	public void QuestionSet_From47_Asks48To50ThenOthersAtRandomNeverTwice()
	{
		// The later questions are chosen at random, so the check is repeated 20 times.
		for (int run = 0; run < 20; ++run)
		{
			ToQuestions(47);
			List<int> asked = new List<int>();
			for (int i = 0; i < 5; ++i)
			{
				asked.Add(Question());
				Run(Pick(true), "wait 2.5");
			}
			Assert.Equal(new int[] { 48, 49, 50 }, asked.Take(3));
			Assert.Equal(5, asked.Distinct().Count());
			Assert.Equal(50, GameManager.GetInstance().GetLastAgeQuestionNum());
		}
	}

	[Fact]
	public void QuestionSet_NextRunOfTheExampleReadsBackTheStoredNumber()
	{
		// Saving to the file lets the child process start from 20. Its first run stores 21, so the
		// second run asks 22. For 21 the expected text is string 21·6−3 = 123.
		GameManager.GetInstance().SetLastAgeQuestionNum(20, true);
		foreach (int expected in new int[] { 21, 22 })
		{
			ProcessStartInfo start = new ProcessStartInfo("dotnet", "example.dll") { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardInput = true, RedirectStandardOutput = true };
			using (Process example = Process.Start(start))
			{
				example.StandardInput.Write("click\npress AgeGroup2\nwait 2.5\nclick\nclick\n");
				// Closing input ends the example's read loop.
				example.StandardInput.Close();
				Assert.Contains("Q: " + Text(expected * 6 - 3), example.StandardOutput.ReadToEnd());
			}
		}
	}

	[Fact]
	public void Questions_RightGoesOn_FirstWrongWarns_SecondWrongFails()
	{
		string output = ToQuestions(0);
		Assert.Contains("Q: " + Text(3) + "\n [ ] " + Text(4).Substring(3) + "\n", output);
		Assert.Contains("Stamp: right", Run(Pick(true)));
		Run("wait 2.5");
		Assert.Equal(2, Question());

		// The first wrong answer shows a warning, and a click then moves on to question 3.
		Assert.Contains("Stamp: wrong", Run(Pick(false)));
		Assert.Contains("[" + Text(347) + "] " + Text(333) + "\n\n" + Text(334), Run("wait 2.5"));
		Run("click");
		Assert.Equal(3, Question());

		Assert.Contains("Stamp: wrong", Run(Pick(false)));
		Assert.Contains("[" + Text(335) + "] " + Text(336), Run("wait 2.5"));
		Assert.Contains("Scene loaded: MainMenu", Run("click"));
	}

	[Fact]
	public void Questions_OnlyTheFirstPickCounts_LaterOneToggledBackOff()
	{
		ToQuestions(0);
		// The first pick is wrong, and the later right press is switched back to 0. The warning
		// still follows.
		Run(Pick(false));
		string right = Letter(true);
		Run("press PickOption" + right);
		Assert.Equal(0, ((UIStateToggleBtn)typeof(AgeVerification).GetField("m_Option" + right).GetValue(m_Scene.m_AgeVerification)).m_State);
		Assert.Contains(Text(333), Run("wait 2.5"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void Passing_FifthRightOrFirstWrongOnFifth_StartsNewGame(bool lastRight)
	{
		ToQuestions(0);
		// Four right answers bring the test to the fifth question.
		for (int i = 0; i < 4; ++i)
		{
			Run(Pick(true), "wait 2.5");
		}
		string output = Run(Pick(lastRight), "wait 2.5");
		if (!lastRight)
		{
			Assert.Contains("[" + Text(347) + "] " + Text(337) + "\n\n" + Text(338), output);
			output = Run("click");
		}
		Assert.Contains("[" + Text(339) + "] " + Text(340), output);
		Assert.Contains("Scene loaded: Level1", Run("click"));
	}

	[Fact]
	public void Cheat_CtrlAltXOnPc_StartsNewGame()
	{
		ToQuestions(0);
		Assert.Contains(Text(341), Run("keys LeftControl LeftAlt X"));
		Assert.Contains("[" + Text(346) + "] " + Text(342), Run("click"));
		Assert.Contains("Scene loaded: Level1", Run("click"));
	}

	[Fact]
	public void Cheat_TouchNeedsOneFingerTopRightAndTwoBottomLeft_ThenAllLifted()
	{
		ToQuestions(0, true);
		// Only the third set, with fingers at 100,100 and 200,200, opens the cheat. Each of the
		// first two sets moves one of those fingers elsewhere.
		Assert.DoesNotContain(Text(341), Run("touch 1500,800 1500,900 100,100"));
		Assert.DoesNotContain(Text(341), Run("touch 1500,800 100,100 100,600"));
		Assert.Contains(Text(341), Run("touch 1500,800 100,100 200,200"));
		// A tap right after the touches does nothing. After one frame without touches ("wait
		// 0.1"), a tap is accepted.
		Assert.DoesNotContain(Text(342), Run("tap"));
		Assert.Contains("[" + Text(346) + "] " + Text(342), Run("wait 0.1", "tap"));
		Assert.Contains("Scene loaded: Level1", Run("tap"));
	}

	[Fact]
	public void Stamp_HoldsTheNextQuestionAndIgnoresInputUntilItClosesAfterTwoSeconds()
	{
		ToQuestions(0);
		// The pick, 1.5 s and the two inputs take 18 frames (1.8 s), so question 1 is still up.
		// Another 0.5 s brings this to 2.3 s, the stamp has closed and question 2 is showing.
		Assert.Contains("Stamp: right", Run(Pick(true), "wait 1.5", "click", "esc"));
		Assert.Equal(1, Question());
		Assert.DoesNotContain("Stamp", Run("wait 0.5"));
		Assert.Equal(2, Question());
	}

	[Fact]
	public void EndingTheScene_SavesThePreferences()
	{
		// Writing 0 to the file first means the 33 found afterwards can only have come from End.
		GameManager.GetInstance().SetLastAgeQuestionNum(0, true);
		Build(33);
		m_Scene.End();
		Assert.Contains("LastAgeQuestionNum=33", File.ReadAllText(m_Prefs));
	}

	[Fact]
	public void HiddenObjects_LastFindWinsOnce_OnlyWithHotSauceInScene()
	{
		Build();
		// GetInstance may return an instance from an earlier Build, so Start is sent to it again
		// before the finds.
		HiddenObjects.GetInstance().SendMessage("Start");
		Run("item HotSauce InScene");
		Assert.True(HiddenObjects.GetInstance().IsHiddenObjectActive(11));
		// Objects 0 to 10 do not win. Object 11 wins only while HotSauce is InScene, and a later
		// TriggerWin returns false.
		for (int i = 0; i < 11; ++i)
		{
			Assert.Contains("Object " + i + " active: False, win: False", Run("find " + i));
		}
		Run("item HotSauce Taken");
		Assert.Contains("win: False", Run("find 11"));
		Run("item HotSauce InScene");
		Assert.Contains("win: True", Run("find 11"));
		Assert.False(HiddenObjects.GetInstance().TriggerWin());
	}

	[Fact]
	public void HiddenObjects_SecondOneIsRefusedWithAWarning()
	{
		Build();
		// The second Build's HiddenObjects is refused, so GetInstance keeps the earlier one.
		Assert.Contains("Warning: Tried to create another HiddenObjects.", Build());
		Assert.NotSame(m_Scene.m_HiddenObjects, HiddenObjects.GetInstance());
	}

	[Fact]
	public void LocalizeString_ReplacesEachStringId()
	{
		Assert.Equal("Age check passed: Well done. Have fun playing!", LocalizationManager.LocalizeString("<stringid:45,339>: <stringid:45,340>"));
	}
}
