using Microsoft.Xna.Framework;

namespace ZenvoDor
{
    /// <summary>
    /// The options of the run: music and sound volume and the CPU's skill, each one of the 11
    /// steps (0 to 10) that the options screen shows. The screen manager holds one instance.
    /// </summary>
    class BeerPongSettings
    {
        public int musicVolume = 5;
        public int soundVolume = 8;
        public int cpuSkill = 5;

        public void SetMusicVol(int volume)
        {
            musicVolume = MathHelper.Clamp(volume, 0, 10);
        }

        public void SetSoundVol(int volume)
        {
            soundVolume = MathHelper.Clamp(volume, 0, 10);
        }

        public void SetCPUSkill(int skill)
        {
            cpuSkill = MathHelper.Clamp(skill, 0, 10);
        }
    }
}
