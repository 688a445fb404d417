using System.IO;
using System.Media;
using Solbemex.Properties;

namespace PhoneBar.Utils
{
    /// <summary>
    /// Plays the tone of a DTMF digit from the program's resources.
    /// </summary>
    public static class DtmfPlayer
    {
        public static void playTone(string digit)
        {
            Stream tone;
            switch (digit)
            {
                case "*": tone = Resources.star; break;
                case "#": tone = Resources._; break;
                default: tone = Resources.ResourceManager.GetStream("_" + digit, Resources.Culture); break;
            }
            if (tone == null)
            {
                return;
            }
            // Play returns at once; the player keeps the sound until it has been played.
            new SoundPlayer(tone).Play();
        }
    }
}
