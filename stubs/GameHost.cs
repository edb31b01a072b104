// Stand-in for the game and its script host: loads every scripts/*.dll beside it, creates each
// GTA.Script in it, then plays a scenario one line a tick: sets the world from the line, raises
// Tick on each script and prints the tick and each vehicle with both indicator lights on.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using GTA;
using GTA.Math;
using GTA.Native;

namespace GameHost
{
    public static class Program
    {
        private static readonly Vehicle PlayerVehicle = new Vehicle();

        public static int Main(string[] args)
        {
            List<Script> scripts = new List<Script>();
            foreach (string dll in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scripts"), "*.dll"))
            {
                foreach (Type type in Assembly.LoadFrom(dll).GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
                {
                    try
                    {
                        scripts.Add((Script)Activator.CreateInstance(type));
                    }
                    catch (TargetInvocationException e)
                    {
                        Console.WriteLine(type.FullName + " failed to start: " + e.InnerException);
                    }
                }
            }
            int tick = 0;
            foreach (string line in File.ReadAllLines(args[0]).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            {
                Apply(line);
                Console.WriteLine("tick " + ++tick);
                foreach (Script script in scripts.ToArray())
                {
                    try
                    {
                        script.RaiseTick();
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(script.GetType().FullName + " stopped: " + e);
                        scripts.Remove(script);
                    }
                }
                foreach (Vehicle vehicle in World.Vehicles.Where(v => v.LeftIndicatorLightOn && v.RightIndicatorLightOn))
                    Console.WriteLine("  hazard lights on: " + vehicle);
            }
            return 0;
        }

        /// <summary>Sets the world from one scenario line of space-separated key=value fields.</summary>
        public static void Apply(string line)
        {
            Ped character = Game.Player.Character;
            character.CurrentVehicle = null;
            character.Position = default(Vector3);
            Game.IsWaypointActive = false;
            Function.RouteSign = 0;
            Function.RouteDistance = 0;
            World.Vehicles.Clear();
            List<string> others = new List<string>();
            foreach (string field in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string key = field.Substring(0, field.IndexOf('='));
                string value = field.Substring(key.Length + 1);
                if (key == "car" && value == "1")
                    character.CurrentVehicle = character.LastVehicle = PlayerVehicle;
                else if (key == "waypoint")
                {
                    Game.IsWaypointActive = true;
                    World.Waypoint = ParseVector(value);
                }
                else if (key == "at")
                    character.Position = ParseVector(value);
                else if (key == "route")
                {
                    Function.RouteSign = int.Parse(value.Split(',')[0], CultureInfo.InvariantCulture);
                    Function.RouteDistance = float.Parse(value.Split(',')[1], CultureInfo.InvariantCulture);
                }
                else if (key == "vehicle")
                    others.Add(value);
            }
            if (character.CurrentVehicle != null)
            {
                PlayerVehicle.Position = character.Position;
                World.Vehicles.Add(PlayerVehicle);
            }
            foreach (string value in others)
            {
                string[] parts = value.Split(':');
                Vector3 at = character.Position;
                Vehicle vehicle = new Vehicle { Position = new Vector3(at.X + float.Parse(parts[0], CultureInfo.InvariantCulture), at.Y, at.Z) };
                foreach (string flag in parts.Length > 1 ? parts[1].Split('+') : new string[0])
                {
                    if (flag == "damaged")
                        vehicle.IsDamaged = true;
                    else if (flag == "byplayer")
                        vehicle.Damager = PlayerVehicle;
                    else if (flag == "occluded")
                        vehicle.IsOccluded = true;
                    else if (flag == "lights")
                        vehicle.IsStoppedAtTrafficLights = true;
                    else
                        vehicle.Model = new Model(flag);
                }
                World.Vehicles.Add(vehicle);
            }
        }

        private static Vector3 ParseVector(string value)
        {
            float[] xyz = value.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }
    }
}
