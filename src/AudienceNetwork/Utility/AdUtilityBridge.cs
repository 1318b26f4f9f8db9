/*
 * Supplies one shared bridge for device size queries. Elsewhere than Android, this class returns
 * fixed sizes, a conversion result of 2 whatever the input, and a prepare step that does nothing.
 * Its methods are virtual, so a subclass can override them.
 */
using UnityEngine;

namespace AudienceNetwork.Utility
{
    internal class AdUtilityBridge : IAdUtilityBridge
    {
        /// <summary>
        /// Set by the static initializer, so the platform check runs once, before the class is
        /// first used.
        /// </summary>
        public static readonly IAdUtilityBridge Instance = createInstance();

        internal AdUtilityBridge()
        {
        }

        private static IAdUtilityBridge createInstance()
        {
            // Only Android gets the Android bridge; every other platform uses the fixed values
            // below.
            if (Application.platform == RuntimePlatform.Android)
            {
                return new AdUtilityBridgeAndroid();
            }
            return new AdUtilityBridge();
        }

        public virtual double deviceWidth()
        {
            return 2208;
        }

        public virtual double deviceHeight()
        {
            return 1242;
        }

        public virtual double width()
        {
            return 1104;
        }

        public virtual double height()
        {
            return 621;
        }

        public virtual double convert(double deviceSize)
        {
            return 2;
        }

        public virtual void prepare()
        {
        }
    }
}
