/*
 * Pairs a decoded texture with how many seconds it stays on screen during frame-by-frame playback.
 */
using UnityEngine;

namespace Assets.Scripts.Data
{
    public class AnimationFrame
    {
        public AnimationFrame(Texture2D texture, float time)
        {
            this.Texture = texture;
            this.Time = time;
        }

        public Texture2D Texture;
        public float Time;
    }
}
