// Replacement for the SimpleJSON library: JSON nodes with string and int indexers, number accessors, and
// JSON text in and out (parsing is handed to System.Text.Json).
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable
	{
		public virtual JSONNode this[string key] { get { return null; } set { } }
		public virtual JSONNode this[int index] { get { return null; } set { } }
		public virtual string Value { get { return ""; } set { } }
		public virtual void Add(JSONNode item) { }
		public virtual IEnumerator GetEnumerator() { yield break; }
		public JSONArray AsArray { get { return this as JSONArray; } }

		/// <summary>Sets a value that is written as a JSON number.</summary>
		internal virtual void SetNumber(string number) { Value = number; }

		public int AsInt
		{
			get { int v; return int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : (int)AsFloat; }
			set { SetNumber(value.ToString(CultureInfo.InvariantCulture)); }
		}

		public float AsFloat
		{
			get { float v; return float.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0f; }
			set { SetNumber(value.ToString("R", CultureInfo.InvariantCulture)); }
		}

		public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }
		public static implicit operator JSONNode(string s) { return new JSONData(s, false); }

		internal static string Quote(string s) { return JsonSerializer.Serialize(s ?? ""); }
	}

	public class JSONData : JSONNode
	{
		string value;
		bool number;
		internal JSONData(string value, bool number) { this.value = value; this.number = number; }
		public override string Value { get { return value; } set { this.value = value; number = false; } }
		internal override void SetNumber(string n) { value = n; number = true; }
		public override string ToString() { return number ? value : Quote(value); }
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> items = new List<JSONNode>();
		public override JSONNode this[int index] { get { return items[index]; } set { items[index] = value; } }
		public override void Add(JSONNode item) { items.Add(item); }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override string ToString() { return "[ " + string.Join(", ", items) + " ]"; }
	}

	public class JSONClass : JSONNode
	{
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>>();

		/// <summary>A missing key gives a node that adds the key when it is set.</summary>
		public override JSONNode this[string key]
		{
			get
			{
				foreach (var pair in items)
				{
					if (pair.Key == key)
						return pair.Value;
				}
				// Comparing the returned node with null gives false here, because no == overload
				// is defined, and converting it to a string gives an empty string. In SimpleJSON
				// the lazy node compares equal to null.
				return new JSONLazyCreator(this, key);
			}
			set
			{
				int i = items.FindIndex(p => p.Key == key);
				if (i >= 0)
					items[i] = new KeyValuePair<string, JSONNode>(key, value);
				else
					items.Add(new KeyValuePair<string, JSONNode>(key, value));
			}
		}

		public override IEnumerator GetEnumerator() { return items.Select(p => p.Value).GetEnumerator(); }
		public override string ToString() { return "{" + string.Join(", ", items.Select(p => Quote(p.Key) + ":" + p.Value.ToString())) + "}"; }
	}

	class JSONLazyCreator : JSONNode
	{
		readonly JSONClass parent;
		readonly string key;
		public JSONLazyCreator(JSONClass parent, string key) { this.parent = parent; this.key = key; }
		public override string Value { get { return ""; } set { parent[key] = new JSONData(value, false); } }
		internal override void SetNumber(string n) { parent[key] = new JSONData(n, true); }
		public override string ToString() { return "\"\""; }
	}

	public static class JSON
	{
		public static JSONNode Parse(string text)
		{
			using (JsonDocument doc = JsonDocument.Parse(text))
				return Convert(doc.RootElement);
		}

		static JSONNode Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					JSONClass o = new JSONClass();
					foreach (JsonProperty p in e.EnumerateObject())
						o[p.Name] = Convert(p.Value);
					return o;
				case JsonValueKind.Array:
					JSONArray a = new JSONArray();
					foreach (JsonElement item in e.EnumerateArray())
						a.Add(Convert(item));
					return a;
				case JsonValueKind.String:
					return new JSONData(e.GetString(), false);
				default:
					return new JSONData(e.GetRawText(), true);
			}
		}
	}
}
