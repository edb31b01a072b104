using GTA;
using Microsoft.VisualBasic.CompilerServices;
using System;

namespace Waze
{
    /// <summary>
    /// The route state that GPS reads and writes. As a script of its own, it turns navigation on
    /// while a waypoint is set; arriving clears the waypoint, which turns it off again.
    /// </summary>
    public class VehicleFunctions : Script
    {
        public static bool gpson;
        public static bool intro;
        public static Model[] policeCar = new Model[]
        {
            new Model("police"), new Model("police2"), new Model("police3"), new Model("police4"),
            new Model("policeb"), new Model("policet"), new Model("sheriff"), new Model("sheriff2"),
            new Model("fbi"), new Model("fbi2"), new Model("pranger"), new Model("riot")
        };
        public static string lastsign = Conversions.ToString(-1);
        public static string lastlastsign = Conversions.ToString(-1);
        public static string recalculated = Conversions.ToString(-1);
        public static string recalculatedalready = Conversions.ToString(-1);
        public static float unk;
        public static float disToNxJunc;
        public static float disToDest;
        public static int idisToNxJunc;
        public static string lastvoice;

        public VehicleFunctions()
        {
            this.Tick += this.OnTick;
        }

        private void OnTick(object sender, EventArgs e)
        {
            gpson = Game.IsWaypointActive;
        }
    }
}
