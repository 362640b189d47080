/*
 * Holds the noise settings for a sound; new ones start at range 1, priority 2, time 1, heat-map
 * strength 0, heat-map time 100, player-only, hordemeter 0, crouch muffle 1.
 */
using UnityEngine;
namespace AudioManager
{
    public class NoiseData
    {
        public double range;
        public int priority;
        public double time;
        public float heatMapStrength;
        public ulong heatMapTime;
        public bool playerOnly;
        public double hordemeter;
        public double crouchMuffle;
        public NoiseData()
        {
            this.range = 1;
            this.priority = 2;
            this.time = 1;
            this.heatMapStrength = 0;
            this.heatMapTime = 100;
            this.playerOnly = true;
            this.hordemeter = 0;
            this.crouchMuffle = 1;
        }
    }
}
