// Stand-in for the CN Controls input asset for Unity, not its code: virtual buttons that the host
// presses and releases by name.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        private static readonly Dictionary<string, int> DownFrame = new Dictionary<string, int>();

        /// <summary>True while the button is held.</summary>
        public static bool GetButton(string buttonName) => DownFrame.ContainsKey(buttonName);

        /// <summary>True during the first frame after the button went down.</summary>
        public static bool GetButtonDown(string buttonName) =>
            DownFrame.TryGetValue(buttonName, out var frame) && frame == Time.frameCount;

        /// <summary>The host's side: a press between two frames is seen by the next one.</summary>
        public static void Press(string buttonName) => DownFrame.TryAdd(buttonName, Time.frameCount + 1);

        public static void Release(string buttonName) => DownFrame.Remove(buttonName);
    }
}
