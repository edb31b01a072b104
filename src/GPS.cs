/*
 * Speaks turn-by-turn guidance and traffic alerts for the player's vehicle from a game script. The
 * constructor hooks OnTick and loads the settings. While gpson is set and the player is in a
 * vehicle, each tick gets the next instruction tuple for the waypoint and may scan nearby traffic
 * for alerts. It then publishes the instruction values into VehicleFunctions and plays either an
 * intro or the instruction clip. Repeated clips are held back by string flags holding "-1" or "1"
 * and by lastlastsign, the last sign code acted on; PlaySound picks clips from the voice folder
 * and clears lastsign after each one.
 */
using GTA;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Waze
{
    public partial class GPS : Script
    {
        /// <summary>
        /// Per-voice ini loaded by LoadSettings; its AUDIO section gives, under each clip's name,
        /// how many milliseconds to wait after that clip is played.
        /// </summary>
        public static ScriptSettings voiceConfig;
        /// <summary>
        /// Vehicles found by the latest live-report scan; the array is replaced on every scan.
        /// </summary>
        public static Vehicle[] Traffic;
        /// <summary>
        /// Names the Audio subfolder that holds both the .wav clips and the ini read into
        /// voiceConfig.
        /// </summary>
        public static string voice = "default";
        /// <summary>
        /// Copied onto each clip's stream as its Volume in PlaySound.
        /// </summary>
        public static int volume = 50;
        /// <summary>
        /// Live traffic reports run only when this is exactly 1; any other value turns them off.
        /// </summary>
        public static int liveReport = 1;
        /// <summary>
        /// A value of 0 picks the bare-number distance clips such as "200"; any other value picks
        /// the "200meters" style clips.
        /// </summary>
        public static int meters = 1;
        public static Random random = new Random();
        /// <summary>
        /// These four live-report flags hold "-1" while their alert may play and "1" once it has
        /// played. They go back to "-1" on a tick that falls on second 59 of the system clock.
        /// </summary>
        public static string accident = Conversions.ToString(-1);
        public static string occluded = Conversions.ToString(-1);
        public static string trafficJam = Conversions.ToString(-1);
        public static string police = Conversions.ToString(-1);
        public static int secondTick = 0;

        public GPS()
        {
            this.Tick += this.OnTick;
            // Fills the static settings and voiceConfig that OnTick and PlaySound read from.
            this.LoadSettings();
        }

        /// <summary>
        /// Missing keys in Waze.ini fall back to the defaults given here. The voice ini is then
        /// loaded from the folder named by voice, so changing Voice changes both where clips are
        /// found and the wait table. Calling this again overwrites all the statics.
        /// </summary>
        public void LoadSettings()
        {
            ScriptSettings settings = ScriptSettings.Load("scripts\\Waze\\Waze.ini");
            voice = settings.GetValue<string>("SETTINGS", "Voice", "default");
            volume = settings.GetValue<int>("SETTINGS", "Volume", 50);
            liveReport = settings.GetValue<int>("SETTINGS", "LiveReport", 1);
            meters = settings.GetValue<int>("SETTINGS", "Meter", 1);
            voiceConfig = ScriptSettings.Load("scripts\\Waze\\Audio\\" + voice + "\\" + voice + ".ini");
        }

        /// <summary>
        /// Guidance runs only while gpson is set and the player is in a vehicle; otherwise the
        /// final else branch handles the arrival clip and reset. Within guidance the order is: get
        /// the tuple, scan traffic, publish the values, then play the intro or an instruction.
        /// </summary>
        private void OnTick(object sender, EventArgs e)
        {
            if (VehicleFunctions.gpson && Game.Player.Character.IsInVehicle())
            {
                // Item1 is the sign code that is compared below against "0" to "9", and Item3 is
                // the distance that drives the distance ladder.
                Tuple<string, float, float> tuple = this.GenerateDirectionsToCoord(World.GetWaypointPosition());
                if (liveReport == 1)
                {
                    // Collects the vehicles within a radius of 100 around the player's character.
                    Traffic = World.GetNearbyVehicles(Game.Player.Character, 100);
                    foreach (Vehicle vehicle in Traffic)
                    {
                        // Live alerts stay silent until the intro has played in the current
                        // guidance session.
                        if (VehicleFunctions.intro)
                        {
                            // A damaged vehicle counts as an accident only if it is not the
                            // player's last vehicle and was not damaged by it, so crashes the
                            // player caused are not reported.
                            if (vehicle.IsDamaged)
                            {
                                if (vehicle != Game.Player.Character.LastVehicle)
                                {
                                    if (!vehicle.HasBeenDamagedBy(Game.Player.Character.LastVehicle))
                                    {
                                        if (Conversions.ToDouble(accident) == -1.0)
                                        {
                                            // Sets both indicator lights on the reported vehicle.
                                            vehicle.LeftIndicatorLightOn = true;
                                            vehicle.RightIndicatorLightOn = true;
                                            PlaySound("ApproachAccident");
                                            // Wait holds this script for the milliseconds stored
                                            // in the voice ini under the clip's name, with the
                                            // code's own value used when that key is absent. Every
                                            // clip in this method follows the same pattern.
                                            Wait(voiceConfig.GetValue<int>("AUDIO", "ApproachAccident", 2000));
                                            // Blocks further accident alerts until the reset at
                                            // second 59.
                                            accident = Conversions.ToString(1);
                                        }
                                    }
                                }
                            }
                            else if (vehicle.IsOccluded)
                            {
                                // This is reached only for undamaged vehicles, because the else-if
                                // chain checks damage first.
                                if (vehicle != Game.Player.Character.LastVehicle)
                                {
                                    if (Conversions.ToDouble(occluded) == -1.0)
                                    {
                                        PlaySound("ApproachHazard");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "ApproachHazard", 1000));
                                        occluded = Conversions.ToString(1);
                                    }
                                }
                            }
                            else if (vehicle.IsStoppedAtTrafficLights && vehicle != Game.Player.Character.LastVehicle && Conversions.ToDouble(trafficJam) == -1.0)
                            {
                                // This is reached only for vehicles that are neither damaged nor
                                // occluded and are stopped at traffic lights.
                                PlaySound("ApproachTraffic");
                                Wait(voiceConfig.GetValue<int>("AUDIO", "ApproachTraffic", 1000));
                                trafficJam = Conversions.ToString(1);
                            }
                            // This check sits outside the else-if chain, so a police model can
                            // trigger its alert in the same pass as one of the three alerts above.
                            if (VehicleFunctions.policeCar.Contains(vehicle.Model) && vehicle != Game.Player.Character.LastVehicle && Conversions.ToDouble(police) == -1.0)
                            {
                                PlaySound("Police");
                                Wait(voiceConfig.GetValue<int>("AUDIO", "Police", 1000));
                                police = Conversions.ToString(1);
                            }
                        }
                    }
                    // The reset can run on several ticks within that second. Each alert kind
                    // therefore plays at most once between resets: an accident heard at second 10
                    // stays muted until a tick lands on second 59.
                    if (DateAndTime.Now.Second == 59)
                    {
                        accident = Conversions.ToString(-1);
                        trafficJam = Conversions.ToString(-1);
                        police = Conversions.ToString(-1);
                        occluded = Conversions.ToString(-1);
                    }
                }
                // This write comes after the scan because every PlaySound sets lastsign to "-1".
                // Writing here restores this tick's sign before the instruction branch reads it.
                VehicleFunctions.lastsign = tuple.Item1;
                VehicleFunctions.unk = tuple.Item2;
                VehicleFunctions.disToNxJunc = tuple.Item3;
                // Math.Round rounds halves to even, so 218.5 becomes 218 and stays in the "200"
                // band, while 219.5 becomes 220. A checked cast throws OverflowException for
                // values outside the int range.
                VehicleFunctions.idisToNxJunc = checked((int)Math.Round(tuple.Item3));
                if (Game.IsWaypointActive)
                {
                    // When no waypoint is active, disToDest keeps its last value.
                    VehicleFunctions.disToDest = World.GetDistance(Game.Player.Character.Position, World.GetWaypointPosition());
                }
                if (!VehicleFunctions.intro)
                {
                    // Next(1, 10) returns 1 to 9. Value 1 maps to StartDrive9 and values 2 to 9
                    // map to StartDrive1 to StartDrive8. Each branch sets intro, so the intro
                    // plays once per guidance session and live alerts can start afterwards.
                    switch (random.Next(1, 10))
                    {
                        case 2:
                            PlaySound("StartDrive1");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive1", 1000));
                            VehicleFunctions.intro = true;
                            break;
                        case 3:
                            PlaySound("StartDrive2");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive2", 2000));
                            VehicleFunctions.intro = true;
                            break;
                        case 4:
                            PlaySound("StartDrive3");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive3", 1000));
                            VehicleFunctions.intro = true;
                            break;
                        case 5:
                            PlaySound("StartDrive4");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive4", 3000));
                            VehicleFunctions.intro = true;
                            break;
                        case 6:
                            PlaySound("StartDrive5");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive5", 2000));
                            VehicleFunctions.intro = true;
                            break;
                        case 7:
                            PlaySound("StartDrive6");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive6", 2000));
                            VehicleFunctions.intro = true;
                            break;
                        case 8:
                            PlaySound("StartDrive7");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive7", 1000));
                            VehicleFunctions.intro = true;
                            break;
                        case 9:
                            PlaySound("StartDrive8");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive8", 3000));
                            VehicleFunctions.intro = true;
                            break;
                        case 1:
                            PlaySound("StartDrive9");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive9", 1000));
                            VehicleFunctions.intro = true;
                            break;
                        default:
                            PlaySound("StartDrive1");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "StartDrive", 1000));
                            VehicleFunctions.intro = true;
                            break;
                    }
                }
                else
                {
                    // The sign is copied into a local because a PlaySound inside a branch sets
                    // VehicleFunctions.lastsign to "-1". The comparisons are ordinal, since the
                    // third argument false selects binary comparison.
                    string lastsign = VehicleFunctions.lastsign;
                    // Sign "1" works in two stages tracked by recalculated. The first tick plays
                    // TickerPoints, unless lastlastsign is already "1", and then sets
                    // recalculated. Later ticks with sign "1" take the else branch, where uturn
                    // plays once.
                    if (Operators.CompareString(lastsign, Conversions.ToString(1), false) == 0)
                    {
                        if (Conversions.ToDouble(VehicleFunctions.recalculated) == -1.0)
                        {
                            if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(1.0))
                            {
                                PlaySound("TickerPoints");
                            }
                            // This Wait runs even when the clip above was skipped, so every
                            // first-stage tick with sign "1" still pauses.
                            Wait(voiceConfig.GetValue<int>("AUDIO", "TickerPoints", 500));
                            VehicleFunctions.lastlastsign = Conversions.ToString(1);
                            VehicleFunctions.recalculated = Conversions.ToString(1);
                        }
                        else
                        {
                            // recalculatedalready lets uturn play only once until a different sign
                            // clears it. The Wait below still runs on every such tick.
                            if (!Conversions.ToDouble(VehicleFunctions.recalculatedalready).Equals(1.0))
                            {
                                PlaySound("uturn");
                            }
                            Wait(voiceConfig.GetValue<int>("AUDIO", "uturn", 1000));
                            VehicleFunctions.recalculatedalready = Conversions.ToString(1);
                        }
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(2), false) == 0)
                    {
                        // Sign "2" plays nothing. It records itself and clears both recalculation
                        // flags, so a later sign "1" starts again at TickerPoints.
                        VehicleFunctions.lastlastsign = Conversions.ToString(2);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(3), false) == 0)
                    {
                        // Each instruction clip is guarded by lastlastsign, so it plays when the
                        // sign changes rather than on every tick the sign stays the same. For
                        // example, sign "3" on three ticks in a row plays KeepLeft on the first
                        // tick only.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(3.0))
                        {
                            PlaySound("KeepLeft");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "KeepLeft", 500));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(3);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(4), false) == 0)
                    {
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(4.0))
                        {
                            // The distance ladder puts a distance clip before the turn, based on
                            // idisToNxJunc. At 100 or less there is no clip; 101–218 gives "200",
                            // 219–437 gives "400", 438–874 gives "800", and 875–1093 gives "1000".
                            // Above 1093 there is no clip. For example, 300 with meters at 1 plays
                            // "400meters" and then TurnLeft.
                            if (VehicleFunctions.idisToNxJunc > 100)
                            {
                                if (VehicleFunctions.idisToNxJunc <= 218)
                                {
                                    // meters selects between the bare-number clip and the "meters"
                                    // clip; the thresholds stay the same either way.
                                    if (meters == 0)
                                    {
                                        PlaySound("200");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("200meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 437)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("400");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("400meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 874)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("800");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("800meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 1093)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("1000");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("1000meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000meters", 1000));
                                    }
                                }
                            }
                            // The turn clip plays after any distance clip, and it also plays alone
                            // when the distance falls outside the ladder.
                            PlaySound("TurnLeft");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "TurnLeft", 500));
                        }
                        // The sign is recorded even when the clips were skipped, so the guard
                        // stays set while the sign repeats. Clearing both recalculation flags
                        // resets the sign "1" stages.
                        VehicleFunctions.lastlastsign = Conversions.ToString(4);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(5), false) == 0)
                    {
                        // Uses the same ladder and guard as the left turn, ending in TurnRight.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(5.0))
                        {
                            if (VehicleFunctions.idisToNxJunc > 100)
                            {
                                if (VehicleFunctions.idisToNxJunc <= 218)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("200");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("200meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 437)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("400");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("400meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 874)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("800");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("800meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 1093)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("1000");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("1000meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000meters", 1000));
                                    }
                                }
                            }
                            PlaySound("TurnRight");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "TurnRight", 500));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(5);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(6), false) == 0)
                    {
                        // Like KeepLeft, this has no distance clip and plays only when the
                        // previous recorded sign was different.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(6.0))
                        {
                            PlaySound("KeepRight");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "KeepRight", 500));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(6);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(7), false) == 0)
                    {
                        // Uses the same ladder as the turns, ending in Straight, whose wait
                        // defaults to 1000 instead of 500.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(7.0))
                        {
                            if (VehicleFunctions.idisToNxJunc > 100)
                            {
                                if (VehicleFunctions.idisToNxJunc <= 218)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("200");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("200meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 437)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("400");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("400meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 874)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("800");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("800meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 1093)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("1000");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("1000meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000meters", 1000));
                                    }
                                }
                            }
                            PlaySound("Straight");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "Straight", 1000));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(7);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(8), false) == 0)
                    {
                        // Uses the same ladder, ending in ExitLeft.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(8.0))
                        {
                            if (VehicleFunctions.idisToNxJunc > 100)
                            {
                                if (VehicleFunctions.idisToNxJunc <= 218)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("200");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("200meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 437)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("400");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("400meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 874)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("800");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("800meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 1093)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("1000");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("1000meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000meters", 1000));
                                    }
                                }
                            }
                            PlaySound("ExitLeft");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "ExitLeft", 500));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(8);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(9), false) == 0)
                    {
                        // Uses the same ladder, ending in ExitRight, whose wait defaults to 1000.
                        if (!Conversions.ToDouble(VehicleFunctions.lastlastsign).Equals(9.0))
                        {
                            if (VehicleFunctions.idisToNxJunc > 100)
                            {
                                if (VehicleFunctions.idisToNxJunc <= 218)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("200");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("200meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "200meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 437)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("400");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("400meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "400meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 874)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("800");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("800meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "800meters", 1000));
                                    }
                                }
                                else if (VehicleFunctions.idisToNxJunc <= 1093)
                                {
                                    if (meters == 0)
                                    {
                                        PlaySound("1000");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000", 1000));
                                    }
                                    else
                                    {
                                        PlaySound("1000meters");
                                        Wait(voiceConfig.GetValue<int>("AUDIO", "1000meters", 1000));
                                    }
                                }
                            }
                            PlaySound("ExitRight");
                            Wait(voiceConfig.GetValue<int>("AUDIO", "ExitRight", 1000));
                        }
                        VehicleFunctions.lastlastsign = Conversions.ToString(9);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else if (Operators.CompareString(lastsign, Conversions.ToString(0), false) == 0)
                    {
                        // Sign "0" plays nothing but replaces lastlastsign, so if an earlier sign
                        // comes back afterwards it is announced again.
                        VehicleFunctions.lastlastsign = Conversions.ToString(0);
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                    else
                    {
                        // Any other code leaves lastlastsign untouched, so the last instruction is
                        // not repeated; only the recalculation flags are cleared.
                        VehicleFunctions.recalculatedalready = Conversions.ToString(-1);
                        VehicleFunctions.recalculated = Conversions.ToString(-1);
                    }
                }
            }
            else
            {
                // This branch is reached when gpson is off or the player is on foot. Arrive plays
                // only if some sign was recorded and the player is still in a vehicle, which here
                // means guidance was switched off while driving.
                if (Conversions.ToDouble(VehicleFunctions.lastlastsign) != -1.0 && Game.Player.Character.IsInVehicle())
                {
                    PlaySound("Arrive");
                    Wait(voiceConfig.GetValue<int>("AUDIO", "Arrive", 1000));
                }
                // The resets make Arrive play at most once. Clearing intro means the next session
                // plays a new intro and keeps live alerts silent until it has.
                VehicleFunctions.lastlastsign = Conversions.ToString(-1);
                VehicleFunctions.intro = false;
            }
        }

        /// <summary>
        /// Records the clip name in lastvoice, then opens the .wav file under the game folder's
        /// scripts\Waze\Audio\&lt;voice&gt; path. If the file is missing, the exception from
        /// File.OpenRead propagates to the caller.
        /// </summary>
        public static void PlaySound(string waveFile)
        {
            VehicleFunctions.lastvoice = waveFile;
            using (WaveStream waveStream = new WaveStream(System.IO.File.OpenRead(Application.StartupPath + "\\scripts\\Waze\\Audio\\" + voice + "\\" + waveFile + ".wav")))
            {
                // Applies the configured volume to each clip's stream before it is handed to the
                // player.
                waveStream.Volume = volume;
                // Both the stream and the player are disposed when the block ends, right after
                // Play returns, so Load reads the clip first and playback runs from that copy.
                using (System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer(waveStream))
                {
                    soundPlayer.Load();
                    // Play returns without waiting for the clip to finish; the Wait that follows
                    // each call in OnTick is what spaces clips apart.
                    soundPlayer.Play();
                    // Every clip clears lastsign to "-1"; OnTick writes it again from the tuple on
                    // its next pass.
                    VehicleFunctions.lastsign = Conversions.ToString(-1);
                }
            }
        }
    }
}
