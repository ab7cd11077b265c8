// Stand-in for the game's .NET script hook: the host's part. It loads the scripts from the game folder,
// then takes the player's actions as typed commands, one a line, and hands key presses and time to the scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GTA;
using GTA.Native;

namespace ScriptHookDotNet
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			Game.InstallFolder = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
			Function.ScriptThread = Thread.CurrentThread;
			Game.Player = new Player();
			Game.Vehicles = new List<Vehicle>();
			var scripts = new List<Script>();
			foreach (string file in Directory.GetFiles(Path.Combine(Game.InstallFolder, "scripts"), "*.net.dll"))
				foreach (Type type in Assembly.LoadFrom(file).GetTypes())
					if (type.IsSubclassOf(typeof(Script)) && !type.IsAbstract)
						scripts.Add((Script)Activator.CreateInstance(type));

			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				try
				{
					if (w.Length > 0) Run(w, scripts);
				}
				catch (Exception e)
				{
					Console.WriteLine("Not done: " + line + " (" + e.Message + ")");
				}
			}
		}

		private static void Run(string[] w, List<Script> scripts)
		{
			Ped ped = Game.Player.Character;
			switch (w[0])
			{
				case "car":
					Game.Vehicles.Add(new Vehicle(w[1], Position(w, 2)) { NeedsToBeHotwired = true });
					break;
				case "drive":
					Vehicle car = Find(w[1]);
					GetOut(ped);
					car.Driver = ped;
					ped.CurrentVehicle = car;
					break;
				case "leave":
					if (!ped.isInVehicle()) throw new InvalidOperationException("the player is on foot");
					GetOut(ped);
					break;
				case "goto":
					GetOut(ped);
					ped.Position = Position(w, 1);
					break;
				case "key":
					string[] k = w[1].ToLowerInvariant().Split('+');
					Keys key = (Keys)Enum.Parse(typeof(Keys), k.Last(), true);
					foreach (Script s in scripts) s.Press(key, k.Contains("shift"), k.Contains("ctrl"), k.Contains("alt"));
					break;
				// Script time passes only through this command, in real sleeps of at most 100 ms,
				// and Tick is raised only here; in the game, script time runs on by itself.
				case "wait":
					for (int left = int.Parse(w[1]), step; left > 0; left -= step)
					{
						Thread.Sleep(step = Math.Min(left, 100));
						foreach (Script s in scripts) s.Pass(step);
					}
					break;
				case "show":
					foreach (Vehicle v in Game.Vehicles)
					{
						Blip b = v.Blip;
						Console.WriteLine(v + " at " + v.Position + ", doors " + v.DoorLock + ", hotwire " + v.NeedsToBeHotwired
							+ ", blip " + (b == null ? "none" : b.Color + " scale " + b.Scale + " " + b.Display + " '" + b.Name + "'"));
					}
					break;
				default:
					throw new ArgumentException("unknown command");
			}
		}

		private static Vector3 Position(string[] w, int i)
		{
			Func<int, float> f = n => float.Parse(w[i + n], CultureInfo.InvariantCulture);
			return new Vector3(f(0), f(1), f(2));
		}

		private static Vehicle Find(string name)
		{
			Vehicle car = Game.Vehicles.Find(v => v.Name == name);
			if (car == null) throw new ArgumentException("no car named " + name);
			return car;
		}

		// The player, if in a car, gets out and stands where the car is.
		private static void GetOut(Ped ped)
		{
			Vehicle car = ped.CurrentVehicle;
			if (car == null) return;
			car.Driver = null;
			ped.CurrentVehicle = null;
			ped.Position = car.Position;
		}
	}
}
