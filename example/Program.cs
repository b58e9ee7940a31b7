/*
 * Runs the game's scripts from console commands, one frame at a time. Scene fills every public
 * field of AgeVerification by reflection, then sends Awake and Start to the three behaviours in a
 * fixed order. Each Step loads one command's input into the static Input, sends Update for the
 * chosen number of frames and prints the visible panels. Main reads lines until input ends or a
 * level is loaded, then ends the scene. The static Input, Application and singleton state stay
 * shared between Scene objects, so a second Scene sees what the first left behind.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Does the engine's part for the two scripts: builds the scene, feeds each frame's input and
/// calls the behaviours' methods by name, then prints what a player would see.
/// </summary>
public class Scene
{
	public AgeVerification		m_AgeVerification	= new AgeVerification();
	public HiddenObjects		m_HiddenObjects		= new HiddenObjects();
	private MonoBehaviour[]		m_Behaviours;

	public Scene(bool touch)
	{
		Input.touchSupported = touch;
		Application.loadedLevelName = null;
		// Each field type must derive from UnityEngine.Object and have a parameterless
		// constructor, or the cast or CreateInstance throws. The field name becomes the object's
		// name, which is why a sound prints as "(sound m_SFXPaper)".
		foreach (FieldInfo field in typeof(AgeVerification).GetFields())
		{
			UnityEngine.Object value = (UnityEngine.Object)Activator.CreateInstance(field.FieldType);
			value.name = field.Name;
			field.SetValue(m_AgeVerification, value);
		}
		// New GameObjects start active, so these three are switched off before Awake runs; the
		// other objects stay active.
		m_AgeVerification.m_AgeQueryPanel.SetActive(false);
		m_AgeVerification.m_TextDisplay.SetActive(false);
		m_AgeVerification.m_QuestionPanel.SetActive(false);

		// Send goes through this array in order, so InventoryManager's Awake runs before the other
		// two.
		m_Behaviours = new MonoBehaviour[] { new InventoryManager(), m_HiddenObjects, m_AgeVerification };
		// Every Awake finishes before any Start begins.
		Send("Awake");
		Send("Start");
		Show();
	}

	/// <summary>
	/// A behaviour without a method of that name is skipped without error.
	/// </summary>
	private void Send(string methodName)
	{
		foreach (MonoBehaviour behaviour in m_Behaviours)
		{
			behaviour.SendMessage(methodName);
		}
	}

	/// <summary>
	/// Runs one command: a frame of input followed by Update, or for wait, frames until that time has passed.
	/// </summary>
	public void Step(string command)
	{
		string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		List<Touch> touches = new List<Touch>();
		int frames = 1;
		switch (words[0])
		{
			case "click":
				// Each input list holds for the first frame only, because the loop below clears it
				// after every Update.
				Input.mouseButtonsReleased.Add(0);
				break;
			case "esc":
				Input.keysReleased.Add(KeyCode.Escape);
				break;
			case "keys":
				for (int i = 1; i < words.Length; ++i)
				{
					Input.keysHeld.Add(Enum.Parse<KeyCode>(words[i]));
				}
				break;
			case "touch":
				for (int i = 1; i < words.Length; ++i)
				{
					string[] xy = words[i].Split(',');
					touches.Add(new Touch { position = new Vector2(float.Parse(xy[0]), float.Parse(xy[1])), phase = TouchPhase.Began });
				}
				break;
			case "tap":
				touches.Add(new Touch { phase = TouchPhase.Ended });
				break;
			case "press":
				// "PickOptionA" maps to field m_OptionA and "AgeGroup3" to m_AgeGroup3. The field
				// must be a UIStateToggleBtn. It is switched on before the handler of that name
				// runs, outside the frame loop, and one Update frame still follows.
				FieldInfo button = typeof(AgeVerification).GetField("m_" + words[1].Replace("PickOption", "Option"));
				((UIStateToggleBtn)button.GetValue(m_AgeVerification)).SetToggleState(1);
				m_AgeVerification.SendMessage(words[1]);
				break;
			case "wait":
				// With deltaTime 0.1, "wait 2.5" gives 25 frames and "wait 0.1" gives one. "wait
				// 0" gives none, so Update is not called.
				frames = (int)Math.Round(double.Parse(words[1]) / Time.deltaTime);
				break;
			case "find":
				int index = int.Parse(words[1]);
				HiddenObjects.GetInstance().RemoveObject(index);
				Console.WriteLine("Object " + index + " active: " + HiddenObjects.GetInstance().IsHiddenObjectActive(index) + ", win: " + HiddenObjects.GetInstance().TriggerWin());
				break;
			case "item":
				InventoryManager.GetInstance().m_ItemStates[(int)Enum.Parse<eInventoryItem>(words[1])] = Enum.Parse<eInventoryItemState>(words[2]);
				break;
		}
		Input.touches = touches.ToArray();
		// Stops early once a level is loaded, so no further Update runs after the scene has
		// changed.
		for (int frame = 0; frame < frames && Application.loadedLevelName == null; ++frame)
		{
			Send("Update");
			Input.touches = new Touch[0];
			Input.keysHeld.Clear();
			Input.keysReleased.Clear();
			Input.mouseButtonsReleased.Clear();
		}
		Show();
	}

	public void Show()
	{
		AgeVerification age = m_AgeVerification;
		// After a load, only the scene name is printed.
		if (Application.loadedLevelName != null)
		{
			Console.WriteLine("Scene loaded: " + Application.loadedLevelName);
			return;
		}
		// Each panel is checked on its own, so several can print in one call.
		if (age.m_SGWarning.activeSelf)
		{
			Console.WriteLine("SG warning (click, esc or tap to go on)");
		}
		if (age.m_AgeQueryPanel.activeSelf)
		{
			Console.WriteLine("How old are you? AgeGroup1 .. AgeGroup6");
		}
		if (age.m_StampsPanel.IsShowing)
		{
			Console.WriteLine(age.m_StampRight.activeSelf ? "Stamp: right" : "Stamp: wrong");
		}
		if (age.m_TextDisplay.activeSelf)
		{
			Console.WriteLine("[" + LocalizationManager.LocalizeString(age.m_TextDisplayTitle.text) + "] " + LocalizationManager.LocalizeString(age.m_TextDisplayText.text));
		}
		if (age.m_QuestionPanel.activeSelf)
		{
			Console.WriteLine("Q: " + LocalizationManager.LocalizeString(age.m_Question.text));
			foreach (UIStateToggleBtn option in new UIStateToggleBtn[] { age.m_OptionA, age.m_OptionB, age.m_OptionC, age.m_OptionD })
			{
				Console.WriteLine((option.m_State == 1 ? " [x] " : " [ ] ") + LocalizationManager.LocalizeString(option.text));
			}
		}
	}

	/// <summary>
	/// Ends the age-check scene as the engine does.
	/// </summary>
	public void End()
	{
		m_AgeVerification.SendMessage("OnDestroy");
	}
}

public static class Program
{
	public static void Main(string[] args)
	{
		// "--touch" may appear at any position in the arguments.
		Scene scene = new Scene(Array.IndexOf(args, "--touch") >= 0);
		string line;
		while (Application.loadedLevelName == null && (line = Console.ReadLine()) != null)
		{
			// Blank lines are skipped, which also keeps words[0] in Step from failing on an empty
			// split.
			if (line.Trim() != string.Empty)
			{
				Console.WriteLine("> " + line);
				scene.Step(line);
			}
		}
		// Runs both at end of input and after a level load.
		scene.End();
	}
}
