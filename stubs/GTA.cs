// Stand-in for the game and its script host: the members of the host's API (namespace GTA) that the
// scripts call, over a plain world that the host program sets from a scenario line each tick.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using GTA.Math;

namespace GTA
{
    public abstract class Script
    {
        public event EventHandler Tick;

        public void Wait(int ms)
        {
            Thread.Sleep(ms);
        }

        /// <summary>Raises Tick, as the host does once a tick for each script it loaded.</summary>
        public void RaiseTick()
        {
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ScriptSettings
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Reads an INI file; a file that is missing gives settings with no keys.</summary>
        public static ScriptSettings Load(string path)
        {
            ScriptSettings settings = new ScriptSettings();
            string[] lines;
            try
            {
                lines = File.ReadAllLines(path);
            }
            catch (IOException)
            {
                return settings;
            }
            string section = "";
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                int equals = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (equals > 0 && !line.StartsWith(";"))
                    settings.values[section + "]" + line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
            }
            return settings;
        }

        public T GetValue<T>(string section, string key, T defaultValue)
        {
            string value;
            if (!values.TryGetValue(section + "]" + key, out value))
                return defaultValue;
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return defaultValue;
            }
        }
    }

    public static class Game
    {
        public static Player Player { get; } = new Player();

        public static bool IsWaypointActive { get; internal set; }
    }

    public class Player
    {
        public Ped Character { get; } = new Ped();
    }

    public class Entity
    {
        public Vector3 Position { get; set; }
    }

    public class Ped : Entity
    {
        internal Vehicle CurrentVehicle;

        public Vehicle LastVehicle { get; internal set; }

        public bool IsInVehicle()
        {
            return CurrentVehicle != null;
        }
    }

    public class Vehicle : Entity
    {
        internal Entity Damager;

        public Model Model { get; internal set; } = new Model("car");

        public bool IsDamaged { get; internal set; }

        public bool IsOccluded { get; internal set; }

        public bool IsStoppedAtTrafficLights { get; internal set; }

        public bool LeftIndicatorLightOn { get; set; }

        public bool RightIndicatorLightOn { get; set; }

        public bool HasBeenDamagedBy(Entity entity)
        {
            return Damager != null && Damager == entity;
        }

        public override string ToString()
        {
            return "vehicle " + Model + " at " + Position;
        }
    }

    public struct Model : IEquatable<Model>
    {
        private readonly string name;

        public Model(string name)
        {
            this.name = name.ToLowerInvariant();
        }

        public bool Equals(Model other)
        {
            return name == other.name;
        }

        public override bool Equals(object obj)
        {
            return obj is Model && Equals((Model)obj);
        }

        public override int GetHashCode()
        {
            return name == null ? 0 : name.GetHashCode();
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class World
    {
        internal static readonly List<Vehicle> Vehicles = new List<Vehicle>();
        internal static Vector3 Waypoint;

        public static Vector3 GetWaypointPosition()
        {
            return Game.IsWaypointActive ? Waypoint : default(Vector3);
        }

        public static Vehicle[] GetNearbyVehicles(Ped ped, float radius)
        {
            return Vehicles.Where(vehicle => GetDistance(ped.Position, vehicle.Position) <= radius).ToArray();
        }

        public static float GetDistance(Vector3 origin, Vector3 destination)
        {
            float x = destination.X - origin.X, y = destination.Y - origin.Y, z = destination.Z - origin.Z;
            return (float)System.Math.Sqrt(x * x + y * y + z * z);
        }
    }
}

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
        }
    }
}

namespace GTA.Native
{
    public enum Hash : ulong
    {
        GENERATE_DIRECTIONS_TO_COORD = 0xF90125F1F79ECDF8
    }

    public class InputArgument
    {
        internal object Value;

        public static implicit operator InputArgument(int value) => new InputArgument { Value = value };

        public static implicit operator InputArgument(float value) => new InputArgument { Value = value };

        public static implicit operator InputArgument(bool value) => new InputArgument { Value = value };
    }

    public class OutputArgument : InputArgument
    {
        public T GetResult<T>()
        {
            return (T)Convert.ChangeType(Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public static class Function
    {
        /// <summary>The route the direction native answers this tick: the direction code and the distance to the next junction.</summary>
        internal static int RouteSign;
        internal static float RouteDistance;

        public static void Call(Hash hash, params InputArgument[] arguments)
        {
            switch (hash)
            {
                case Hash.GENERATE_DIRECTIONS_TO_COORD:
                    arguments[4].Value = RouteSign;
                    arguments[5].Value = 0f;
                    arguments[6].Value = RouteDistance;
                    break;
                default:
                    throw new NotSupportedException("native " + hash);
            }
        }
    }
}
