/*
 * Chooses a CPU throw. It picks a random cup in the target rack, solves for the launch speed that
 * reaches it at a random elevation, and adds normal noise whose spread shrinks as the cpuSkill
 * setting grows.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using System.Collections.Generic;

namespace ZenvoDor
{
    class PlayerCPU
    {
        const float stdMin = 19;
        const float stdMax = 10;
        private System.Random rng;
        private float power;
        private float alpha;
        private float beta;
        private double stdDev = 14.0;

        public PlayerCPU(BeerPongSettings settings)
        {
            rng = new System.Random();
            float adjustToScale = settings.cpuSkill / stdMax;
            // Example: cpuSkill 10 gives 19 − 1 × 9 = 10, and cpuSkill 0 gives 19.
            stdDev = stdMin - adjustToScale * 9;
        }

        public void setNewThrow(BeerPongTeam team, int throwingTeam)
        {
            Vector3 startBall = Trajectory.GetBallInitPos(throwingTeam);
            Vector3 target = this.getTarget(team.cups);

            // Elevation is drawn uniformly from 30 to 60 degrees.
            float angle = 30 * (float)rng.NextDouble() + 30;

            alpha = MathHelper.ToRadians(angle);

            float sub1 = Trajectory.gravitation * Math.Abs(target.Z - startBall.Z);
            float sub2 = 2 * (float)Math.Pow(Math.Cos(alpha), 2) *
                         ((float)Math.Tan(alpha) - ((target.Y - startBall.Y) / Math.Abs(target.Z - startBall.Z)));
            // Projectile relation v0² = g·d / (2cos²α(tanα − h/d)), where d is the distance along
            // the table and h is the target's height above the start.
            float v0 = (float)Math.Sqrt(Math.Abs(sub1 / sub2));

            // Power is a fraction of full speed.
            this.power = v0 / Trajectory.maxSpeed;

            // Flight time comes from the Z speed; the sideways angle is the one whose sine gives
            // the X offset over the distance v0·t.
            float t = (target.Z - startBall.Z) / (float)(v0 * Math.Cos(alpha));

            beta = -MathHelper.ToDegrees( 
                (float)Math.Asin((target.X - startBall.X) / (v0 * t)) );

        }

        public float getCPUPower()
        {
            return this.power;
        }
        public float getCPUalpha()
        {
            // Returned as an offset from 45 with noise added, clamped to ±20.
            float alphaVal = MathHelper.ToDegrees(alpha) - 45 + this.RandomNormal();
            alphaVal = MathHelper.Clamp(alphaVal, -20, 20);
            return alphaVal;
        }
        public float getCPUbeta()
        {
            return this.beta;
        }

        public float RandomNormal()
        {
            //Generate normal distributed value
            double u1 = rng.NextDouble();
            double u2 = rng.NextDouble();

            // Box–Muller transform: two uniform values give one normal sample, scaled by stdDev.
            return (float)(this.stdDev * 
                    (Math.Sqrt(-2 * Math.Log(u1)) * Math.Cos(6.28 * u2)));
        }
        private Vector3 getTarget(List<Vector3> list)
        {
            int i = rng.Next(0, list.Count);
            // Aims 0.1175 above the cup's base position.
            return list[i] + 0.1175f * Vector3.Up;
        }//end getTarget
    }

}
