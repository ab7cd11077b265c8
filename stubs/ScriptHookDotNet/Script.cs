// Stand-in for the game's .NET script hook: the script base class and its settings file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace GTA
{
	public delegate void KeyPressDelegate();

	public abstract class Script
	{
		private readonly List<Tuple<Keys, bool, bool, bool, KeyPressDelegate>> keys = new List<Tuple<Keys, bool, bool, bool, KeyPressDelegate>>();
		private int elapsed;

		protected Script()
		{
			Settings = new Settings(Path.Combine(Game.InstallFolder, "scripts", GetType().Name + ".ini"));
		}

		public event EventHandler Tick;
		public int Interval { get; set; }
		public Player Player { get { return Game.Player; } }
		public Settings Settings { get; private set; }

		public void BindKey(Keys key, KeyPressDelegate method)
		{
			BindKey(key, false, false, false, method);
		}

		public void BindKey(Keys key, bool shift, bool ctrl, bool alt, KeyPressDelegate method)
		{
			keys.Add(Tuple.Create(key, shift, ctrl, alt, method));
		}

		/// <summary>
		/// Wait only sleeps the calling thread in this stub; in the game, a script's wait lets the
		/// game run on meanwhile.
		/// </summary>
		public void Wait(int ms)
		{
			Thread.Sleep(ms);
		}

		// The host's side: a key press calls the handlers bound to exactly that key and modifiers.
		internal void Press(Keys key, bool shift, bool ctrl, bool alt)
		{
			foreach (var k in keys.ToArray())
				if (k.Item1 == key && k.Item2 == shift && k.Item3 == ctrl && k.Item4 == alt) k.Item5();
		}

		// The host's side: time passes, and Tick is raised once per Interval elapsed.
		internal void Pass(int ms)
		{
			for (elapsed += ms; Interval > 0 && elapsed >= Interval; elapsed -= Interval)
				if (Tick != null) Tick(this, EventArgs.Empty);
		}
	}

	public class Settings
	{
		private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		internal Settings(string file)
		{
			if (!File.Exists(file)) return;
			string section = "";
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				int eq = line.IndexOf('=');
				if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
				else if (eq > 0) values[section + "|" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
			}
		}

		private string Get(string name, string section)
		{
			string value;
			return values.TryGetValue(section + "|" + name, out value) ? value : null;
		}

		public bool GetValueBool(string name, string section, bool defaultValue)
		{
			bool value;
			return bool.TryParse(Get(name, section), out value) ? value : defaultValue;
		}

		public float GetValueFloat(string name, string section, float defaultValue)
		{
			float value;
			return float.TryParse(Get(name, section), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public int GetValueInteger(string name, string section, int defaultValue)
		{
			int value;
			return int.TryParse(Get(name, section), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
		}

		public Keys GetValueKey(string name, string section, Keys defaultValue)
		{
			Keys value;
			return Enum.TryParse(Get(name, section), true, out value) ? value : defaultValue;
		}
	}
}
