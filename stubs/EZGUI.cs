// A plain stand-in for the EZ GUI controls that the age check uses: only the members it calls.
public class SpriteText : UnityEngine.MonoBehaviour
{
	public string text = string.Empty;

	public string Text
	{
		get { return text; }
		set { text = value; }
	}
}

public class UIStateToggleBtn : SpriteText
{
	// 0 is off, 1 is on.
	public int m_State = 0;

	public void SetToggleState(int state)
	{
		m_State = state;
	}
}

public class UIBistateInteractivePanel : UnityEngine.MonoBehaviour
{
	public bool IsShowing { get; private set; }

	public void Reveal()
	{
		IsShowing = true;
	}

	public void Dismiss()
	{
		IsShowing = false;
	}
}
