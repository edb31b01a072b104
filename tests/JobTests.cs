using System;
using System.IO;
using System.Linq;
using System.Threading;
using GTA;
using Xunit;

namespace Waze.Tests
{
    /// <summary>
    /// Ticks VehicleFunctions and GPS through the stand-in host as the game does, with the world
    /// set from a scenario line, and reads what the code leaves: the clip it last played, the
    /// route state, the vehicles' lights and the exceptions.
    /// </summary>
    public class JobTests
    {
        private const string Drive = "car=1 waypoint=1000,0,0";
        private readonly GPS gps;
        private readonly Script[] scripts;

        public JobTests()
        {
            gps = new GPS();
            scripts = new Script[] { new VehicleFunctions(), gps };
            GPS.accident = GPS.occluded = GPS.trafficJam = GPS.police = "-1";
            VehicleFunctions.recalculated = VehicleFunctions.recalculatedalready = "-1";
            Tick("at=0,0,0");
        }

        private void Tick(string line)
        {
            GameHost.Program.Apply(line);
            foreach (Script script in scripts)
                script.RaiseTick();
        }

        /// <summary>Ticks once and returns the last clip that the tick played, or null.</summary>
        private string Say(string line)
        {
            VehicleFunctions.lastvoice = null;
            Tick(line);
            return VehicleFunctions.lastvoice;
        }

        /// <summary>Live reports re-arm on second 59; these tests finish well before it.</summary>
        private static void AwayFromSecond59()
        {
            while (DateTime.Now.Second >= 56)
                Thread.Sleep(200);
        }

        private static void WithWazeIni(string text, Action action)
        {
            string path = Path.Combine("scripts", "Waze", "Waze.ini");
            string shipped = File.ReadAllText(path);
            File.WriteAllText(path, text);
            try
            {
                action();
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }

        [Fact]
        public void Settings_ComeFromWazeIniAndTheVoicePackIni_MissingKeysTakeDefaults()
        {
            WithWazeIni("[SETTINGS]\nVoice=default\nVolume=80\nLiveReport=0\nMeter=0\n", () =>
            {
                new GPS();
                Assert.Equal(new[] { 80, 0, 0 }, new[] { GPS.volume, GPS.liveReport, GPS.meters });
                Assert.Equal(100, GPS.voiceConfig.GetValue("AUDIO", "Arrive", -1));
            });
            WithWazeIni("[SETTINGS]\nVoice=default\n", () =>
            {
                new GPS();
                Assert.Equal(new[] { 50, 1, 1 }, new[] { GPS.volume, GPS.liveReport, GPS.meters });
            });
        }

        [Fact]
        public void Greeting_PlaysOnceATrip()
        {
            Assert.StartsWith("StartDrive", Say(Drive));
            Assert.True(VehicleFunctions.intro);
            Assert.Null(Say(Drive));
        }

        [Fact]
        public void Turn_SaysTheInstruction()
        {
            Tick(Drive);
            Assert.Equal("TurnLeft", Say(Drive + " route=4,300"));
            Assert.Equal("4", VehicleFunctions.lastlastsign);
            Assert.Equal("KeepRight", Say(Drive + " route=6,300"));
            Assert.Equal("ExitRight", Say(Drive + " route=9,300"));
        }

        /// <summary>
        /// With no voice pack the first clip's open throws out of the tick, before the route state
        /// is written: the last clip asked for is the first one that the sign chose.
        /// </summary>
        [Theory]
        [InlineData(100, 1, "TurnLeft")]
        [InlineData(218, 1, "200meters")]
        [InlineData(437, 1, "400meters")]
        [InlineData(874, 1, "800meters")]
        [InlineData(1093, 1, "1000meters")]
        [InlineData(1094, 1, "TurnLeft")]
        [InlineData(219, 0, "400")]
        public void Turn_DistanceClipFollowsTheBandsAndMeter_MissingClipLeavesTheTick(int distance, int meter, string firstClip)
        {
            Tick(Drive);
            GPS.meters = meter;
            GPS.voice = "none";
            Assert.ThrowsAny<IOException>(() => Tick(Drive + " route=4," + distance));
            Assert.Equal(firstClip, VehicleFunctions.lastvoice);
            Assert.Equal("-1", VehicleFunctions.lastlastsign);
        }

        [Fact]
        public void Turn_RepeatedSignStaysSilent_Signs0And2Reset()
        {
            Tick(Drive);
            Assert.Equal("TurnRight", Say(Drive + " route=5,50"));
            Assert.Null(Say(Drive + " route=5,50"));
            Tick(Drive + " route=0,0");
            Assert.Equal("TurnRight", Say(Drive + " route=5,50"));
            Tick(Drive + " route=2,0");
            Assert.Equal("TurnRight", Say(Drive + " route=5,50"));
        }

        [Fact]
        public void Reroute_SaysTickerPointsThenUturnOnce()
        {
            Tick(Drive);
            Assert.Equal("TickerPoints", Say(Drive + " route=1,0"));
            Assert.Equal("uturn", Say(Drive + " route=1,0"));
            Assert.Null(Say(Drive + " route=1,0"));
        }

        [Fact]
        public void LiveReports_WarnOfAccidentHazardTrafficAndPolice()
        {
            AwayFromSecond59();
            Tick(Drive);
            Assert.Equal("ApproachAccident", Say(Drive + " vehicle=40:damaged"));
            Vehicle crashed = World.GetNearbyVehicles(Game.Player.Character, 100).Single(v => v.IsDamaged);
            Assert.True(crashed.LeftIndicatorLightOn && crashed.RightIndicatorLightOn);
            Assert.Equal("ApproachHazard", Say(Drive + " vehicle=40:occluded"));
            Assert.Equal("ApproachTraffic", Say(Drive + " vehicle=40:lights"));
            Assert.Equal("Police", Say(Drive + " vehicle=40:sheriff"));
        }

        [Fact]
        public void LiveReports_NotBeforeTheGreetingForThePlayersDamageTwiceOrWhenOff()
        {
            AwayFromSecond59();
            Assert.StartsWith("StartDrive", Say(Drive + " vehicle=40:damaged"));
            Assert.Null(Say(Drive + " vehicle=40:damaged+byplayer"));
            Assert.DoesNotContain(World.GetNearbyVehicles(Game.Player.Character, 100), v => v.LeftIndicatorLightOn);
            Assert.Equal("ApproachAccident", Say(Drive + " vehicle=40:damaged"));
            Assert.Null(Say(Drive + " vehicle=40:damaged"));
            GPS.liveReport = 0;
            Assert.Null(Say(Drive + " vehicle=40:police"));
        }

        [Fact]
        public void Arrival_PlaysWhenNavigationEndsAfterASign_ThenTheNextTripGreets()
        {
            Tick(Drive);
            Tick(Drive + " route=4,50");
            Assert.Equal("Arrive", Say("car=1"));
            Assert.StartsWith("StartDrive", Say(Drive));
        }

        [Fact]
        public void Arrival_NotWithoutASignNorOnFoot()
        {
            Tick(Drive);
            Assert.Null(Say("car=1"));
            Tick(Drive);
            Tick(Drive + " route=4,50");
            Assert.Null(Say("at=0,0,0"));
        }

        [Fact]
        public void PlaySound_PlaysTheClipFromTheVoicePack()
        {
            GPS.PlaySound("Arrive");
            // Playback runs on a worker thread, which must not read a stream already disposed.
            Thread.Sleep(300);
            Assert.Equal("Arrive", VehicleFunctions.lastvoice);
        }

        [Fact]
        public void WaveStream_ScalesSamplesByVolumeAndLeavesTheHeader()
        {
            byte[] clip = File.ReadAllBytes(Path.Combine("scripts", "Waze", "Audio", "default", "Arrive.wav"));
            BitConverter.GetBytes((short)1000).CopyTo(clip, 44);
            BitConverter.GetBytes((short)-20000).CopyTo(clip, 46);
            foreach (int volume in new[] { 50, 200 })
            {
                byte[] read = new byte[clip.Length];
                using (WaveStream wave = new WaveStream(new MemoryStream(clip)) { Volume = volume })
                {
                    Assert.Equal(clip.Length, wave.Length);
                    Assert.Equal(clip.Length, wave.Read(read, 0, read.Length));
                }
                Assert.Equal(clip.Take(44), read.Take(44));
                Assert.Equal(volume == 50 ? new short[] { 500, -10000 } : new short[] { 2000, short.MinValue },
                    new[] { BitConverter.ToInt16(read, 44), BitConverter.ToInt16(read, 46) });
            }
        }

        [Fact]
        public void Navigation_IsOnWhileAWaypointIsSet_DirectionsComeFromTheNative()
        {
            Tick(Drive + " route=7,321.6");
            Assert.True(VehicleFunctions.gpson);
            Assert.Equal(Tuple.Create("7", 0f, 321.6f), gps.GenerateDirectionsToCoord(World.GetWaypointPosition()));
            Assert.Equal(322, VehicleFunctions.idisToNxJunc);
            Assert.Equal(1000f, VehicleFunctions.disToDest);
            Tick("car=1");
            Assert.False(VehicleFunctions.gpson);
        }
    }
}
