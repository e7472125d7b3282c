// Replacement for the NGUI library (global namespace): widgets, buttons, grids, scroll views, tweens and
// localization, with only the members the game's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public class AnchorPoint
	{
		public float relative, absolute;
		public void Set(float relative, float absolute) { this.relative = relative; this.absolute = absolute; }
		public override string ToString() { return relative + "," + absolute; }
	}

	public int depth;
	public Color color = Color.white;
	public int width = 100;
	public int heightField = 100;
	public AnchorPoint leftAnchor = new AnchorPoint(), rightAnchor = new AnchorPoint(), bottomAnchor = new AnchorPoint();

	public virtual int height { get { return heightField; } set { heightField = value; } }

	public override string Describe()
	{
		return GetType().Name + (enabled ? "" : " (disabled)") + " left=" + leftAnchor + " right=" + rightAnchor + " bottom=" + bottomAnchor;
	}
}

public class UILabel : UIWidget
{
	public string textField = "";
	public int fontSize = 16;

	/// <summary>
	/// Setting text also changes the height below: in this stub a label's height is always its line
	/// count times fontSize, and a height assigned to a label is stored but never read back,
	/// whereas NGUI sizes a label from its font and overflow mode.
	/// </summary>
	public string text { get { return textField; } set { textField = value; } }

	/// <summary>The line count times the font size.</summary>
	public override int height { get { return (text ?? "").Split('\n').Length * fontSize; } }

	public override string Describe() { return "UILabel \"" + text + "\" fontSize=" + fontSize + " color=" + color + (enabled ? "" : " (disabled)"); }
}

public class UISprite : UIWidget
{
	public string spriteName = "";
	public override string Describe() { return "UISprite " + spriteName + (enabled ? "" : " (disabled)") + " left=" + leftAnchor + " right=" + rightAnchor + " bottom=" + bottomAnchor; }
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public override string Describe() { return "UITexture " + (mainTexture ? mainTexture.name + " " + mainTexture.width + "x" + mainTexture.height : "none"); }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	public override string Describe() { return "UIPanel alpha=" + alpha; }
}

public class UIButtonColor : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }
	public State state = State.Normal;
	public Color defaultColor = Color.white;

	protected virtual void OnPress(bool isPressed) { state = isPressed ? State.Pressed : State.Normal; }

	public override string Describe() { return GetType().Name + " " + state + " defaultColor=" + defaultColor; }
}

public class UIButton : UIButtonColor { }

public class UIScrollBar : MonoBehaviour
{
	public float valueField;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Setting the value calls the onChange handlers.</summary>
	public float value
	{
		get { return valueField; }
		set
		{
			// NGUI's scroll bar clamps the value to 0..1 and runs onChange only when the value
			// actually changes; this stub stores any value as given and runs every handler on each
			// set, even an unchanged one.
			valueField = value;
			foreach (EventDelegate del in onChange.ToList())
				del.Execute();
		}
	}

	public override string Describe() { return "UIScrollBar value=" + value; }
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public bool repositionNow;

	/// <summary>Lays the children out in a row.</summary>
	public void Reposition()
	{
		// Children always go in one row, spaced by cellWidth along x with y reset to 0; NGUI's
		// grid also follows its arrangement, maxPerLine, cellHeight and sorting, which this stub
		// lacks.
		repositionNow = false;
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
			list[i].localPosition = new Vector3(i * cellWidth, 0, list[i].localPosition.z);
	}

	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
		{
			if (t.gameObject.activeSelf)
				list.Add(t);
		}
		return list;
	}

	public bool RemoveChild(Transform t)
	{
		if (t.parent != transform)
			return false;
		t.parent = null;
		return true;
	}

	void Update()
	{
		if (repositionNow)
			Reposition();
	}

	public override string Describe() { return "UIGrid " + GetChildList().Count + " children"; }
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>The UICenterOnChild below the scroll view.</summary>
	public UICenterOnChild centerOnChild { get { return GetComponentsInChildren<UICenterOnChild>().FirstOrDefault(); } }
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);
	public OnCenterCallback onCenter;
	public GameObject centeredObject;

	/// <summary>Moves the grid so that the child is at its origin, remembers it and calls onCenter.</summary>
	public void CenterOn(Transform target)
	{
		if (target == null)
			return;
		Vector3 offset = target.localPosition;
		transform.localPosition = new Vector3(-offset.x, -offset.y, transform.localPosition.z);
		centeredObject = target.gameObject;
		if (onCenter != null)
			onCenter(centeredObject);
	}

	public override string Describe() { return "UICenterOnChild " + (centeredObject ? centeredObject.name : "none"); }
}

public class EventDelegate
{
	public delegate void Callback();
	readonly Callback callback;

	public EventDelegate(Callback callback) { this.callback = callback; }
	public void Execute() { callback(); }
	public override bool Equals(object o) { return o is EventDelegate other && Equals(callback, other.callback); }
	public override int GetHashCode() { return callback.GetHashCode(); }
}

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }
	public Style style = Style.Once;
	public float duration = 1f;
	public float tweenFactor;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>
	/// Only the factor is reset; NGUI also samples the tween at its start so the target jumps back
	/// at once, while here nothing moves until the next Update.
	/// </summary>
	public void ResetToBeginning() { tweenFactor = 0f; }

	public void PlayForward() { enabled = true; }

	public void AddOnFinished(EventDelegate.Callback callback) { AddOnFinished(new EventDelegate(callback)); }
	public void AddOnFinished(EventDelegate del) { onFinished.Add(del); }
	public void RemoveOnFinished(EventDelegate del) { onFinished.Remove(del); }

	protected abstract void OnUpdate(float factor);

	/// <summary>At the end the handlers are called; they may remove themselves and add others.</summary>
	void Update()
	{
		tweenFactor = duration > 0 ? tweenFactor + Time.deltaTime / duration : 1f;
		if (tweenFactor < 1f)
		{
			OnUpdate(tweenFactor);
			return;
		}
		// style is never read here: a Loop or PingPong tween stops at 1, disables itself and calls
		// onFinished just like Once, whereas NGUI wraps or reverses it and never finishes it.
		tweenFactor = 1f;
		OnUpdate(1f);
		enabled = false;
		foreach (EventDelegate del in onFinished.ToList())
			del.Execute();
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from, to;
	protected override void OnUpdate(float factor) { transform.localPosition = Vector3.Lerp(from, to, factor); }
}

public static class NGUITools
{
	/// <summary>No sound is played.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f) { return null; }
}

public static class NGUIMath
{
	static IEnumerable<Vector3> Corners(Transform root)
	{
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
		{
			foreach (float x in new[] { -0.5f, 0.5f })
				foreach (float y in new[] { -0.5f, 0.5f })
					yield return w.transform.TransformPoint(new Vector3(x * w.width, y * w.height, 0));
		}
	}

	/// <summary>The world box of the widgets under the transform, from their positions and sizes.</summary>
	public static Bounds CalculateAbsoluteWidgetBounds(Transform t) { return Bounds.FromPoints(Corners(t)); }

	/// <summary>The same box in the transform's own space.</summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform t) { return Bounds.FromPoints(Corners(t).Select(t.InverseTransformPoint)); }
}

/// <summary>Reads Resources/Localization: a "KEY,English,Spanish" table.</summary>
public static class Localization
{
	static Dictionary<string, string[]> table;
	static string[] languages;
	public static string language = "English";

	public static string Get(string key)
	{
		if (table == null)
		{
			string[] lines = Resources.Load<TextAsset>("Localization").text.Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.Length > 0).ToArray();
			languages = lines[0].Split(',');
			table = lines.Skip(1).Select(l => l.Split(',')).ToDictionary(c => c[0]);
		}
		string[] row;
		int column = Array.IndexOf(languages, language);
		return table.TryGetValue(key, out row) && column > 0 && column < row.Length ? row[column] : key;
	}
}
