/*
 * Static fields that script steps and game code share across the whole process. Values persist
 * between steps and scripts until assigned again.
 */
using System;
using Gamelogic.Extensions;
using Object = UnityEngine.Object;

namespace Drameren.AutoTests
{
    public static class TempireTestCases
    {
        public static bool InfoWindowsDisabled = false;
        /// <summary>
        /// Set by CheatSetGuarantedDrop.
        /// </summary>
        public static bool IsGuarantedDropEnabled = false;
        public static bool BreakOverrideEnabled = false;
        public static bool BreakEngineFlag = false;
        public static bool BreakWagonFlag = false;
        public static bool IsHyperSpeedEnabled = false;
        /// <summary>
        /// Defaults to 3.0.
        /// </summary>
        public static float HyperSpeedValue = 3.0f;
        /// <summary>
        /// Has no initializer, so it starts at 0.
        /// </summary>
        public static float GoldUzed;
    }
}
