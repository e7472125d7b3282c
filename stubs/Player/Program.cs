// The stand-in player: does the engine's part for the game's scenes. It loads a scene, then reads commands,
// one a line, from standard input: load, frames, mouse, down, up, key, send, call, show and # comments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Player
{
	public static void Main(string[] args)
	{
		string scene = "Menu";
		for (int i = 0; i < args.Length; i++)
		{
			// Unity fixes persistentDataPath for each platform and offers no setter; here --data
			// chooses that folder.
			if (args[i] == "--data")
				Application.persistentDataPath = args[++i];
			else if (args[i] == "--camera")
			{
				Texture2D picture = new Texture2D(2, 2) { name = Path.GetFileName(args[i + 1]) };
				picture.LoadImage(File.ReadAllBytes(args[++i]));
				// The stub WebCamTexture is given this still picture in place of a live device
				// feed.
				WebCamTexture.source = picture;
			}
			else
				scene = args[i];
		}
		Scenes.Register();
		Engine.LoadScene(scene);
		string line;
		// Each command runs to its end before the next line is read, and this loop steps no frames
		// itself, while a Unity player keeps updating as it waits for input.
		while ((line = Console.ReadLine()) != null)
		{
			try
			{
				Execute(line, Console.Out);
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				Console.WriteLine("error: " + line.Trim() + ": " + inner.GetType().Name + ": " + inner.Message);
			}
		}
	}

	/// <summary>Splits a line into words; double quotes keep spaces in a word.</summary>
	static List<string> Words(string line)
	{
		var words = new List<string>();
		var word = new StringBuilder();
		bool quoted = false, any = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; any = true; }
			else if (char.IsWhiteSpace(c) && !quoted)
			{
				if (any) words.Add(word.ToString());
				word.Clear();
				any = false;
			}
			else { word.Append(c); any = true; }
		}
		if (any) words.Add(word.ToString());
		return words;
	}

	/// <summary>Runs one command. An unknown scene, object, component or method is said in one line.</summary>
	public static void Execute(string line, TextWriter output)
	{
		List<string> w = Words(line);
		if (w.Count == 0 || w[0].StartsWith("#"))
			return;
		switch (w[0])
		{
			case "load": Engine.LoadScene(w[1]); break;
			case "frames": Engine.Frames(int.Parse(w[1])); break;
			case "mouse": Input.mousePosition = new Vector3(Number(w[1]), Number(w[2]), 0); break;
			case "down": Input.SetMouseButton(0, true); break;
			case "up": Input.SetMouseButton(0, false); break;
			case "key": Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1]), w[2] == "down"); break;
			case "send": Send(w, output); break;
			case "call": Call(w, output); break;
			case "show": Show(w.Count > 1 ? Find(w[1]) : null, w.Count > 1, output); break;
			default: output.WriteLine("unknown command: " + w[0]); break;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static IEnumerable<GameObject> Named(IEnumerable<GameObject> candidates, string part)
	{
		string[] nameAndIndex = part.Split('#');
		var found = candidates.Where(o => o.name == nameAndIndex[0]);
		return nameAndIndex.Length > 1 ? found.Skip(int.Parse(nameAndIndex[1])).Take(1) : found;
	}

	/// <summary>Find's path; a part "name#k" is the k-th of that name among its siblings or the roots.</summary>
	public static GameObject Find(string path)
	{
		GameObject found = path.Contains('#') ? null : GameObject.Find(path);
		if (found)
			return found;
		string[] parts = path.TrimStart('/').Split('/');
		GameObject go = Named(Engine.Roots, parts[0]).FirstOrDefault();
		if (go == null && !path.StartsWith("/"))
			go = Named(Engine.Roots.SelectMany(All), parts[0]).FirstOrDefault();
		for (int i = 1; i < parts.Length && go != null; i++)
			go = Named(go.transform.Cast<Transform>().Select(t => t.gameObject), parts[i]).FirstOrDefault();
		return go;
	}

	static IEnumerable<GameObject> All(GameObject go)
	{
		return new[] { go }.Concat(go.transform.Cast<Transform>().SelectMany(t => All(t.gameObject)));
	}

	static object Argument(string word, Type type)
	{
		if (type == typeof(GameObject) || type == typeof(Transform))
		{
			GameObject go = Find(word);
			if (go == null)
				throw new ArgumentException("no object " + word);
			return type == typeof(Transform) ? (object)go.transform : go;
		}
		if (type == typeof(Vector3))
		{
			float[] v = word.Split(',').Select(Number).ToArray();
			return new Vector3(v[0], v[1], v[2]);
		}
		if (type == typeof(object))
		{
			bool b;
			float f;
			if (bool.TryParse(word, out b)) return b;
			if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
			return word;
		}
		return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
	}

	static void Send(List<string> w, TextWriter output)
	{
		GameObject go = Find(w[1]);
		if (go == null)
			output.WriteLine("no object " + w[1]);
		else if (!Engine.Send(go, w[2], w.Count > 3 ? Argument(w[3], typeof(object)) : null))
			output.WriteLine("no method " + w[2] + " on " + w[1]);
	}

	static void Call(List<string> w, TextWriter output)
	{
		GameObject go = Find(w[1]);
		Component c = go != null ? go.GetComponent(w[2]) : null;
		MethodInfo m = c == null ? null : c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(x => x.Name == w[3] && x.GetParameters().Length >= w.Count - 4 && x.GetParameters().Skip(w.Count - 4).All(p => p.IsOptional));
		if (go == null) output.WriteLine("no object " + w[1]);
		else if (c == null) output.WriteLine("no component " + w[2] + " on " + w[1]);
		else if (m == null) output.WriteLine("no method " + w[3] + " on " + w[2]);
		else
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Select((p, i) => i + 4 < w.Count ? Argument(w[i + 4], p.ParameterType) : p.DefaultValue).ToArray();
			object result = m.Invoke(c, args);
			if (result is IEnumerator routine && c is MonoBehaviour mb)
				mb.StartCoroutine(routine);
			else if (m.ReturnType != typeof(void))
				output.WriteLine(result == null ? "null" : result.ToString());
		}
	}

	/// <summary>The screen: each object, indented, with its active flag, position, z angle, scale and components.</summary>
	public static void Show(GameObject root, bool one, TextWriter output)
	{
		if (one && root == null)
		{
			output.WriteLine("no object");
			return;
		}
		foreach (GameObject go in one ? new[] { root } : Engine.Roots)
			Show(go, 0, output);
	}

	static void Show(GameObject go, int depth, TextWriter output)
	{
		Transform t = go.transform;
		string parts = string.Join(" | ", go.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.Describe()));
		output.WriteLine(new string(' ', depth * 2) + go.name + (go.activeSelf ? "" : " [inactive]") + " pos=" + t.position
			+ (t.localEulerAngles.x != 0 || t.localEulerAngles.y != 0 ? " rot=" + t.localEulerAngles : " z=" + t.localEulerAngles.z.ToString("0.#", CultureInfo.InvariantCulture)) + " scale=" + t.localScale + (parts.Length > 0 ? " | " + parts : ""));
		foreach (Transform child in t)
			Show(child.gameObject, depth + 1, output);
	}
}
