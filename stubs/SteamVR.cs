// Stand-in for the SteamVR input plugin (Valve.VR): the controllers are a device that can't be had
// here. A boolean action goes down in the frame in which the host pressed it for a hand.
using System.Collections.Generic;
using UnityEngine;

namespace Valve.VR
{
    public enum SteamVR_Input_Sources
    {
        Any,
        LeftHand,
        RightHand,
    }

    public class SteamVR_Action_Boolean
    {
        readonly Dictionary<SteamVR_Input_Sources, int> pressed = new Dictionary<SteamVR_Input_Sources, int>();

        public SteamVR_Action_Boolean_Source this[SteamVR_Input_Sources inputSource] => new SteamVR_Action_Boolean_Source(this, inputSource);

        /// <summary>The host presses the button of a hand for the next frame.</summary>
        public void Press(SteamVR_Input_Sources inputSource) => pressed[inputSource] = Time.frameCount + 1;

        internal bool IsDown(SteamVR_Input_Sources inputSource)
        {
            foreach (KeyValuePair<SteamVR_Input_Sources, int> p in pressed)
                if (p.Value == Time.frameCount && (inputSource == SteamVR_Input_Sources.Any || p.Key == inputSource)) return true;
            return false;
        }
    }

    public class SteamVR_Action_Boolean_Source
    {
        readonly SteamVR_Action_Boolean action;
        readonly SteamVR_Input_Sources inputSource;

        internal SteamVR_Action_Boolean_Source(SteamVR_Action_Boolean action, SteamVR_Input_Sources inputSource)
        {
            this.action = action;
            this.inputSource = inputSource;
        }

        public bool stateDown => action.IsDown(inputSource);
    }
}
