using GTA.Math;
using GTA.Native;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace Waze
{
    public partial class GPS
    {
        /// <summary>
        /// Asks the game's direction native for the way to the given point: the direction code as
        /// a string, an unnamed float, and the distance to the next junction.
        /// </summary>
        public Tuple<string, float, float> GenerateDirectionsToCoord(Vector3 destination)
        {
            OutputArgument direction = new OutputArgument();
            OutputArgument unknown = new OutputArgument();
            OutputArgument distanceToNextJunction = new OutputArgument();
            Function.Call(Hash.GENERATE_DIRECTIONS_TO_COORD, destination.X, destination.Y, destination.Z, true, direction, unknown, distanceToNextJunction);
            return new Tuple<string, float, float>(Conversions.ToString(direction.GetResult<int>()), unknown.GetResult<float>(), distanceToNextJunction.GetResult<float>());
        }
    }
}
